// 主頁的各項作業, 以登入的門市使用者 s001 (台北店 001) 與總公司使用者 hq 操作
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// xUnit creates one Site for the whole class, so every test uses the same server and database.
/// Anything a test writes stays visible to later tests.
/// </summary>
public class PageTests : IClassFixture<Site>
{
  private readonly Site site;

  public PageTests(Site site)
  {
    this.site = site;
  }

  [Fact]
  public void StoreUserSeesCurrentStorePostsWithTodayAlert()
  {
    Browser store = new Browser(site, "s001");
    // The slice runs from the first board panel up to the repair panel, so text from other panels
    // cannot satisfy these checks.
    string board = store.Section("id=\"plBoard1\"", "id=\"plRepair\"");
    Assert.Contains("台北店-今日盤點", board);
    // The query string appears as &amp; because attribute values are HTML-encoded in the markup.
    Assert.Contains("UTL_Board.aspx?Sel=P1&amp;Sel2=ST", board);
    // The pattern checks a red header, then its date span, then the content div, in the order
    // ASPxHeadline writes them.
    Assert.Matches("color:Red;[^>]*>台北店-冷氣檢修</a> <span>[0-9/]+</span><div>\\(没有内容\\)", board);
    Assert.DoesNotContain("新品上架", board);
    Assert.DoesNotContain("過期公告", board);
    Assert.Contains("alert('今日有新消息發布。')", store.Html);
  }

  [Fact]
  public void BoardSwitchesToHeadOfficePosts()
  {
    Browser store = new Browser(site, "s001");
    // This imitates picking "總公司" in the combo: the combo is both the event target and the changed
    // field.
    store.PostBack("plBoard1$cbBoard1", "", "plBoard1$cbBoard1", "總公司");
    string board = store.Section("id=\"plBoard1\"", "id=\"plRepair\"");
    Assert.Contains("台北店-年終會議", board);
    Assert.Contains("台中店-系統更新", board);
    Assert.Contains("UTL_Board.aspx?Sel=H1&amp;Sel2=HQ", board);
    Assert.DoesNotContain("今日盤點", board);
  }

  [Fact]
  public void RepairBoardShowsOpenRepairsInStatusColours()
  {
    string repairs = new Browser(site, "s001").Section("id=\"plRepair\"", "id=\"ASPxPanel2\"");
    Assert.Contains("href=\"HQ_Repair.aspx?Sel=HQ_Repair.aspx&amp;UID=R1\" style=\"color:Black;", repairs);
    Assert.Contains("color:Red;font-weight:bold;font-size:Medium;\">台北店-RP002-【處理中】-【冷凍櫃】", repairs);
    Assert.Contains("color:Gainsboro;font-weight:bold;font-size:Medium;\">台北店-RP003-【已處理】-【收銀機】", repairs);
    Assert.DoesNotContain("RP004", repairs);
    Assert.DoesNotContain("RP005", repairs);
    // The same panel seen by the hq user includes another store's repair.
    Assert.Contains("台中店-RP005-【提出】", new Browser(site, "hq").Section("id=\"plRepair\"", "id=\"ASPxPanel2\""));
  }

  [Fact]
  public void PageMethodHidesBoardForThatUserOnly()
  {
    Browser store = new Browser(site, "s001");
    // ASP.NET page methods wrap the return value in a "d" property. s=0 is expected to hide the
    // repair panel for s001 only.
    Assert.Equal("{\"d\":\"Board2=0\"}", store.PageMethod("pagelog2", "{\"s\":\"0\",\"id\":\"s001\"}"));
    Assert.Contains("<div id=\"plRepair\" style=\"display:none;\">", store.Get("MainPage.aspx"));
    Assert.Contains("<div id=\"plRepair\">", new Browser(site, "hq").Html);
    // s=1 puts the shared record back to visible, so later tests are unaffected.
    Assert.Equal("{\"d\":\"Board2=1\"}", store.PageMethod("pagelog2", "{\"s\":\"1\",\"id\":\"s001\"}"));
    Assert.Contains("<div id=\"plRepair\">", store.Get("MainPage.aspx"));
  }

  [Fact]
  public void QueryStringSelAlerts()
  {
    Browser store = new Browser(site, "s001");
    Assert.Contains("alert('完成重設OLAP狀態！')", store.Get("MainPage.aspx?Sel=OLAP"));
    Assert.Contains("alert('您無此作業權限(XYZ)。')", store.Get("MainPage.aspx?Sel=XYZ"));
  }

  // 範例資料: 台北店今日 5 筆 4 交易共 300 元 (客單價 75), 台中店 3 交易共 165 元 (55), 高雄店無銷售
  [Fact]
  public void DashboardShowsTodaysHourlySalesOfTheStore()
  {
    Browser store = new Browser(site, "s001");
    List<string[]> rows = store.Grid("ASPxPanel2_gvQRY2");
    // The first row is the header and the last is the footer, so the rows in between are the
    // hourly slots.
    List<string[]> slots = rows.Skip(1).Take(rows.Count - 2).ToList();
    Assert.Equal(Enumerable.Range(1, slots.Count).Select(n => n.ToString()), slots.Select(r => r[0]));
    Assert.Equal(slots.Select(r => r[1]).OrderBy(slot => slot), slots.Select(r => r[1]));
    // In the footer, column 5 shows the average: 300 over 4 transactions gives 75.
    Assert.Equal("75", rows.Last()[5]);
    string grid = store.Section("id=\"ASPxPanel2_gvQRY2\"", "</table>");
    // Only data rows carry the mouse-over script, so their count equals the number of slots.
    Assert.Equal(slots.Count, Regex.Matches(grid, "<tr onmouseover=\"defcolor=this.style.backgroundColor;").Count);
    int hour = DateTime.Now.Hour;
    // Hours 0 through 10 share the slot "00-10"; any later hour h maps to "h-h", so 14 gives
    // "14-14".
    string current = hour <= 10 ? "00-10" : string.Format("{0:00}-{0:00}", hour);
    Assert.Matches("LightBlue[^>]*>\\s*<td><span[^>]*>\\d+</span></td><td>" + current + "<", grid);
    // Only the current hour's row may be highlighted.
    Assert.Single(Regex.Matches(grid, "LightBlue"));
    Assert.Contains("製表日期時間", store.Section("id=\"ASPxPanel2_ASPxLabel6\"", "</span>"));
  }

  [Fact]
  public void HeadOfficeUserPicksStoreAndRefreshes()
  {
    Browser hq = new Browser(site, "hq");
    // The option text joins three columns through TextFormatString, giving "001;G01;H01".
    Assert.Contains("<option selected=\"selected\" value=\"001\">001;G01;H01</option>", hq.Html);
    Assert.Equal("75", hq.Grid("ASPxPanel2_gvQRY2").Last()[5]);
    hq.PostBack("ASPxPanel2$cbQRY", "", "ASPxPanel2$cbQRY", "002");
    Assert.Equal("55", hq.Grid("ASPxPanel2_gvQRY2").Last()[5]);
    Assert.Equal(new[] { "咖啡", "麵包" }, hq.Grid("ASPxPanel2_gvQRY3").Skip(1).Select(r => r[2]));
    Assert.Equal(new[] { "130", "35" }, hq.Grid("ASPxPanel2_gvQRY1").Skip(1).Select(r => r[3]));
    hq.PostBack("", "", "ASPxPanel2$btnQRY", "重新整理");
    Assert.Equal("55", hq.Grid("ASPxPanel2_gvQRY2").Last()[5]);
    hq.PostBack("ASPxPanel2$cbQRY", "", "ASPxPanel2$cbQRY", "003");
    // Store 003 has no sales, so the footer shows "---" instead of a number.
    Assert.Equal("---", hq.Grid("ASPxPanel2_gvQRY2").Last()[5]);
  }

  [Fact]
  public void PaymentGridNumbersItsRows()
  {
    List<string[]> rows = new Browser(site, "s001").Grid("ASPxPanel2_gvQRY1");
    // 185 over 3 is 61.67, and the expected cell is 61, so the average is cut to a whole number,
    // not rounded.
    Assert.Equal(new[] { "1", "01", "現金", "185", "3", "61" }, rows[1]);
    Assert.Equal(new[] { "2", "02", "信用卡", "115", "1", "115" }, rows[2]);
  }

  [Fact]
  public void ProductHeaderFilterListsAndFiltersTodaysProducts()
  {
    Browser store = new Browser(site, "s001");
    // Grid strips tags, so the header cell reads as the caption followed by every option text.
    // "(All)" comes first, from AddShowAll.
    Assert.Equal("品項(All)4710001 - 綠茶4710002 - 便當4710003 - 咖啡", store.Grid("ASPxPanel2_gvQRY3")[0][1]);
    // The event argument is a DataView row filter expression. It is kept in ViewState and applied
    // on every later bind, and an empty argument clears it.
    store.PostBack("ASPxPanel2$gvQRY3", "[pay]='4710002'");
    Assert.Equal(new[] { "4710002" }, store.Grid("ASPxPanel2_gvQRY3").Skip(1).Select(r => r[1]));
    store.PostBack("ASPxPanel2$gvQRY3", "");
    Assert.Equal(new[] { "4710001", "4710002", "4710003" }, store.Grid("ASPxPanel2_gvQRY3").Skip(1).Select(r => r[1]));
  }

  [Fact]
  public void PopUpLinkCarriesChosenStore()
  {
    // &#39; is the HTML-encoded apostrophe inside the onclick attribute.
    Assert.Contains("onclick=\"OnPopUp(&#39;001&#39;);\"", new Browser(site, "s001").Html);
    Browser hq = new Browser(site, "hq");
    Assert.Contains("onclick=\"OnPopUp(&#39;002&#39;);\"", hq.PostBack("ASPxPanel2$cbQRY", "", "ASPxPanel2$cbQRY", "002"));
  }

  // 範例約會: 本月 5 日, 12 日至 13 日
  [Fact]
  public void CalendarMarksAppointmentDaysAndOpensScheduler()
  {
    Browser store = new Browser(site, "s001");
    string calendar = store.Section("id=\"ASPxPanel6_ASPxCalendar1\"", "</form>");
    // Group 1 is the day's postback argument and group 2 is the day number shown in the cell.
    MatchCollection marked = Regex.Matches(calendar, "<td title=\"這天有訊息發佈\"[^>]*style=\"color:Blue;[^\"]*font-weight:bold;\"><a href=\"javascript:__doPostBack\\('ASPxPanel6\\$ASPxCalendar1','(\\d+)'\\)\" style=\"color:Blue\">(\\d+)</a>");
    Assert.Equal(new[] { "5", "12", "13" }, marked.Select(m => m.Groups[2].Value));
    Assert.Equal(3, Regex.Matches(calendar, "color:Blue;").Count);
    // A marked day must never carry the weekend class, even when it falls on a weekend.
    Assert.DoesNotMatch("這天有訊息發佈\"[^>]*class=\"dxeCalendarWeekend\"", calendar);
    store.PostBack("ASPxPanel6$ASPxCalendar1", marked[1].Groups[1].Value);
    // marked[1] is day 12, so the scheduler link carries the 12th of the current month and the
    // user id.
    Assert.Contains(string.Format("window.open('UTL_Scheduler.aspx?Sel=UTL_Scheduler.aspx&Date={0:yyyy-MM}-12&Id=s001');", DateTime.Now), store.Html);
  }
}
