<%@ Control Language="c#" Inherits="Welririx.Contract.ContractLookup" %>
<wx:SearchGridLayout id="SearchGridLayout1" runat="server">
  <wx:GroupBox id="GroupBox1" runat="server">
    <wx:EditBox id="ebContractID" runat="server" SearchField="ServiceContract.ContractID" />
    <wx:EditBox id="ebDescription" runat="server" SearchField="ServiceContract.ContractDescription" />
    <wx:CheckBox id="cbEffOnly" runat="server" Text="Effective only" />
  </wx:GroupBox>
  <wx:Grid id="gContracts" runat="server" Component="ServiceContractCollection" KeyField="ContractKey">
    <wx:GridColumn id="gcContractKey" runat="server" Field="ContractKey" Text="Key" />
    <wx:GridColumn id="gcID" runat="server" Field="ContractID" Text="Contract ID" />
    <wx:GridColumn id="gcDescription" runat="server" Field="ContractDescription" Text="Description" />
    <wx:GridColumn id="gcEffective" runat="server" Field="EffectiveDate" Text="Effective" />
    <wx:GridColumn id="gcExpire" runat="server" Field="ExpireDate" Text="Expires" />
  </wx:Grid>
  <wx:NavigationBar id="NavigationBar1" runat="server">
    <wx:Button id="button1" runat="server" Text="Search" Command="PerformSearch" />
    <wx:Button id="button2" runat="server" Text="Delete" Command="OnDeleteSC" />
  </wx:NavigationBar>
</wx:SearchGridLayout>
