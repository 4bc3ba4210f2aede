// 替代品 (stand-in): SQL Server 無法在此取得。這是 web.config 以 DbProviderFactories 註冊的
// ADO.NET 提供者, 把程式用到的幾種 T-SQL 寫法改寫後, 經 Mono.Data.Sqlite 交給 SQLite 執行。
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStub
{
  public class SqlServerFactory : DbProviderFactory
  {
    public static readonly SqlServerFactory Instance = new SqlServerFactory();

    public override DbConnection CreateConnection() { return new SqliteConnection(); }
    public override DbCommand CreateCommand() { return new SqlServerCommand(); }
    public override DbParameter CreateParameter() { return new SqliteParameter(); }
    public override DbDataAdapter CreateDataAdapter() { return new SqliteDataAdapter(); }
  }

  public class SqlServerCommand : DbCommand
  {
    private SqliteCommand inner = new SqliteCommand();

    #region "T-SQL 改寫為 SQLite"
    public static string Rewrite(string sql)
    {
      sql = Regex.Replace(sql, @"\bdbo\.", "", RegexOptions.IgnoreCase);
      sql = Regex.Replace(sql, @"convert\(varchar,\s*getdate\(\),\s*111\)", "'" + DateTime.Now.ToString("yyyy/MM/dd") + "'", RegexOptions.IgnoreCase);
      sql = Regex.Replace(sql, @"convert\(varchar\(10\),\s*([\w.]+),\s*20\)", "date($1)", RegexOptions.IgnoreCase);
      sql = Regex.Replace(sql, @"\blen\(", "length(", RegexOptions.IgnoreCase);
      sql = Regex.Replace(sql, @"^\s*select\s+top\s+(\d+)(.*)$", "select$2 limit $1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
      Match m = Regex.Match(sql, @"^\s*exec\s+(\S+)\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
      if (m.Success)
      {
        sql = string.Format("select * from {0} where {1}", m.Groups[1].Value, Regex.Replace(m.Groups[2].Value, @"@(\w+)", "$1=@$1").Replace(",", " and "));
      }
      return sql;
    }
    #endregion

    public override string CommandText { get; set; }
    public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
    /// <summary>
    /// This value is stored but never passed to the inner command, so StoredProcedure has no effect
    /// here, whereas SqlCommand would run CommandText as a procedure name.
    /// </summary>
    public override CommandType CommandType { get; set; }
    public override bool DesignTimeVisible { get; set; }
    public override UpdateRowSource UpdatedRowSource { get; set; }
    protected override DbConnection DbConnection { get { return inner.Connection; } set { inner.Connection = (SqliteConnection)value; } }
    protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }
    protected override DbTransaction DbTransaction { get { return inner.Transaction; } set { inner.Transaction = (SqliteTransaction)value; } }
    public override void Cancel() { inner.Cancel(); }
    /// <summary>
    /// Does nothing in this stub, unlike SqlCommand.Prepare, which creates a prepared version of
    /// the command on the server.
    /// </summary>
    public override void Prepare() { }
    protected override DbParameter CreateDbParameter() { return new SqliteParameter(); }

    private SqliteCommand Ready()
    {
      // The text is rewritten before every execution, whereas SqlCommand sends its T-SQL to the
      // server unchanged.
      inner.CommandText = Rewrite(CommandText);
      return inner;
    }
    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return Ready().ExecuteReader(behavior); }
    public override int ExecuteNonQuery() { return Ready().ExecuteNonQuery(); }
    public override object ExecuteScalar() { return Ready().ExecuteScalar(); }
  }
}
