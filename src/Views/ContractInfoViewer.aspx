<%@ Page Language="c#" Inherits="Welririx.UI.Web.Controls.Page" %>
<wx:GroupBox id="gbContract" runat="server" Text="Contract">
  <wx:EditBox id="ebContractID" runat="server" Field="ServiceContract.ContractID" />
  <wx:EditBox id="ebDescription" runat="server" Field="ServiceContract.ContractDescription" />
  <wx:EditBox id="ebContractEffective" runat="server" Field="ServiceContract.EffectiveDate" />
  <wx:EditBox id="ebContractExpire" runat="server" Field="ServiceContract.ExpireDate" />
</wx:GroupBox>
<wx:NavigationBar id="NavigationBar1" runat="server">
  <wx:Button id="btnSave" runat="server" Text="Save" Command="OnUpdateContract" />
  <wx:Button id="btnDuplicate" runat="server" Text="Duplicate" Command="OnDuplicateContract" />
  <wx:Button id="btnPrevious" runat="server" Text="Previous" Command="InfoPreviousButtonClicked" />
  <wx:Button id="btnNext" runat="server" Text="Next" Command="InfoNextButtonClicked" />
</wx:NavigationBar>
<wx:TabControl id="tpContract" runat="server">
  <wx:TabPage id="tpgLineItems" runat="server" Text="Line Items" />
  <wx:TabPage id="tpgRates" runat="server" Text="Rates" />
  <wx:TabPage id="tpgAttachments" runat="server" Text="Attachments" />
  <wx:TabPage id="tpgComments" runat="server" Text="Comments" />
</wx:TabControl>
