<%@ Page Language="c#" Inherits="Welririx.Contract.DuplicateContract" %>
<wx:GroupArea id="GACreateContract" runat="server" Text="Duplicate Contract">
  <wx:EditBox id="ebContractID" runat="server" Field="ServiceContract.ContractID" />
  <wx:EditBox id="ebDescription" runat="server" Field="ServiceContract.ContractDescription" />
  <wx:EditBox id="ebEffective" runat="server" Field="ServiceContract.EffectiveDate" />
  <wx:EditBox id="ebExpired" runat="server" Field="ServiceContract.ExpireDate" />
  <wx:Label id="Label1" runat="server" Text="Copy" />
  <wx:RadioButtonArray id="rbaOptions" runat="server" Items="None,LineItems,Rates" SelectedValue="None" />
</wx:GroupArea>
<wx:NavigationBar id="NavigationBar1" runat="server">
  <wx:Button id="button1" runat="server" Text="Duplicate" Command="OnDuplicate" />
</wx:NavigationBar>
