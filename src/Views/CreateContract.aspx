<%@ Page Language="c#" Inherits="Welririx.Contract.CreateContract" %>
<wx:GroupArea id="GACreateContract" runat="server" Text="Create Contract">
  <wx:EditBox id="ebContractID" runat="server" Field="ServiceContract.ContractID" />
  <wx:EditBox id="ebDescription" runat="server" Field="ServiceContract.ContractDescription" />
  <wx:EditBox id="ebEffective" runat="server" Field="ServiceContract.EffectiveDate" />
  <wx:EditBox id="ebExpired" runat="server" Field="ServiceContract.ExpireDate" />
</wx:GroupArea>
<wx:NavigationBar id="NavigationBar1" runat="server">
  <wx:Button id="button1" runat="server" Text="Save" Command="OnSaveContract" />
</wx:NavigationBar>
