// 主頁的各項作業, 以登入的門市使用者 s001 (台北店 001) 與總公司使用者 hq 操作
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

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
    string board = store.Section("id=\"plBoard1\"", "id=\"plRepair\"");
    Assert.Contains("台北店-今日盤點", board);
    Assert.Contains("UTL_Board.aspx?Sel=P1&amp;Sel2=ST", board);
    Assert.Matches("color:Red;[^>]*>台北店-冷氣檢修</a> <span>[0-9/]+</span><div>\\(没有内容\\)", board);
    Assert.DoesNotContain("新品上架", board);
    Assert.DoesNotContain("過期公告", board);
    Assert.Contains("alert('今日有新消息發布。')", store.Html);
  }

  [Fact]
  public void BoardSwitchesToHeadOfficePosts()
  {
    Browser store = new Browser(site, "s001");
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
    Assert.Contains("台中店-RP005-【提出】", new Browser(site, "hq").Section("id=\"plRepair\"", "id=\"ASPxPanel2\""));
  }

  [Fact]
  public void PageMethodHidesBoardForThatUserOnly()
  {
    Browser store = new Browser(site, "s001");
    Assert.Equal("{\"d\":\"Board2=0\"}", store.PageMethod("pagelog2", "{\"s\":\"0\",\"id\":\"s001\"}"));
    Assert.Contains("<div id=\"plRepair\" style=\"display:none;\">", store.Get("MainPage.aspx"));
    Assert.Contains("<div id=\"plRepair\">", new Browser(site, "hq").Html);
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
}
