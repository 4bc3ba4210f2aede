// 替代品 (stand-in): DevExpress ASP.NET v13 控制項 (沒有套件庫提供)。
// 以 System.Web 最接近的 WebControl 為底, 只有本頁程式與標記用到的成員。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Data
{
  /// <summary>
  /// Only Sum is defined here; the DevExpress enum also has Count, Min, Max, Average and others.
  /// </summary>
  public enum SummaryItemType { Sum }
}

namespace DevExpress.Web.ASPxPanel
{
  public class ASPxPanel : Panel, INamingContainer
  {
    public bool ClientVisible { get; set; } = true;

    protected override void AddAttributesToRender(HtmlTextWriter writer)
    {
      if (!ClientVisible)
      {
        Style["display"] = "none";
      }
      base.AddAttributesToRender(writer);
    }
  }
}

namespace DevExpress.Web.ASPxHeadline
{
  public class ImageProperties
  {
    public string ToolTip { get; set; }
  }

  public class BorderBottom
  {
    public BorderStyle BorderStyle { get; set; }
    public Unit BorderWidth { get; set; }
  }

  public class ASPxHeadline : WebControl
  {
    public ASPxHeadline() : base(HtmlTextWriterTag.Div) { }
    public string HeaderText { get; set; }
    public string NavigateUrl { get; set; }
    public DateTime Date { get; set; }
    public string DateFormatString { get; set; }
    public string ContentText { get; set; }
    public int MaxLength { get; set; }
    public string Theme { get; set; }
    public ImageProperties TailImage { get; } = new ImageProperties();
    public BorderBottom BorderBottom { get; } = new BorderBottom();
    public Style HeaderStyle { get; } = new Style();

    protected override void AddAttributesToRender(HtmlTextWriter writer)
    {
      Style["border-bottom"] = string.Format("{0} {1}", BorderBottom.BorderWidth, BorderBottom.BorderStyle).ToLower();
      base.AddAttributesToRender(writer);
    }

    protected override void RenderContents(HtmlTextWriter writer)
    {
      HyperLink header = new HyperLink { NavigateUrl = NavigateUrl, Text = HttpUtility.HtmlEncode(HeaderText), ForeColor = ForeColor };
      header.ApplyStyle(HeaderStyle);
      header.RenderControl(writer);
      string content = MaxLength > 0 && ContentText.Length > MaxLength ? ContentText.Substring(0, MaxLength) + "..." : ContentText;
      writer.Write(" <span>{0}</span><div>{1} ", HttpUtility.HtmlEncode(string.Format(DateFormatString, Date)), HttpUtility.HtmlEncode(content));
      new HyperLink { NavigateUrl = NavigateUrl, Text = "&raquo;", ToolTip = TailImage.ToolTip, ForeColor = ForeColor }.RenderControl(writer);
      writer.Write("</div>");
    }
  }
}

namespace DevExpress.Web.ASPxEditors
{
  public class ASPxLabel : Label { }

  public class ASPxTextBox : TextBox { }

  public class ASPxHyperLink : HyperLink { }

  public class ASPxComboBox : DropDownList
  {
    // 多欄顯示: 以查詢的各欄依序填入, 如 "{0};{1};{2}"
    public string TextFormatString { get; set; }

    public override string Text
    {
      get { return SelectedItem == null ? string.Empty : SelectedItem.Text; }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      EnsureDataBound();
    }

    protected override void PerformDataBinding(IEnumerable data)
    {
      base.PerformDataBinding(data);
      if (TextFormatString != null && data != null)
      {
        int i = 0;
        foreach (DataRowView row in data)
        {
          Items[i++].Text = string.Format(TextFormatString, row.Row.ItemArray);
        }
      }
    }
  }

  public class CalendarDayCellInitializeEventArgs : EventArgs
  {
    public DateTime Date { get; set; }
    public bool IsWeekend { get; set; }
  }

  public class CalendarDayCellPreparedEventArgs : EventArgs
  {
    public DateTime Date { get; set; }
    public TableCell Cell { get; set; }
    public WebControl TextControl { get; set; }
  }

  public class ASPxCalendar : Calendar
  {
    public event EventHandler<CalendarDayCellInitializeEventArgs> DayCellInitialize;
    public event EventHandler<CalendarDayCellPreparedEventArgs> DayCellPrepared;
    public TableItemStyle DayWeekendStyle { get; } = new TableItemStyle();

    // 日期格的第一天: 當月一日往前到週首 (一日即週首時再往前一週)
    public DateTime GetFirstVisibleDate()
    {
      DateTime first = VisibleDate == DateTime.MinValue ? TodaysDate : VisibleDate;
      first = first.AddDays(1 - first.Day);
      DayOfWeek weekStart = FirstDayOfWeek == FirstDayOfWeek.Default ? System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek : (DayOfWeek)FirstDayOfWeek;
      return first.AddDays(-((first.DayOfWeek - weekStart + 6) % 7 + 1));
    }

    protected override void OnDayRender(TableCell cell, CalendarDay day)
    {
      CalendarDayCellInitializeEventArgs init = new CalendarDayCellInitializeEventArgs { Date = day.Date, IsWeekend = day.IsWeekend };
      if (DayCellInitialize != null)
      {
        DayCellInitialize(this, init);
      }
      if (init.IsWeekend)
      {
        cell.CssClass = "dxeCalendarWeekend";
        cell.ApplyStyle(DayWeekendStyle);
      }
      if (DayCellPrepared != null)
      {
        DayCellPrepared(this, new CalendarDayCellPreparedEventArgs { Date = day.Date, Cell = cell, TextControl = cell });
      }
    }
  }
}

namespace DevExpress.Web.ASPxGridView
{
  using DevExpress.Data;

  public enum GridViewRowType { Data, Other }

  public class GridViewDataColumnSettings
  {
    public bool AllowHeaderFilter { get; set; }
  }

  public class GridViewDataTextColumn : BoundField
  {
    public string FieldName { get { return DataField; } set { DataField = value; } }
    public string Caption { get { return HeaderText; } set { HeaderText = value; } }
    public GridViewDataColumnSettings Settings { get; } = new GridViewDataColumnSettings();

    [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridViewRow))]
    public ITemplate DataItemTemplate { get; set; }

    protected override void InitializeDataCell(DataControlFieldCell cell, DataControlRowState rowState)
    {
      if (DataItemTemplate != null)
      {
        DataItemTemplate.InstantiateIn(cell);
      }
    }

    protected override void OnDataBindField(object sender, EventArgs e)
    {
      if (DataItemTemplate == null)
      {
        base.OnDataBindField(sender, e);
      }
    }
  }

  public class ASPxSummaryItem
  {
    public string FieldName { get; set; }
    public string ShowInColumn { get; set; }
    public SummaryItemType SummaryType { get; set; }
  }

  public class ASPxGridViewTableRowEventArgs : EventArgs
  {
    public ASPxGridViewTableRowEventArgs(GridViewRow row) { Row = row; }
    public GridViewRow Row { get; private set; }
    public GridViewRowType RowType { get { return Row.RowType == DataControlRowType.DataRow ? GridViewRowType.Data : GridViewRowType.Other; } }
    public int VisibleIndex { get { return Row.RowIndex; } }
    public object GetValue(string fieldName) { return DataBinder.Eval(Row.DataItem, fieldName); }
  }

  public class ASPxGridViewTableDataCellEventArgs : EventArgs
  {
    public GridViewDataTextColumn DataColumn { get; set; }
    public int VisibleIndex { get; set; }
    public object CellValue { get; set; }
  }

  public class ASPxGridViewHeaderFilterEventArgs : EventArgs
  {
    public GridViewDataTextColumn Column { get; set; }
    // 顯示文字與篩選條件
    public List<KeyValuePair<string, string>> Values { get; } = new List<KeyValuePair<string, string>>();
    public void AddShowAll() { Values.Add(new KeyValuePair<string, string>("(All)", string.Empty)); }
    /// <summary>
    /// The value argument is ignored here and only the display text and the query are kept. The
    /// query becomes the option value that is posted back. DevExpress keeps the value with the
    /// item.
    /// </summary>
    public void AddValue(string displayText, string value, string query) { Values.Add(new KeyValuePair<string, string>(displayText, query)); }
  }

  public class ASPxGridViewSummaryDisplayTextEventArgs : EventArgs
  {
    // 只有合計列 (TotalSummary)
    public bool IsTotalSummary { get { return true; } }
    public ASPxSummaryItem Item { get; set; }
    public string Text { get; set; }
  }

  public class ASPxGridView : GridView
  {
    private GridViewRow preparing;
    private DataView rows;

    public event EventHandler<ASPxGridViewTableRowEventArgs> HtmlRowCreated;
    public event EventHandler<ASPxGridViewTableRowEventArgs> HtmlRowPrepared;
    public event EventHandler<ASPxGridViewTableDataCellEventArgs> HtmlDataCellPrepared;
    public event EventHandler<ASPxGridViewHeaderFilterEventArgs> HeaderFilterFillItems;
    public event EventHandler<ASPxGridViewSummaryDisplayTextEventArgs> SummaryDisplayText;

    [PersistenceMode(PersistenceMode.InnerProperty)]
    public List<ASPxSummaryItem> TotalSummary { get; } = new List<ASPxSummaryItem>();

    public ASPxGridView()
    {
      AutoGenerateColumns = false;
      EmptyDataText = "No data to display";
    }

    public Control FindRowCellTemplateControl(int visibleIndex, GridViewDataTextColumn column, string id)
    {
      GridViewRow row = preparing != null && preparing.RowIndex == visibleIndex ? preparing : Rows[visibleIndex];
      return row.Cells[Columns.IndexOf(column)].FindControl(id);
    }

    // 每次請求都重新繫結, 表頭篩選條件存於 ViewState
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      RequiresDataBinding = true;
    }

    protected override void RaisePostBackEvent(string eventArgument)
    {
      ViewState["HeaderFilter"] = eventArgument;
    }

    protected override void PerformDataBinding(IEnumerable data)
    {
      rows = data as DataView;
      if (rows != null)
      {
        rows.RowFilter = (string)ViewState["HeaderFilter"] ?? string.Empty;
      }
      ShowFooter = TotalSummary.Count > 0;
      base.PerformDataBinding(data);
    }

    // 沒有資料時也顯示合計列
    protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
    {
      int count = base.CreateChildControls(dataSource, dataBinding);
      if (count == 0 && dataBinding && ShowFooter && Controls.Count > 0)
      {
        GridViewRow footer = CreateRow(-1, -1, DataControlRowType.Footer, DataControlRowState.Normal);
        InitializeRow(footer, Columns.Cast<DataControlField>().ToArray());
        ((Table)Controls[0]).Rows.Add(footer);
        OnRowDataBound(new GridViewRowEventArgs(footer));
      }
      return count;
    }

    protected override void OnRowCreated(GridViewRowEventArgs e)
    {
      base.OnRowCreated(e);
      if (e.Row.RowType == DataControlRowType.Header)
      {
        foreach (GridViewDataTextColumn column in Columns)
        {
          if (column.Settings.AllowHeaderFilter)
          {
            ASPxGridViewHeaderFilterEventArgs args = new ASPxGridViewHeaderFilterEventArgs { Column = column };
            if (HeaderFilterFillItems != null)
            {
              HeaderFilterFillItems(this, args);
            }
            // 選擇即回傳其篩選條件
            string postBack = Page.ClientScript.GetPostBackEventReference(this, string.Empty).Replace("''", "this.value");
            StringBuilder html = new StringBuilder(string.Format("{0}<select onchange=\"{1}\">", HttpUtility.HtmlEncode(column.Caption), postBack));
            foreach (KeyValuePair<string, string> item in args.Values)
            {
              html.AppendFormat("<option value=\"{0}\"{1}>{2}</option>", HttpUtility.HtmlAttributeEncode(item.Value), item.Value == (string)ViewState["HeaderFilter"] ? " selected" : "", HttpUtility.HtmlEncode(item.Key));
            }
            e.Row.Cells[Columns.IndexOf(column)].Controls.Add(new LiteralControl(html.Append("</select>").ToString()));
          }
        }
      }
      if (HtmlRowCreated != null)
      {
        HtmlRowCreated(this, new ASPxGridViewTableRowEventArgs(e.Row));
      }
    }

    protected override void OnRowDataBound(GridViewRowEventArgs e)
    {
      base.OnRowDataBound(e);
      preparing = e.Row;
      if (e.Row.RowType == DataControlRowType.DataRow && HtmlDataCellPrepared != null)
      {
        foreach (GridViewDataTextColumn column in Columns)
        {
          HtmlDataCellPrepared(this, new ASPxGridViewTableDataCellEventArgs { DataColumn = column, VisibleIndex = e.Row.RowIndex, CellValue = DataBinder.Eval(e.Row.DataItem, column.FieldName) });
        }
      }
      if (e.Row.RowType == DataControlRowType.Footer)
      {
        foreach (ASPxSummaryItem item in TotalSummary)
        {
          ASPxGridViewSummaryDisplayTextEventArgs args = new ASPxGridViewSummaryDisplayTextEventArgs { Item = item };
          args.Text = string.Format("{0}", rows.ToTable().Compute(string.Format("{0}({1})", item.SummaryType, item.FieldName), string.Empty));
          if (SummaryDisplayText != null)
          {
            SummaryDisplayText(this, args);
          }
          GridViewDataTextColumn column = Columns.Cast<GridViewDataTextColumn>().First(c => c.Caption == item.ShowInColumn || c.FieldName == (item.ShowInColumn ?? item.FieldName));
          e.Row.Cells[Columns.IndexOf(column)].Text = args.Text;
        }
      }
      if (HtmlRowPrepared != null)
      {
        HtmlRowPrepared(this, new ASPxGridViewTableRowEventArgs(e.Row));
      }
      preparing = null;
    }
  }
}
