<%@ Page Language="c#" Inherits="Welririx.Contract.ContractLineItemPopup" %>
<wx:GroupBox id="GroupBox1" runat="server" Text="Search">
  <wx:EditBox id="ebSection" runat="server" />
  <wx:EditBox id="ebSubSection" runat="server" />
  <wx:EditBox id="ebReference" runat="server" />
  <wx:EditBox id="ebSearch" runat="server" />
</wx:GroupBox>
<wx:GroupBox id="Groupbox2" runat="server" Text="Line Items">
  <wx:Tree id="trSection" runat="server" />
</wx:GroupBox>
<wx:NavigationBar id="navBar" runat="server">
  <wx:Button id="btnSearch" runat="server" Text="Search" Command="PerformSearch" />
  <wx:Button id="btnSelect" runat="server" Text="Select" Command="OnSelect" />
</wx:NavigationBar>
