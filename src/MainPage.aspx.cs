/*
 * Builds a store dashboard page. On every request Page_Load looks up the logged-in user's store
 * number and store type, adds announcement headlines to plBoard1 and open repair headlines to
 * plRepair, rebinds the three sdsQRY data sources for one store, and then shows or hides four
 * panels based on page-log lookups. A user whose type equals CONST_TYPE_STORE_HQ picks a store
 * through cbQRY, whose text is split on ';' and only its first part is used; other users stay on
 * their own store. Grid, calendar and hyperlink event handlers restyle cells and rows, recompute
 * one summary, fill a header filter, and mark days that have appointments. Page_Load stores
 * whether any announcement was created today in NEW_TODAY, and Page_LoadComplete reads it later in
 * the same request to raise an alert. Four static web methods let client script write a page-log
 * entry for each board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using mainlib;
using dblib;
using System.Web.Services;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxHeadline;
using DevExpress.Web.ASPxPanel;
using DevExpress.Web.ASPxGridView;
using DevExpress.Data;

public partial class _Default : System.Web.UI.Page
{
  #region "常數與狀態"
  private int CONST_SUCCEED;
  private short CONST_USED;
  /// <summary>
  /// Set in Page_Load from rdBoard and read in Page_LoadComplete. ASP.NET creates a new page
  /// instance for each request, so the value never carries over between requests.
  /// </summary>
  private bool NEW_TODAY;
  private int CONST_FAILURE = 1;
  /// <summary>
  /// rdBoard compares this value with cbBoard1.Text, so it must match the text of the combo item
  /// exactly.
  /// </summary>
  private string CONST_STORE_HQ = "總公司";
  private string CONST_STORE = "門市";
  /// <summary>
  /// Compared with the string returned by GetUserTYPE_STORE. A match gives the HQ behaviour: the
  /// cbQRY store chooser is shown and repairs from all stores are listed.
  /// </summary>
  private string CONST_TYPE_STORE_HQ = "1";
  private string CONST_TYPE_STORE = "2";
  private string CONST_L1 = "1";
  private string CONST_L2 = "2";
  private string CONST_L3 = "3";
  private short CONST_NOUSED = 1;
  #endregion
  #region +常用的search control
  //常用的search control
  public T FindControl<T>(string id) where T : Control
  {
    // Starts the recursive search at the page itself, so any control in the page tree can be
    // found.
    return FindControl<T>(this.Page, id);
  }

  /// <summary>
  /// Depth-first search that returns the first match or null. When a child is of type T, only its
  /// ID is compared, case-insensitively. If that ID differs, the search does not look inside that
  /// child, so a matching T nested inside another T is not reached. A child that is not a T is
  /// searched recursively, and the loop stops as soon as the recursion finds something.
  /// </summary>
  public static T FindControl<T>(Control startingControl, string id) where T : Control
  {
    //use recursion and the "is" operator to find our control   
    //无法依据name属性做强制转换
    //原来方法没有中断递归，但已经找到了想要的那一个Control并结束了递归，所以能够返回Control，并未import那个namespace也能正确执行 
    T found = null;
    int controlCount = startingControl.Controls.Count;
    // A control with no children skips the loop and returns null.
    if (controlCount > 0)//判断是否拥有子对象   
    {
      for (int i = 0; i < controlCount; i++)
      {
        Control activeControl = startingControl.Controls[i];//遍历第i个子对象   

        if (activeControl is T)//判断是否已找到   
        {
          found = startingControl.Controls[i] as T;//returns null if not found   
          if (String.Compare(id, found.ID, true) == 0)//judgment whether the name is the control's name.   
          {
            break;
          }
          else
          {
            found = null;
          }
        }
        else
        {
          found = FindControl<T>(activeControl, id);//在子控件中继续寻找   
          if (found != null)
          {
            break;
          }
        }
      }
    }
    return found;
  }
	#endregion

  #region "輔助檢查函數" 2009/10/25
  public void showAlert(string mesg)
  {
    String csname = "ALERT";
    Type cstype = this.GetType();
    // JavaScriptStringEncode escapes quotes and line breaks. Without it, a message such as one
    // echoing a query string could end the single-quoted JavaScript literal early.
    ScriptManager.RegisterStartupScript(this.Page, cstype, csname, "alert('" + HttpUtility.JavaScriptStringEncode(mesg) + "');", true);
  }
  #endregion

  #region "Ajax Web Method 模式. 20130709"
  /// <summary>
  /// Each pagelog method builds a write-type ("w") log entry for one board. The entry records the
  /// caller-supplied user id and the index string s. The method returns "BoardN=" followed by
  /// whatever rwPAGELOG returns. The four methods differ only in the Area value and the prefix.
  /// </summary>
  [WebMethod]
  public static string pagelog1(string s, string id)
  {
    mainlib.mainfunc funcs = new mainlib.mainfunc();
    dblib.WcfOLAPLOG log = new dblib.WcfOLAPLOG();
    log.Type = "w";
    log.LoginUserId = id;
    log.Sel = "MainPage.aspx";
    log.Area = "Board1";
    log.AreaIndex = s;
    return string.Format("Board1={0}", funcs.rwPAGELOG(log));
  }

  /// <summary>
  /// Same as pagelog1, but for Area "Board2".
  /// </summary>
  [WebMethod]
  public static string pagelog2(string s, string id)
  {
    mainlib.mainfunc funcs = new mainlib.mainfunc();
    dblib.WcfOLAPLOG log = new dblib.WcfOLAPLOG();
    log.Type = "w";
    log.LoginUserId = id;
    log.Sel = "MainPage.aspx";
    log.Area = "Board2";
    log.AreaIndex = s;
    return string.Format("Board2={0}", funcs.rwPAGELOG(log));
  }

  /// <summary>
  /// Same as pagelog1, but for Area "Board3".
  /// </summary>
  [WebMethod]
  public static string pagelog3(string s, string id)
  {
    mainlib.mainfunc funcs = new mainlib.mainfunc();
    dblib.WcfOLAPLOG log = new dblib.WcfOLAPLOG();
    log.Type = "w";
    log.LoginUserId = id;
    log.Sel = "MainPage.aspx";
    log.Area = "Board3";
    log.AreaIndex = s;
    return string.Format("Board3={0}", funcs.rwPAGELOG(log));
  }

  /// <summary>
  /// Same as pagelog1, but for Area "Board4".
  /// </summary>
  [WebMethod]
  public static string pagelog4(string s, string id)
  {
    mainlib.mainfunc funcs = new mainlib.mainfunc();
    dblib.WcfOLAPLOG log = new dblib.WcfOLAPLOG();
    log.Type = "w";
    log.LoginUserId = id;
    log.Sel = "MainPage.aspx";
    log.Area = "Board4";
    log.AreaIndex = s;
	return string.Format("Board4={0}", funcs.rwPAGELOG(log));
  }
  #endregion

  #region "權限設定Board顯示與否"
  /// <summary>
  /// Reads the page-log setting for each board, using Type "r" and an empty AreaIndex. A result of
  /// exactly "0" hides the matching panel on the client. Any other result, including an empty
  /// string, shows it. The mapping is Board1 to plBoard1, Board2 to plRepair, Board3 to ASPxPanel2
  /// and Board4 to ASPxPanel6.
  /// </summary>
  public void BoardVisible()
  {
    mainlib.mainfunc f = new mainlib.mainfunc();
    string rValue=string.Empty;
    dblib.WcfOLAPLOG log = new dblib.WcfOLAPLOG();
    log.Type = "r";
    log.LoginUserId = f.ISDBNULLT(Session["LoginUserId"]);
    log.Sel = "MainPage.aspx";
    log.AreaIndex = "";

    log.Area = "Board1";
    rValue=f.rwPAGELOG(log);
    if(rValue.Equals("0"))
    {
      plBoard1.ClientVisible = false; 
	}
	else
	{
	  plBoard1.ClientVisible = true;
	}
    // The same log object is reused. Only Area changes before each call, so each lookup depends on
    // the fields set above remaining unchanged.
    log.Area = "Board2";
    rValue=f.rwPAGELOG(log);
    if(rValue.Equals("0"))
    {
      plRepair.ClientVisible = false; 
	}
	else
	{
	  plRepair.ClientVisible = true;
	}
    log.Area = "Board3";
    rValue=f.rwPAGELOG(log);
    if(rValue.Equals("0"))
    {
       ASPxPanel2.ClientVisible = false; 
	}
	else
	{
	  ASPxPanel2.ClientVisible = true;
	}
    log.Area = "Board4";
    rValue=f.rwPAGELOG(log);
    if(rValue.Equals("0"))
    {
      ASPxPanel6.ClientVisible = false; 
	}
	else
	{
	  ASPxPanel6.ClientVisible = true;
	}
  }
	#endregion
  #region "Page_Load: 訂閱巡檢看板/哨兵看版 20130624"
  protected void Page_Load(object sender, EventArgs e)
  {
    mainlib.mainfunc funcs = new mainlib.mainfunc();

    // Both values come from the session user id. The other handlers treat an empty store number as
    // a signal to fall back to the store chosen in cbQRY.
    string strStoreNO = funcs.GetUserNO_STORE(funcs.ISDBNULLT(Session["LoginUserId"]));
    string strUserType = funcs.GetUserTYPE_STORE(funcs.ISDBNULLT(Session["LoginUserId"]));
    // cbBoard1 is used below without a null check, so the markup must contain a combo box with
    // this ID. cbQRY is checked here but dereferenced later without a check.
    ASPxComboBox cbBoard1 = FindControl<ASPxComboBox>("cbBoard1");
    ASPxComboBox cbQRY = FindControl<ASPxComboBox>("cbQRY");
    ASPxTextBox1.Text = funcs.ISDBNULLT(Session["LoginUserId"]);

    // Defaults and the query-string message apply only on the first request. On postbacks the
    // controls keep their posted values.
    if (!Page.IsPostBack)
    {
	  #region "以QueryString告知MSG"
      // A Sel value of "OLAP" shows the reset notice. Any other non-empty value is inserted into
      // the no-permission message. A missing or empty Sel shows nothing.
      if (funcs.ISDBNULLT(Request.QueryString["Sel"]).Length > 0)
      {
        if (funcs.ISDBNULLT(Request.QueryString["Sel"]).Equals("OLAP"))
        {
          showAlert("完成重設OLAP狀態！");
        }
        else
        {
          showAlert(string.Format("您無此作業權限({0})。", Request.QueryString["Sel"])); 
        }
      }
	  #endregion

      // Item 1 becomes the default board choice. Its text is what rdBoard compares with
      // CONST_STORE_HQ.
      cbBoard1.SelectedIndex = 1;
      if(cbQRY!=null)
	  {
	  	cbQRY.SelectedIndex = 0;
	  }

      // On the first load, an HQ user gets the dashboards for the store with the lowest NO_STORE.
      // This is the first row of the ordered top-1 query.
      if (strUserType.Equals(CONST_TYPE_STORE_HQ))
      {
        #region "超級看板選擇特定的門市"
        string strSelSTORE = string.Empty;
        SqlDataSource1.SelectCommand = "select top 1 NO_STORE from dbo.POS_storedat order by NO_STORE"; 
        SqlDataSource1.SelectParameters.Clear();
        // The cast to DataView depends on SqlDataSource1 being in its default DataSet mode. In
        // DataReader mode, Select returns a reader instead.
        DataView q = (DataView)SqlDataSource1.Select(DataSourceSelectArguments.Empty);
        if (q.Count > 0)
        {
          DataTable firstDataTable=q.ToTable();
          // Both loops keep the last value seen. With top 1 and a single column, that is the one
          // store number. An empty result leaves strSelSTORE empty.
          foreach (DataRow row in firstDataTable.Rows)
          {
            foreach (System.Data.DataColumn col in firstDataTable.Columns)
            {
                strSelSTORE= row[col].ToString(); 
            }
          }
        }
        #endregion

        this.rdQRY(strSelSTORE);
      }
    }
	  #region "業務看板"
    // Runs on every request, including postbacks. Headlines are added to plBoard1 dynamically and
    // must be recreated on each request to appear again.
    NEW_TODAY = this.rdBoard(cbBoard1.Text, strStoreNO);
    // For HQ users the dashboards are not rebound here on postback, because the combo and button
    // handlers do that. Other users are rebound to their own store on every request.
    if (strUserType.Equals(CONST_TYPE_STORE_HQ))
    {
      cbQRY.Visible = true;
    }
    else
    {
      cbQRY.Visible = false;
      this.rdQRY(strStoreNO);
    }

    // rdRepair receives the user's store type, not the board combo text that rdBoard receives.
    this.rdRepair(strUserType, strStoreNO);
	  #endregion
    #region "BoardVisible: 權限設定Board顯示與否"
    BoardVisible();
    #endregion
  }

  /// <summary>
  /// LoadComplete runs after Page_Load and after any postback event handlers. NEW_TODAY is
  /// therefore already set when this check runs.
  /// </summary>
  protected void Page_LoadComplete(object sender, EventArgs e)
  {
    //判斷系統公告有無新資料提示: 
    if (NEW_TODAY)
    {
      showAlert("今日有新消息發布。");
    }
  }

  #endregion

  #region "rdBoard: 元件設定 年夜看板"
  /// <summary>
  /// STORE_TYPE here is the board combo text. If it equals CONST_STORE_HQ, the query reads
  /// HQ_postdoc for all stores. Otherwise it reads POS_postdoc, filtered to STORE_NO when that
  /// value is non-empty. In both cases only rows whose BEG_DATE..END_DATE range contains today are
  /// returned. Date style 111 gives yyyy/mm/dd, and removing the slashes gives an eight-digit
  /// yyyymmdd string that is compared as text. Rows are sorted by MESGLEVEL, then newest first. The
  /// method returns true if any row was created today.
  /// </summary>
  public bool rdBoard(string STORE_TYPE, string STORE_NO)
  {
    mainlib.mainfunc funcs = new mainlib.mainfunc();
    bool newToday = false;
    if (STORE_TYPE.Equals(CONST_STORE_HQ))
    {
      SqlDataSource1.SelectCommand = "select m.UID,m.NO_STORE,d.NM_STORE,m.SUBJECT,m.DESCRIPTIONHTML,m.CREATE_ID,m.CREATE_DT,m.MESGLEVEL from dbo.HQ_postdoc m left join dbo.POS_storedat d on d.NO_STORE=m.NO_STORE where replace(convert(varchar, getdate(), 111), '/', '')>=BEG_DATE and replace(convert(varchar, getdate(), 111), '/', '')<=END_DATE order by m.MESGLEVEL,m.CREATE_DT desc";
    }
    else
    {
      if (STORE_NO.Length > 0)
      {
        SqlDataSource1.SelectCommand = "select m.UID,m.NO_STORE,d.NM_STORE,m.SUBJECT,m.DESCRIPTIONHTML,m.CREATE_ID,m.CREATE_DT,m.MESGLEVEL from dbo.POS_postdoc m left join dbo.POS_storedat d on d.NO_STORE=m.NO_STORE where m.NO_STORE = @NO_STORE and replace(convert(varchar, getdate(), 111), '/', '')>=BEG_DATE and replace(convert(varchar, getdate(), 111), '/', '')<=END_DATE order by m.MESGLEVEL,m.CREATE_DT desc";
      }
      else//2014/09/24
      {
        SqlDataSource1.SelectCommand = "select m.UID,m.NO_STORE,d.NM_STORE,m.SUBJECT,m.DESCRIPTIONHTML,m.CREATE_ID,m.CREATE_DT,m.MESGLEVEL from dbo.POS_postdoc m left join dbo.POS_storedat d on d.NO_STORE=m.NO_STORE where replace(convert(varchar, getdate(), 111), '/', '')>=BEG_DATE and replace(convert(varchar, getdate(), 111), '/', '')<=END_DATE order by m.MESGLEVEL,m.CREATE_DT desc";
      }
    }
    // SqlDataSource1 is shared with Page_Load, rdRepair and the summary handler, and each of them
    // sets its own command. Clearing the parameters first means only the parameter this command
    // needs is present. @NO_STORE is added only in the branch whose SQL refers to it.
    SqlDataSource1.SelectParameters.Clear();
    if (!STORE_TYPE.Equals(CONST_STORE_HQ) && STORE_NO.Length > 0)
    {
      SqlDataSource1.SelectParameters.Add("NO_STORE", STORE_NO);
    }
    DataView s = (DataView)SqlDataSource1.Select(DataSourceSelectArguments.Empty);

    string hrefUID = string.Empty;
    string calStoreNO = string.Empty;
    string calStoreNM = string.Empty;
    string calSUBJECT = string.Empty;
    string calDESC = string.Empty;
    string calCreate_id = string.Empty;
    DateTime calCreate_dt = DateTime.Now;
    string calMesglevel = string.Empty;

    // x numbers the headline IDs Headline1, Headline2 and so on, in query order.
    int x = 1;//記錄行
    int MAX_PageTitleNum = 60;
    if (s.Count > 0)
    {
      DataTable resultDataTable = new DataTable();
      #region "自COLUMNS (1) 循序讀取與變數暫存"
      resultDataTable.Columns.Add("UID", typeof(string));
      resultDataTable.Columns.Add("NO_STORE", typeof(string));
      resultDataTable.Columns.Add("NM_STORE", typeof(string));
      resultDataTable.Columns.Add("SUBJECT", typeof(string));
      resultDataTable.Columns.Add("DESCRIPTIONHTML", typeof(string));
      resultDataTable.Columns.Add("CREATE_ID", typeof(string));
      resultDataTable.Columns.Add("CREATE_DT", typeof(DateTime));
      resultDataTable.Columns.Add("MESGLEVEL", typeof(string));

      // The table actually read is the one returned by ToTable. Its column names and types come
      // from the query result.
      resultDataTable = s.ToTable();

      // The cal* variables are reused from row to row. Each is set only when a column with that
      // exact, case-sensitive name is present.
      foreach (System.Data.DataRow row in resultDataTable.Rows)
      {
        foreach (System.Data.DataColumn col in resultDataTable.Columns)
        {
          if (col.ColumnName == "UID")
          {
            hrefUID = row[col].ToString();
          }
          if (col.ColumnName == "NO_STORE")
          {
            calStoreNO = row[col].ToString();
          }
          if (col.ColumnName == "NM_STORE")
          {
            calStoreNM = row[col].ToString();
          }
          if (col.ColumnName == "SUBJECT")
          {
            calSUBJECT = row[col].ToString();
          }
          if (col.ColumnName == "DESCRIPTIONHTML")
          {
            // An empty description becomes a placeholder. Otherwise every newline, space, tab and
            // carriage return is removed, so "a b\nc" becomes "abc".
            calDESC = funcs.ISDBNULLT(row[col].ToString());
            if (calDESC.Length == 0)
            {
              calDESC = "(没有内容)";
            }
            else
            {
              calDESC = calDESC.Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", "");
            }
          }
          if (col.ColumnName == "CREATE_ID")
          {
            calCreate_id = row[col].ToString();
          }
          if (col.ColumnName == "CREATE_DT")
          {
            // A NULL CREATE_DT becomes an empty string, and Convert.ToDateTime throws
            // FormatException on an empty string.
            calCreate_dt = Convert.ToDateTime(row[col].ToString());
          }
          if (col.ColumnName == "MESGLEVEL")
          {
            calMesglevel = row[col].ToString();
          }
        }
        // Compares the dates as short-date strings in the current culture, so the time of day is
        // ignored.
        if (calCreate_dt.ToShortDateString() == DateTime.Now.ToShortDateString())
        {

          newToday = true;
        }

        DevExpress.Web.ASPxHeadline.ASPxHeadline headline = new DevExpress.Web.ASPxHeadline.ASPxHeadline();
        headline.ID = string.Format("Headline{0}", x);
        headline.HeaderText = string.Format("{0}-{1}", calStoreNM, calSUBJECT);
        headline.DateFormatString = "{0:yyyy/MM/dd}";
        headline.Date = calCreate_dt;
        headline.ContentText = calDESC;
        // The popup URL carries the row UID, plus "HQ" or "ST" depending on which table the board
        // was read from.
        if (STORE_TYPE.Equals(CONST_STORE_HQ))
        {
          headline.NavigateUrl = "javascript:BoardPopUpWin('UTL_Board.aspx?Sel=" + hrefUID + "&Sel2=HQ')";
        }
        else
        {
          headline.NavigateUrl = "javascript:BoardPopUpWin('UTL_Board.aspx?Sel=" + hrefUID + "&Sel2=ST')";
        }
        headline.TailImage.ToolTip = "內詳";
        headline.BorderBottom.BorderStyle = BorderStyle.Groove;
        headline.BorderBottom.BorderWidth = 0;
        headline.MaxLength = MAX_PageTitleNum;
        // MESGLEVEL "H" is shown in red. Every other level is shown in black.
        if (calMesglevel == "H")
        {
          headline.ForeColor = System.Drawing.Color.Red;
        }
        else
        {
          headline.ForeColor = System.Drawing.Color.Black;
        }
        headline.Theme = "Youthful";
        headline.HeaderStyle.Font.Size = FontUnit.Medium;
        headline.HeaderStyle.Font.Bold = true;
        headline.Font.Name = "王漢宗細圓體繁";
        headline.Visible = true;
        this.plBoard1.Controls.Add(headline);

        x++;
      }
      #endregion
    }
    return newToday;
  }
 #endregion
  #region "rdQRY: OLAP Dashboard 元件設定與切換"
  public void rdQRY(string STORE_NO)
  {
    // ASPxLabel6 is used without a null check. Format "g" gives the current culture's short date
    // and time.
    ASPxLabel labTTime = FindControl<ASPxLabel>("ASPxLabel6");
    labTTime.Text = string.Format("製表日期時間　{0}", DateTime.Now.ToString("g"));

    //QRY2請求「業績來客數--圖形與表格」且僅能有單選。
    this.rdQRY2(STORE_NO);
  }
  #region "Query Sub"
  public void rdQRY1(string STORE_NO)
  {
    sdsQRY1.SelectParameters.Clear();
    sdsQRY1.SelectParameters.Add("COMNO", STORE_NO);
    sdsQRY1.DataBind();
  }
  /// <summary>
  /// One call refreshes all three dashboard sources with the same COMNO: sdsQRY2 first, then
  /// sdsQRY1, then sdsQRY3.
  /// </summary>
  public void rdQRY2(string STORE_NO)
  {
    sdsQRY2.SelectParameters.Clear();
    sdsQRY2.SelectParameters.Add("COMNO", STORE_NO);
    sdsQRY2.DataBind();
    this.rdQRY1(STORE_NO);
    this.rdQRY3(STORE_NO);
  }
  public void rdQRY3(string STORE_NO)
  {
    sdsQRY3.SelectParameters.Clear();
    sdsQRY3.SelectParameters.Add("COMNO", STORE_NO);
    sdsQRY3.DataBind();
  }
  #endregion
  #endregion

  #region "rdRepair: 元件設定 維修中通知"
  /// <summary>
  /// STORE_TYPE here is the user type. HQ users see repairs from every store whose status is not
  /// the literal '已結案'. Other users see only their own store's repairs, newest first. Each row
  /// becomes a headline in plRepair. The headline is coloured by status, and turns red when the row
  /// is past its expiry and still at status '提出' or '處理中'.
  /// </summary>
  public void rdRepair(string STORE_TYPE, string STORE_NO)
  {
    mainlib.mainfunc funcs = new mainlib.mainfunc();
    if (STORE_TYPE.Equals(CONST_TYPE_STORE_HQ))
    {
      //20131127 維修類別
      SqlDataSource1.SelectCommand = "select m.MsgId, m.RP_UID, m.RP_STATUS, m.NO_STORE, d.NM_STORE, m.RP_CONTENT, m.RP_DESC, m.RP_FACTORY, m.RP_EXPIRY, m.RP_TYPE, d2.CLASS_NAME, m.FILES, m.CREATE_ID, m.CREATE_DT from dbo.HQ_Repair m left join dbo.POS_storedat d on d.NO_STORE=m.NO_STORE left join dbo.SYS_repairptype d2 on m.RP_TYPE=d2.CLASS_NO where m.RP_STATUS<>'已結案' order by m.CREATE_DT desc";
    }
    else
    {
      //20131127 維修類別
      SqlDataSource1.SelectCommand = "select m.MsgId, m.RP_UID, m.RP_STATUS, m.NO_STORE, d.NM_STORE, m.RP_CONTENT, m.RP_DESC, m.RP_FACTORY, m.RP_EXPIRY, m.RP_TYPE, d2.CLASS_NAME, m.FILES, m.CREATE_ID, m.CREATE_DT from dbo.HQ_Repair m left join dbo.POS_storedat d on d.NO_STORE=m.NO_STORE left join dbo.SYS_repairptype d2 on m.RP_TYPE=d2.CLASS_NO "+"where m.RP_STATUS<>'已結案' and m.NO_STORE=@NO_STORE order by m.CREATE_DT desc";
    }

    SqlDataSource1.SelectParameters.Clear();
    if (!STORE_TYPE.Equals(CONST_TYPE_STORE_HQ))
    {
      // ConvertEmptyStringToNull is false, so an empty store number is sent as '' rather than
      // DBNull. The filter then compares NO_STORE with an empty string.
      SqlDataSource1.SelectParameters.Add(new System.Web.UI.WebControls.Parameter("NO_STORE", TypeCode.String, STORE_NO) { ConvertEmptyStringToNull = false });
    }
    DataView s = (DataView)SqlDataSource1.Select(DataSourceSelectArguments.Empty);

    string calMsgId = string.Empty;
    string calRP_UID = string.Empty;
    string calRP_STATUS = string.Empty;
    string calNO_STORE = string.Empty;
    string calNM_STORE = string.Empty;
    string calRP_CONTENT = string.Empty;
    string calRP_DESC = string.Empty;
    string calRP_FACTORY = string.Empty;
    DateTime calRP_EXPIRY = DateTime.Now;
    string calRP_TYPE = string.Empty;
    string calCLASS_NAME = string.Empty;
    string calFILES = string.Empty;
    string calCREATE_ID = string.Empty;
    DateTime calCREATE_DT = DateTime.Now;
    int x = 1;//記錄行
    if (s.Count > 0)
    {
      DataTable resultDataTable = new DataTable();
      #region "自COLUMNS (1) 循序讀取與變數暫存"
      resultDataTable.Columns.Add("MsgId", typeof(string));
      resultDataTable.Columns.Add("RP_UID", typeof(string));
      resultDataTable.Columns.Add("RP_STATUS", typeof(string));
      resultDataTable.Columns.Add("NO_STORE", typeof(string));
      resultDataTable.Columns.Add("NM_STORE", typeof(string));
      resultDataTable.Columns.Add("RP_CONTENT", typeof(string));
      resultDataTable.Columns.Add("RP_DESC", typeof(string));
      resultDataTable.Columns.Add("RP_FACTORY", typeof(string));
      resultDataTable.Columns.Add("RP_EXPIRY", typeof(DateTime));
      resultDataTable.Columns.Add("RP_TYPE", typeof(string));
      resultDataTable.Columns.Add("CLASS_NAME", typeof(string));
      resultDataTable.Columns.Add("FILES", typeof(string));
      resultDataTable.Columns.Add("CREATE_ID", typeof(string));
      resultDataTable.Columns.Add("CREATE_DT", typeof(DateTime));

      resultDataTable = s.ToTable();

      foreach (System.Data.DataRow row in resultDataTable.Rows)
      {
        foreach (System.Data.DataColumn col in resultDataTable.Columns)
        {
          if (col.ColumnName == "MsgId")
          {
            calMsgId = row[col].ToString();
          }
          if (col.ColumnName == "RP_UID")
          {
            calRP_UID = row[col].ToString();
          }
          if (col.ColumnName == "RP_STATUS")
          {
            calRP_STATUS = row[col].ToString();
          }
          if (col.ColumnName == "NO_STORE")
          {
            calNO_STORE = row[col].ToString();
          }
          if (col.ColumnName == "NM_STORE")
          {
            calNM_STORE = row[col].ToString();
          }
          if (col.ColumnName == "RP_CONTENT")
          {
            calRP_CONTENT = row[col].ToString();
            // Removes newlines, spaces, tabs and carriage returns, the same way as the
            // announcement descriptions.
            calRP_CONTENT = calRP_CONTENT.Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", "");
          }
          if (col.ColumnName == "RP_DESC")
          {
            calRP_DESC = funcs.ISDBNULLT(row[col].ToString());
            if (calRP_DESC.Length == 0)
            {
              calRP_DESC = "(没有内容)";
            }
            else
            {
              calRP_DESC = calRP_DESC.Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", "");
            }
          }
          if (col.ColumnName == "RP_FACTORY")
          {
            calRP_FACTORY = row[col].ToString();
          }
          if (col.ColumnName == "RP_EXPIRY")
          {
            // As with CREATE_DT, a NULL expiry converts to "" and makes Convert.ToDateTime throw.
            calRP_EXPIRY = Convert.ToDateTime(row[col].ToString());
          }
          if (col.ColumnName == "RP_TYPE")
          {
            calRP_TYPE = row[col].ToString();
          }
          if (col.ColumnName == "CLASS_NAME")
          {
            calCLASS_NAME = row[col].ToString();
          }
          if (col.ColumnName == "FILES")
          {
            calFILES = row[col].ToString();
          }
          if (col.ColumnName == "CREATE_ID")
          {
            calCREATE_ID = row[col].ToString();
          }
          if (col.ColumnName == "CREATE_DT")
          {
            calCREATE_DT = Convert.ToDateTime(row[col].ToString());
          }
        }
        //產生UI元件
        DevExpress.Web.ASPxHeadline.ASPxHeadline headline = new DevExpress.Web.ASPxHeadline.ASPxHeadline();
        headline.ID = string.Format("Headline{0}", x);
        // The header shows store name, repair UID, then status and class name, each wrapped in 【】.
        headline.HeaderText = string.Format("{0}-{1}-【{2}】-【{3}】", calNM_STORE, calRP_UID, calRP_STATUS, calCLASS_NAME);
        headline.DateFormatString = "{0:yyyy/MM/dd}";
        headline.Date = calCREATE_DT;
        headline.ContentText = calRP_CONTENT;
        #region "訂閱連結(維修聯絡單) 20130319"
        // Links to the repair page using MsgId as the UID query value.
        headline.NavigateUrl = string.Format("HQ_Repair.aspx?Sel=HQ_Repair.aspx&UID={0}",calMsgId);
        #endregion
        headline.TailImage.ToolTip = "內詳";
        headline.BorderBottom.BorderStyle = BorderStyle.Groove;
        headline.BorderBottom.BorderWidth = 0;
        headline.MaxLength = 60;
        // '提出' is black, '處理中' is green, '已處理' is gainsboro, and any other status is black. The
        // expiry check below can override the colour.
        if (calRP_STATUS.Equals("提出"))
        {
          headline.ForeColor = System.Drawing.Color.Black;
        }
        else if (calRP_STATUS.Equals("處理中"))
        {
          headline.ForeColor = System.Drawing.Color.Green;
        }
        else if (calRP_STATUS.Equals("已處理"))
        {
          headline.ForeColor = System.Drawing.Color.Gainsboro;
        }
        else
        {
          headline.ForeColor = System.Drawing.Color.Black;
        }
        #region "如果現在無法於限定時間內完成修復，也標註紅色."
        DateTime nowDT;
        DateTime inDDL;
        int diffDays;

        nowDT = DateTime.Now;
        inDDL = calRP_EXPIRY;
        // TimeSpan.Days truncates toward zero, so the result is negative only after a full day has
        // passed since expiry. An expiry 36 hours ago gives -1 and can turn the row red; an expiry
        // 20 hours ago gives 0 and does not.
        diffDays = inDDL.Subtract(nowDT).Days;
        if (diffDays < 0)//到期
        {
          if (calRP_STATUS.Equals("提出") || calRP_STATUS.Equals("處理中"))
          {
            headline.ForeColor = System.Drawing.Color.Red;
          }
        }
        #endregion
        headline.Theme = "Youthful";
        headline.HeaderStyle.Font.Size = FontUnit.Medium;
        headline.HeaderStyle.Font.Bold = true;
        headline.Font.Name = "王漢宗細圓體繁";
        headline.Visible = true;

        this.plRepair.Controls.Add(headline);

        x++;
      }
      #endregion
    }
  }
	#endregion

  #region "GridView: OLAP Dashboard(條件查詢) 20130710"
  /// <summary>
  /// The combo text must contain at least three ';'-separated parts, or the index access throws.
  /// Only the first part, trimmed, is used as the store number. An empty text changes nothing
  /// except the timestamp label.
  /// </summary>
  protected void cbQRY_SelectedIndexChanged(object sender, EventArgs e)
  {
    ASPxLabel labTTime = FindControl<ASPxLabel>("ASPxLabel6");
    labTTime.Text = string.Format("製表日期時間　{0}", DateTime.Now.ToString("g"));

    DevExpress.Web.ASPxEditors.ASPxComboBox list = sender as DevExpress.Web.ASPxEditors.ASPxComboBox;
    string strValue = list.Text;

    if (strValue.Length > 0)
    {
      string[] splits = strValue.Split(new char[] { ';' });
      string strStoreNO = splits[0].Trim();
      string strStoreGID = splits[1].Trim();
      string strStoreHID = splits[2].Trim();
      #region "重讀--SQL--業績來客數--圖形與表格 20130618"

      // rdQRY2 binds sdsQRY2 again with the same parameter, and then also refreshes sdsQRY1 and
      // sdsQRY3.
      sdsQRY2.SelectParameters.Clear();
      sdsQRY2.SelectParameters.Add("COMNO", strStoreNO);
      sdsQRY2.DataBind();
      this.rdQRY2(strStoreNO);
      #endregion
    }
  }
  #region "GridView row refine" 20130711
  /// <summary>
  /// For the "sno" column only, finds the template label snoQRY1 in the cell and writes the numeric
  /// value minus 10. For example, a value of 15 is shown as "5". An empty value stays empty, and a
  /// non-numeric value makes Convert.ToInt32 throw.
  /// </summary>
  protected void gvQRY1_HtmlDataCellPrepared(object sender, ASPxGridViewTableDataCellEventArgs e)
  {
    ASPxGridView grid = sender as ASPxGridView;
    mainfunc funcs = new mainfunc();

    if (grid != null)
    {
      if (e.DataColumn.FieldName == "sno")
      {
        ASPxLabel lbTran = grid.FindRowCellTemplateControl(e.VisibleIndex, e.DataColumn, "snoQRY1") as ASPxLabel;
        string sout = funcs.ISDBNULLT(e.CellValue.ToString());
        if (sout.Length > 0)
        {
          sout = string.Format("{0}", Convert.ToInt32(sout) - 10);
        }
        lbTran.Text = sout;
      }
    }
  }
  /// <summary>
  /// Same as gvQRY1, but uses the template label snoQRY2.
  /// </summary>
  protected void gvQRY2_HtmlDataCellPrepared(object sender, ASPxGridViewTableDataCellEventArgs e)
  {
    ASPxGridView grid = sender as ASPxGridView;
    mainfunc funcs = new mainfunc();

    if (grid != null)
    {
      if (e.DataColumn.FieldName == "sno")
      {
        ASPxLabel lbTran = grid.FindRowCellTemplateControl(e.VisibleIndex, e.DataColumn, "snoQRY2") as ASPxLabel;
        string sout = funcs.ISDBNULLT(e.CellValue.ToString());
        if (sout.Length > 0)
        {
          sout = string.Format("{0}", Convert.ToInt32(sout) - 10);
        }
        lbTran.Text = sout;
      }

    }
  }
  #endregion
  #region "Header filter customization event handler" 20130718
  protected void btnQRY_Click(object sender, System.EventArgs e)
  {
    mainlib.mainfunc funcs = new mainlib.mainfunc();
    ASPxLabel labTTime = FindControl<ASPxLabel>("ASPxLabel6");
    labTTime.Text = string.Format("製表日期時間　{0}", DateTime.Now.ToString("g"));

    // A user who has their own store always gets it. Only when the user has no store number is the
    // first ';' part of cbQRY used. That text must then have at least three parts.
    string strStoreNO = funcs.GetUserNO_STORE(funcs.ISDBNULLT(Session["LoginUserId"]));
    //JOIN----COMBOBOX
    if (strStoreNO.Length == 0)
    {
      ASPxComboBox cbQRY = FindControl<ASPxComboBox>("cbQRY");
      if (cbQRY != null)
      {
        strStoreNO = cbQRY.Text;
      }
      if (strStoreNO.Length > 0)
      {
        string[] splits = strStoreNO.Split(new char[] { ';' });
        string calqryNO = splits[0].Trim();
        string calqryGID = splits[1].Trim();
        string calqryHID = splits[2].Trim();
        strStoreNO = calqryNO;
      }
    }
		
    sdsQRY2.SelectParameters.Clear();
    sdsQRY2.SelectParameters.Add("COMNO", strStoreNO);
    sdsQRY2.DataBind();

    this.rdQRY2(strStoreNO);
  }
  //下拉式選單控制與查詢結果功能
  protected void gvQRY3_HeaderFilterFillItems(object sender, ASPxGridViewHeaderFilterEventArgs e)
  {
    // Fills the header filter of the "pay" column only. The store comes from cbQRY for HQ users
    // and from the user's own store for everyone else. Each filter item is one distinct
    // barcode/name pair from today's sales rows for that store.
    mainlib.mainfunc funcs = new mainlib.mainfunc();
    if (e.Column.FieldName == "pay")
    {
      string strUserType = funcs.GetUserTYPE_STORE(funcs.ISDBNULLT(Session["LoginUserId"]));
      string strStoreNO = string.Empty;
      if (strUserType.Equals(CONST_TYPE_STORE_HQ))
      {
        ASPxComboBox cbQRY = FindControl<ASPxComboBox>("cbQRY");
        if (cbQRY != null)
        {
          strStoreNO = cbQRY.Text;
        }
        if (strStoreNO.Length > 0)
        {
          string[] splits = strStoreNO.Split(new char[] { ';' });
          string calqryNO = splits[0].Trim();
          string calqryGID = splits[1].Trim();
          string calqryHID = splits[2].Trim();
          strStoreNO = calqryNO;
        }
      }
      else
      {
        strStoreNO = funcs.GetUserNO_STORE(funcs.ISDBNULLT(Session["LoginUserId"]));
      }

      // Removes the grid's default filter values and puts "Show All" first, so the list holds only
      // the items added below.
      e.Values.Clear();
      e.AddShowAll();

      // Rows with a blank barcode are excluded. Grouping makes each barcode/name pair appear once,
      // ordered by barcode, under the aliases plu_id and plu_name.
      sdsPayQRY3.SelectCommand = "select barcode'plu_id',FA2'plu_name' from dbo.salerec where sys_date=@SYS_DATE and comcode=@COMCODE and len(RTRIM(barcode))>0 group by barcode,FA2 order by barcode";
      sdsPayQRY3.SelectParameters.Clear();
      // SYS_DATE is passed as a yyyy-MM-dd string for the server's current date.
      sdsPayQRY3.SelectParameters.Add("SYS_DATE", DateTime.Now.ToString("yyyy-MM-dd"));
      sdsPayQRY3.SelectParameters.Add(new System.Web.UI.WebControls.Parameter("COMCODE", TypeCode.String, strStoreNO) { ConvertEmptyStringToNull = false });
      DataView q = (DataView)sdsPayQRY3.Select(DataSourceSelectArguments.Empty);
      if (q.Count > 0)
      {
        DataTable firstDataTable = q.ToTable();
        string plu_id = string.Empty;
        string plu_name = string.Empty;
        foreach (DataRow row in firstDataTable.Rows)
        {
          foreach (System.Data.DataColumn col in firstDataTable.Columns)
          {
            if (col.ColumnName == "plu_id")
            {
              plu_id = row[col].ToString().Trim();
            }
            else if (col.ColumnName == "plu_name")
            {
              plu_name = row[col].ToString().Trim();
            }
          }
          // The item shows "id - name" and filters the grid with the criteria [pay]='id'.
          e.AddValue(string.Format("{0} - {1}", plu_id, plu_name), "", String.Format("[pay]='{0}'", plu_id));
        }
      }
      
    }
  }
  /// <summary>
  /// Data rows only. On mouse-over, the row's current background is saved in the client-side
  /// variable defcolor and the row turns orange. On mouse-out, the saved colour is restored.
  /// </summary>
  protected void gvQRY2_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
  {
    if (e.RowType != GridViewRowType.Data) return;

    e.Row.Attributes.Add("onmouseover", "defcolor=this.style.backgroundColor;this.style.backgroundColor='#FFBB33';");
    e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=defcolor;");
  }
  #endregion
  #region "Dispaly background color for specific text in HTML." 20130308
  /// <summary>
  /// Highlights the row whose "pay" value matches the current hour's bucket. Hours 0 to 10 share
  /// the bucket "00-10", and each later hour h uses "h-h". iCurrentRow is set to that bucket's
  /// position, 0 for hours up to 10 and 13 for hour 23. The row at that visible index gets a medium
  /// font, which assumes one row per bucket in that order. At 14:xx, for example, the "14-14" row
  /// is highlighted and visible row 4 is enlarged.
  /// </summary>
  protected void gvQRY2_HtmlRowPrepared(object sender, ASPxGridViewTableRowEventArgs e)
  {
    if (e.RowType != GridViewRowType.Data) return;
    
    int iCurrentRow = 0;
    int iCurrentHour = DateTime.Now.Hour;
    if (iCurrentHour <= 10 && iCurrentHour >= 0)
    {
      if (e.GetValue("pay").Equals("00-10"))
      {
        e.Row.BackColor = System.Drawing.Color.LightBlue;
        e.Row.ForeColor = System.Drawing.Color.Black;
        e.Row.Font.Bold = true;
      }
      iCurrentRow = 0;
    }
    else if (iCurrentHour == 11)
    {
      if (e.GetValue("pay").Equals("11-11"))
      {
        e.Row.BackColor = System.Drawing.Color.LightBlue;
        e.Row.ForeColor = System.Drawing.Color.Black;
        e.Row.Font.Bold = true;
      }
      iCurrentRow = 1;
    }
    else if (iCurrentHour == 12)
    {
      if (e.GetValue("pay").Equals("12-12"))
      {
        e.Row.BackColor = System.Drawing.Color.LightBlue;
        e.Row.ForeColor = System.Drawing.Color.Black;
        e.Row.Font.Bold = true;
      }
      iCurrentRow = 2;
    }
    else if (iCurrentHour == 13)
    {
      if (e.GetValue("pay").Equals("13-13"))
      {
        e.Row.BackColor = System.Drawing.Color.LightBlue;
        e.Row.ForeColor = System.Drawing.Color.Black;
        e.Row.Font.Bold = true;
      }
      iCurrentRow = 3;
    }
    else if (iCurrentHour == 14)
    {
      if (e.GetValue("pay").Equals("14-14"))
      {
        e.Row.BackColor = System.Drawing.Color.LightBlue;
        e.Row.ForeColor = System.Drawing.Color.Black;
        e.Row.Font.Bold = true;
      }
      iCurrentRow = 4;
    }
    else if (iCurrentHour == 15)
    {
      if (e.GetValue("pay").Equals("15-15"))
      {
        e.Row.BackColor = System.Drawing.Color.LightBlue;
        e.Row.ForeColor = System.Drawing.Color.Black;
        e.Row.Font.Bold = true;
      }
      iCurrentRow = 5;
    }
    else if (iCurrentHour == 16)
    {
      if (e.GetValue("pay").Equals("16-16"))
      {
        e.Row.BackColor = System.Drawing.Color.LightBlue;
        e.Row.ForeColor = System.Drawing.Color.Black;
        e.Row.Font.Bold = true;
      }
      iCurrentRow = 6;
    }
    else if (iCurrentHour == 17)
    {
      if (e.GetValue("pay").Equals("17-17"))
      {
        e.Row.BackColor = System.Drawing.Color.LightBlue;
        e.Row.ForeColor = System.Drawing.Color.Black;
        e.Row.Font.Bold = true;
      }
      iCurrentRow = 7;
    }
    else if (iCurrentHour == 18)
    {
      if (e.GetValue("pay").Equals("18-18"))
      {
        e.Row.BackColor = System.Drawing.Color.LightBlue;
        e.Row.ForeColor = System.Drawing.Color.Black;
        e.Row.Font.Bold = true;
      }
      iCurrentRow = 8;
    }
    else if (iCurrentHour == 19)
    {
      if (e.GetValue("pay").Equals("19-19"))
      {
        e.Row.BackColor = System.Drawing.Color.LightBlue;
        e.Row.ForeColor = System.Drawing.Color.Black;
        e.Row.Font.Bold = true;
      }
      iCurrentRow = 9;
    }
    else if (iCurrentHour == 20)
    {
      if (e.GetValue("pay").Equals("20-20"))
      {
        e.Row.BackColor = System.Drawing.Color.LightBlue;
        e.Row.ForeColor = System.Drawing.Color.Black;
        e.Row.Font.Bold = true;
      }
      iCurrentRow = 10;
    }
    else if (iCurrentHour == 21)
    {
      if (e.GetValue("pay").Equals("21-21"))
      {
        e.Row.BackColor = System.Drawing.Color.LightBlue;
        e.Row.ForeColor = System.Drawing.Color.Black;
        e.Row.Font.Bold = true;
      }
      iCurrentRow = 11;
    }
    else if (iCurrentHour == 22)
    {
      if (e.GetValue("pay").Equals("22-22"))
      {
        e.Row.BackColor = System.Drawing.Color.LightBlue;
        e.Row.ForeColor = System.Drawing.Color.Black;
        e.Row.Font.Bold = true;
      }
      iCurrentRow = 12;
    }
    else if (iCurrentHour == 23)
    {
      if (e.GetValue("pay").Equals("23-23"))
      {
        e.Row.BackColor = System.Drawing.Color.LightBlue;
        e.Row.ForeColor = System.Drawing.Color.Black;
        e.Row.Font.Bold = true;
      }
      iCurrentRow = 13;
    }

    if (e.VisibleIndex == iCurrentRow)
    {
      e.Row.Font.Size = FontUnit.Medium;
    }
  }
  #endregion
  #region "super 品項客單價" 20130822
  /// <summary>
  /// Overrides only the total summary shown in the column captioned "客單價". It runs the stored
  /// procedure for the store and sums the floor of every amount and every trancount, then shows the
  /// integer quotient with thousands separators. For example, amounts 1234.7 and 800.2 with counts
  /// 10 and 7 give (1234 + 800) / 17 = 119. If either sum is not positive, "---" is shown instead.
  /// </summary>
  protected void gvQRY2_SummaryDisplayText(object sender, ASPxGridViewSummaryDisplayTextEventArgs e)
  {
    mainlib.mainfunc funcs = new mainlib.mainfunc();
    if (e.IsTotalSummary && e.Item.ShowInColumn == "客單價")
    {
      // Uses the same store resolution as btnQRY_Click: the user's own store first, then the first
      // part of cbQRY.
      string strStoreNO = funcs.GetUserNO_STORE(funcs.ISDBNULLT(Session["LoginUserId"]));
      //JOIN----COMBOBOX
      if (strStoreNO.Length == 0)
      {
        ASPxComboBox cbQRY = FindControl<ASPxComboBox>("cbQRY");
        if (cbQRY != null)
        {
          strStoreNO = cbQRY.Text;
        }
        if (strStoreNO.Length > 0)
        {
          string[] splits = strStoreNO.Split(new char[] { ';' });
          string calqryNO = splits[0].Trim();
          string calqryGID = splits[1].Trim();
          string calqryHID = splits[2].Trim();
          strStoreNO = calqryNO;
        }
      }
      #region "OLAP平均客單價: sum(amount)/sum(trancount)" 

      int intactAmount = 0;
      int intactCount = 0;
      int average = 0;

      // Overwrites SqlDataSource1's shared SelectCommand and parameters. Any later use of
      // SqlDataSource1 in this request sees this procedure call.
      SqlDataSource1.SelectCommand = "exec dbo.POS_營業速報時段表 @COMNO";
      SqlDataSource1.SelectParameters.Clear();
      SqlDataSource1.SelectParameters.Add("COMNO", strStoreNO);
      DataView q = (DataView)SqlDataSource1.Select(DataSourceSelectArguments.Empty);
      if (q.Count > 0)
      {
        DataTable firstDataTable = new DataTable();

        firstDataTable.Columns.Add("MsgId", typeof(string));
        firstDataTable.Columns.Add("NM_STORE", typeof(string));
        firstDataTable.Columns.Add("sno", typeof(string));
        firstDataTable.Columns.Add("pay", typeof(string));
        firstDataTable.Columns.Add("pay_name", typeof(string));
        firstDataTable.Columns.Add("amount", typeof(decimal));
        firstDataTable.Columns.Add("trancount", typeof(int));
        firstDataTable.Columns.Add("avg", typeof(int));

        firstDataTable = q.ToTable();
        foreach (System.Data.DataRow row in firstDataTable.Rows)
        {
          foreach (System.Data.DataColumn col in firstDataTable.Columns)
          {
            if (col.ColumnName == "amount")
            {
              // Floors each amount before adding it, so fractions are dropped row by row rather
              // than from the total.
              intactAmount = intactAmount + Convert.ToInt32(Math.Floor(Convert.ToDouble(row[col].ToString())));
            }
            if (col.ColumnName == "trancount")
            {
              intactCount = intactCount + int.Parse(row[col].ToString());
            }
          }
        }
      }
      if (intactAmount > 0 && intactCount > 0)
      {
        average = intactAmount / intactCount;
        e.Text = String.Format("{0:N0}", average);
      }
      else
      {
        e.Text = "---";
      }
      

      #endregion
    }

  }
  #endregion
  #endregion
  #region "Calendar Logic." 20130923
  protected void ASPxCalendar1_SelectionChanged(object sender, System.EventArgs e)
  {
    mainfunc funcs = new mainfunc();
    ASPxCalendar c = sender as ASPxCalendar;
    // Opens the scheduler in a new window. The query string carries the selected date as
    // yyyy-MM-dd and the session user id.
    ScriptManager.RegisterStartupScript(Page, typeof(Page), "OpenWindow", "window.open('UTL_Scheduler.aspx?Sel=UTL_Scheduler.aspx&Date=" + c.SelectedDate.ToString("yyyy-MM-dd") + "&Id=" + funcs.ISDBNULLT(Session["LoginUserId"]) + "');", true);
  }

  /// <summary>
  /// Runs once for each rendered day cell, and each run repeats the appointment query. The query
  /// collects the distinct yyyy-MM-dd strings of every StartDate or EndDate from the first visible
  /// date up to one month later. A cell whose date is in that list is shown in bold blue with a
  /// tooltip.
  /// </summary>
  protected void ASPxCalendar1_DayCellPrepared(object sender, CalendarDayCellPreparedEventArgs e)
  {
    ASPxCalendar c = sender as ASPxCalendar;
    DateTime visibleDate = c.GetFirstVisibleDate();

    // The bound is the first visible date plus one month, and AddDays(0) leaves it unchanged.
    // Because the comparison is against a date with no time part, times later on the bound day
    // fall outside it. Visible days after the bound are never marked.
    DateTime lastScheduleOfVisibleDate = visibleDate.AddMonths(1);
    lastScheduleOfVisibleDate = lastScheduleOfVisibleDate.AddDays(0);

    // Date style 20 truncated to varchar(10) yields yyyy-mm-dd, the same form the cell's date is
    // formatted to before comparing.
    SqlDataSource2.SelectCommand = "select AppDate from (select convert(varchar(10),StartDate,20)'AppDate' from dbo.Appointments " +
                                     String.Format("where StartDate>='{0}' and StartDate<='{1}' ", visibleDate.ToString("yyyy-MM-dd"), lastScheduleOfVisibleDate.ToString("yyyy-MM-dd")) +
                                    "union all select convert(varchar(10),EndDate,20)'AppDate' from dbo.Appointments " +
                                  String.Format("where EndDate>='{0}' and EndDate<='{1}' ", visibleDate.ToString("yyyy-MM-dd"), lastScheduleOfVisibleDate.ToString("yyyy-MM-dd")) +
				                  ")tt group by AppDate order by AppDate";

    SqlDataSource2.SelectParameters.Clear();
    DataView q = (DataView)SqlDataSource2.Select(DataSourceSelectArguments.Empty);
    List<string> strList = new List<string>();
    if (q.Count > 0)
    {
      DataTable resultDataTable = new DataTable();
      #region "自COLUMNS (1) 循序讀取與變數暫存"
      resultDataTable.Columns.Add("AppDate", typeof(string));

      resultDataTable = q.ToTable();

      foreach (System.Data.DataRow row in resultDataTable.Rows)
      {
        foreach (System.Data.DataColumn col in resultDataTable.Columns)
        {
          if (col.ColumnName == "AppDate")
          {
            strList.Add(row[col].ToString());
          }
        }
      }
      #endregion
    }
    for (int i = 0; i < strList.Count; i++)
    {
      if (e.Date.ToString("yyyy-MM-dd").Equals(strList[i]))
      {
        e.TextControl.ForeColor = System.Drawing.Color.Blue;
        e.TextControl.Font.Bold = true;
        e.Cell.ToolTip = "這天有訊息發佈";
      }
    }
  }
  /// <summary>
  /// Uses the same appointment date list. A day in the list gets IsWeekend false and the loop
  /// stops. Any other day ends with IsWeekend true, weekdays included, so weekend styling marks
  /// days without appointments. If the list is empty the loop never runs and the calendar's own
  /// weekend setting stays.
  /// </summary>
  protected void ASPxCalendar1_DayCellInitialize(object sender, CalendarDayCellInitializeEventArgs e)
  {
    ASPxCalendar c = sender as ASPxCalendar;
    DateTime visibleDate = c.GetFirstVisibleDate();

    DateTime lastScheduleOfVisibleDate = visibleDate.AddMonths(1);
    lastScheduleOfVisibleDate = lastScheduleOfVisibleDate.AddDays(0);

    SqlDataSource2.SelectCommand = "select AppDate from (select convert(varchar(10),StartDate,20)'AppDate' from dbo.Appointments " +
                                     String.Format("where StartDate>='{0}' and StartDate<='{1}' ", visibleDate.ToString("yyyy-MM-dd"), lastScheduleOfVisibleDate.ToString("yyyy-MM-dd")) +
                                    "union all select convert(varchar(10),EndDate,20)'AppDate' from dbo.Appointments " +
                                  String.Format("where EndDate>='{0}' and EndDate<='{1}' ", visibleDate.ToString("yyyy-MM-dd"), lastScheduleOfVisibleDate.ToString("yyyy-MM-dd")) +
				                  ")tt group by AppDate order by AppDate";

    SqlDataSource2.SelectParameters.Clear();
    DataView q = (DataView)SqlDataSource2.Select(DataSourceSelectArguments.Empty);
    List<string> strList = new List<string>();
    if (q.Count > 0)
    {
      DataTable resultDataTable = new DataTable();
      #region "自COLUMNS (1) 循序讀取與變數暫存"
      resultDataTable.Columns.Add("AppDate", typeof(string));

      resultDataTable = q.ToTable();

      foreach (System.Data.DataRow row in resultDataTable.Rows)
      {
        foreach (System.Data.DataColumn col in resultDataTable.Columns)
        {
          if (col.ColumnName == "AppDate")
          {
            strList.Add(row[col].ToString());
          }
        }
      }
      #endregion
    }

    for (int i = 0; i < strList.Count; i++)
    {

      if (e.Date.ToString("yyyy-MM-dd").Equals(strList[i]))
      {
        e.IsWeekend = false;
        break;
      }
      else
      {
        e.IsWeekend = true;
      }
    }
  }
  #endregion
	#region "ASPxHyperLink1" 20130923
  protected void ASPxHyperLink1_Load(object sender, System.EventArgs e)
  {
    DevExpress.Web.ASPxEditors.ASPxHyperLink hl = sender as DevExpress.Web.ASPxEditors.ASPxHyperLink;
    ASPxComboBox cbQRY = FindControl<ASPxComboBox>("cbQRY");
    // Requires cbQRY to exist and have a selected item. The first ';' part of that item's text
    // becomes the argument of the client OnPopUp call.
    string comboBoxComsSelectedItem = cbQRY.SelectedItem.Text;
    string[] splits = comboBoxComsSelectedItem.Split(new char[] { ';' });
    comboBoxComsSelectedItem = splits[0].Trim();

    hl.Attributes.Add("onclick", "OnPopUp('" + comboBoxComsSelectedItem + "');");
  }
	#endregion
}
