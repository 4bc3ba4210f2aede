// 共用函式: 使用者門市資料與看板記錄, 以 web.config 的連線字串與 DbProviderFactories 存取資料庫
using System;
using System.Configuration;
using System.Data.Common;

namespace mainlib
{
  public class mainfunc
  {
    #region "ISDBNULLT: null 與 DBNull 為空字串"
    /// <summary>
    /// Anything other than null or DBNull is turned into a string and trimmed, so a padded column
    /// value such as " 001 " becomes "001" and callers can compare it directly.
    /// </summary>
    public string ISDBNULLT(object value)
    {
      return value == null || value == DBNull.Value ? string.Empty : value.ToString().Trim();
    }
    #endregion

    #region "資料庫存取: 參數為 @名稱, 值 成對傳入"
    /// <summary>
    /// Each call opens and closes its own connection from the "POS" connection string. The
    /// parameters alternate name and value, so the array needs an even length. With scalar true it
    /// returns the first column of the first row (null when no row matches); otherwise it returns
    /// the number of affected rows as an int.
    /// </summary>
    private object Execute(bool scalar, string sql, params string[] parameters)
    {
      ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["POS"];
      DbProviderFactory factory = DbProviderFactories.GetFactory(setting.ProviderName);
      using (DbConnection conn = factory.CreateConnection())
      {
        conn.ConnectionString = setting.ConnectionString;
        conn.Open();
        DbCommand cmd = factory.CreateCommand();
        cmd.Connection = conn;
        cmd.CommandText = sql;
        for (int i = 0; i < parameters.Length; i += 2)
        {
          DbParameter p = factory.CreateParameter();
          p.ParameterName = parameters[i];
          // A null value is sent as DBNull.Value, because ADO.NET treats a null parameter value as
          // missing rather than as SQL NULL.
          p.Value = (object)parameters[i + 1] ?? DBNull.Value;
          cmd.Parameters.Add(p);
        }
        return scalar ? cmd.ExecuteScalar() : cmd.ExecuteNonQuery();
      }
    }
    #endregion

    #region "使用者: 門市編號與門市類別 (1 總公司, 2 門市)"
    public string GetUserNO_STORE(string userId)
    {
      // An unknown user gives no row, so the scalar is null and the method returns an empty
      // string.
      return ISDBNULLT(Execute(true, "select NO_STORE from dbo.POS_userdat where USER_ID=@USER_ID", "@USER_ID", userId));
    }

    public string GetUserTYPE_STORE(string userId)
    {
      return ISDBNULLT(Execute(true, "select TYPE_STORE from dbo.POS_userdat where USER_ID=@USER_ID", "@USER_ID", userId));
    }
    #endregion

    #region "rwPAGELOG: w 寫入後回傳, r 讀取"
    public string rwPAGELOG(dblib.WcfOLAPLOG log)
    {
      // All three statements share one array; each uses only the parameters it names.
      string[] parameters = { "@LoginUserId", log.LoginUserId, "@Sel", log.Sel, "@Area", log.Area, "@AreaIndex", log.AreaIndex };
      if (log.Type == "w")
      {
        // Write works as an upsert: update first, and insert only when no row matched.
        if ((int)Execute(false, "update dbo.OLAPLOG set AreaIndex=@AreaIndex where LoginUserId=@LoginUserId and Sel=@Sel and Area=@Area", parameters) == 0)
        {
          Execute(false, "insert into dbo.OLAPLOG (LoginUserId, Sel, Area, AreaIndex) values (@LoginUserId, @Sel, @Area, @AreaIndex)", parameters);
        }
      }
      // For "w" this reads back the value just stored, and any other Type only reads. When no row
      // exists the result is an empty string.
      return ISDBNULLT(Execute(true, "select AreaIndex from dbo.OLAPLOG where LoginUserId=@LoginUserId and Sel=@Sel and Area=@Area", parameters));
    }
    #endregion
  }
}
