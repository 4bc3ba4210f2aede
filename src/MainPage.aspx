<%@ Page Language="C#" AutoEventWireup="true" CodeFile="MainPage.aspx.cs" Inherits="_Default" %>
<%@ Register Assembly="DevExpress.Web.v13.1" Namespace="DevExpress.Web.ASPxEditors" TagPrefix="dx" %>
<%@ Register Assembly="DevExpress.Web.v13.1" Namespace="DevExpress.Web.ASPxPanel" TagPrefix="dx" %>
<%@ Register Assembly="DevExpress.Web.v13.1" Namespace="DevExpress.Web.ASPxGridView" TagPrefix="dx" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <meta charset="utf-8" />
  <title>門市入口網站</title>
  <script type="text/javascript">
    function BoardPopUpWin(url) { window.open(url, '_blank'); }
    function OnPopUp(storeNo) { BoardPopUpWin('POS_RealTime.aspx?COMNO=' + storeNo); }
    function HideBoard(n, panel) {
      PageMethods['pagelog' + n]('0', document.getElementById('ASPxTextBox1').value);
      document.getElementById(panel).style.display = 'none';
    }
  </script>
</head>
<body>
  <form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
    <dx:ASPxTextBox ID="ASPxTextBox1" runat="server" style="display:none" />
    <asp:SqlDataSource ID="SqlDataSource1" runat="server" EnableViewState="false" ConnectionString="<%$ ConnectionStrings:POS %>" ProviderName="<%$ ConnectionStrings:POS.ProviderName %>" />
    <asp:SqlDataSource ID="SqlDataSource2" runat="server" EnableViewState="false" ConnectionString="<%$ ConnectionStrings:POS %>" ProviderName="<%$ ConnectionStrings:POS.ProviderName %>" />

    <dx:ASPxPanel ID="plBoard1" runat="server">
      <h3>公告 <a href="javascript:HideBoard(1,'plBoard1')">隱藏</a></h3>
      <dx:ASPxComboBox ID="cbBoard1" runat="server" AutoPostBack="true">
        <asp:ListItem>總公司</asp:ListItem>
        <asp:ListItem>門市</asp:ListItem>
      </dx:ASPxComboBox>
    </dx:ASPxPanel>

    <dx:ASPxPanel ID="plRepair" runat="server">
      <h3>維修中通知 <a href="javascript:HideBoard(2,'plRepair')">隱藏</a></h3>
    </dx:ASPxPanel>

    <dx:ASPxPanel ID="ASPxPanel2" runat="server">
      <h3>營業速報 <a href="javascript:HideBoard(3,'ASPxPanel2')">隱藏</a></h3>
      <asp:SqlDataSource ID="sdsSTORE" runat="server" ConnectionString="<%$ ConnectionStrings:POS %>" ProviderName="<%$ ConnectionStrings:POS.ProviderName %>"
        SelectCommand="select NO_STORE, GID, HID from dbo.POS_storedat order by NO_STORE" />
      <dx:ASPxComboBox ID="cbQRY" runat="server" DataSourceID="sdsSTORE" DataValueField="NO_STORE" TextFormatString="{0};{1};{2}" AutoPostBack="true" OnSelectedIndexChanged="cbQRY_SelectedIndexChanged" />
      <dx:ASPxLabel ID="ASPxLabel6" runat="server" />
      <asp:Button ID="btnQRY" runat="server" Text="重新整理" OnClick="btnQRY_Click" />
      <dx:ASPxHyperLink ID="ASPxHyperLink1" runat="server" Text="即時查詢" NavigateUrl="javascript:void(0)" OnLoad="ASPxHyperLink1_Load" />
      <asp:SqlDataSource ID="sdsQRY1" runat="server" ConnectionString="<%$ ConnectionStrings:POS %>" ProviderName="<%$ ConnectionStrings:POS.ProviderName %>" SelectCommand="exec dbo.POS_營業速報付款表 @COMNO">
        <SelectParameters><asp:Parameter Name="COMNO" /></SelectParameters>
      </asp:SqlDataSource>
      <asp:SqlDataSource ID="sdsQRY2" runat="server" ConnectionString="<%$ ConnectionStrings:POS %>" ProviderName="<%$ ConnectionStrings:POS.ProviderName %>" SelectCommand="exec dbo.POS_營業速報時段表 @COMNO">
        <SelectParameters><asp:Parameter Name="COMNO" /></SelectParameters>
      </asp:SqlDataSource>
      <asp:SqlDataSource ID="sdsQRY3" runat="server" ConnectionString="<%$ ConnectionStrings:POS %>" ProviderName="<%$ ConnectionStrings:POS.ProviderName %>" SelectCommand="exec dbo.POS_營業速報品項表 @COMNO">
        <SelectParameters><asp:Parameter Name="COMNO" /></SelectParameters>
      </asp:SqlDataSource>
      <asp:SqlDataSource ID="sdsPayQRY3" runat="server" EnableViewState="false" ConnectionString="<%$ ConnectionStrings:POS %>" ProviderName="<%$ ConnectionStrings:POS.ProviderName %>" />
      <dx:ASPxGridView ID="gvQRY2" runat="server" DataSourceID="sdsQRY2" OnHtmlDataCellPrepared="gvQRY2_HtmlDataCellPrepared" OnHtmlRowCreated="gvQRY2_HtmlRowCreated"
        OnHtmlRowPrepared="gvQRY2_HtmlRowPrepared" OnSummaryDisplayText="gvQRY2_SummaryDisplayText">
        <Columns>
          <dx:GridViewDataTextColumn FieldName="sno" Caption="序">
            <DataItemTemplate><dx:ASPxLabel ID="snoQRY2" runat="server" /></DataItemTemplate>
          </dx:GridViewDataTextColumn>
          <dx:GridViewDataTextColumn FieldName="pay" Caption="時段" />
          <dx:GridViewDataTextColumn FieldName="pay_name" Caption="名稱" />
          <dx:GridViewDataTextColumn FieldName="amount" Caption="業績" />
          <dx:GridViewDataTextColumn FieldName="trancount" Caption="來客數" />
          <dx:GridViewDataTextColumn FieldName="avg" Caption="客單價" />
        </Columns>
        <TotalSummary><dx:ASPxSummaryItem FieldName="avg" ShowInColumn="客單價" SummaryType="Sum" /></TotalSummary>
      </dx:ASPxGridView>
      <dx:ASPxGridView ID="gvQRY1" runat="server" DataSourceID="sdsQRY1" OnHtmlDataCellPrepared="gvQRY1_HtmlDataCellPrepared">
        <Columns>
          <dx:GridViewDataTextColumn FieldName="sno" Caption="序">
            <DataItemTemplate><dx:ASPxLabel ID="snoQRY1" runat="server" /></DataItemTemplate>
          </dx:GridViewDataTextColumn>
          <dx:GridViewDataTextColumn FieldName="pay" Caption="付款" />
          <dx:GridViewDataTextColumn FieldName="pay_name" Caption="名稱" />
          <dx:GridViewDataTextColumn FieldName="amount" Caption="業績" />
          <dx:GridViewDataTextColumn FieldName="trancount" Caption="來客數" />
          <dx:GridViewDataTextColumn FieldName="avg" Caption="客單價" />
        </Columns>
      </dx:ASPxGridView>
      <dx:ASPxGridView ID="gvQRY3" runat="server" DataSourceID="sdsQRY3" OnHeaderFilterFillItems="gvQRY3_HeaderFilterFillItems">
        <Columns>
          <dx:GridViewDataTextColumn FieldName="sno" Caption="序" />
          <dx:GridViewDataTextColumn FieldName="pay" Caption="品項" Settings-AllowHeaderFilter="true" />
          <dx:GridViewDataTextColumn FieldName="pay_name" Caption="名稱" />
          <dx:GridViewDataTextColumn FieldName="amount" Caption="業績" />
          <dx:GridViewDataTextColumn FieldName="trancount" Caption="來客數" />
          <dx:GridViewDataTextColumn FieldName="avg" Caption="客單價" />
        </Columns>
      </dx:ASPxGridView>
    </dx:ASPxPanel>

    <dx:ASPxPanel ID="ASPxPanel6" runat="server">
      <h3>行事曆 <a href="javascript:HideBoard(4,'ASPxPanel6')">隱藏</a></h3>
      <dx:ASPxCalendar ID="ASPxCalendar1" runat="server" OnSelectionChanged="ASPxCalendar1_SelectionChanged" OnDayCellPrepared="ASPxCalendar1_DayCellPrepared"
        OnDayCellInitialize="ASPxCalendar1_DayCellInitialize">
        <DayWeekendStyle ForeColor="Gray" />
      </dx:ASPxCalendar>
    </dx:ASPxPanel>
  </form>
</body>
</html>
