<%@ Page Language="c#" Inherits="Welririx.Contract.ContractRates" %>
<wx:GroupBox id="GroupBox1" runat="server" Text="Contractor">
  <wx:EditBox id="id" runat="server" Field="ContractRate.ContractorContact.ContractorId" />
  <wx:Button id="button2" runat="server" Text="Look up" Command="SearchContractor" />
  <wx:EditBox id="lastName" runat="server" Field="ContractRate.ContractorContact.LastName" />
  <wx:EditBox id="firstName" runat="server" Field="ContractRate.ContractorContact.FirstName" />
  <wx:EditBox id="city" runat="server" Field="ContractRate.ContractorContact.City" />
  <wx:EditBox id="phone" runat="server" Field="ContractRate.ContractorContact.Phone" />
</wx:GroupBox>
<wx:GroupBox id="GroupBox2" runat="server" Text="Line Item">
  <wx:EditBox id="ebSection" runat="server" Field="ContractRate.ContractLineItem.Section" ChangeCommand="LineItemChange" />
  <wx:EditBox id="ebSubsection" runat="server" Field="ContractRate.ContractLineItem.Subsection" ChangeCommand="LineItemChange" />
  <wx:EditBox id="ebReference" runat="server" Field="ContractRate.ContractLineItem.Reference" ChangeCommand="LineItemChange" />
  <wx:Button id="button3" runat="server" Text="Line Items" Command="OnPopupLineItem" />
  <wx:EditBox id="ebDesc" runat="server" Field="ContractRate.ContractLineItem.Description" />
  <wx:EditBox id="ebEffective" runat="server" Field="ContractRate.ContractLineItem.EffectiveDate" />
  <wx:EditBox id="ebExpireDate" runat="server" Field="ContractRate.ContractLineItem.ExpireDate" />
  <wx:EditBox id="ebMinRate" runat="server" Field="ContractRate.ContractLineItem.MinimumRate" />
  <wx:EditBox id="ebMaxRate" runat="server" Field="ContractRate.ContractLineItem.MaximumRate" />
</wx:GroupBox>
<wx:GroupBox id="GroupBox3" runat="server" Text="Rate">
  <wx:EditBox id="ebRate" runat="server" Field="ContractRate.Rate" />
  <wx:EditBox id="ebUOM" runat="server" Field="ContractRate.UnitOfMeasure.Code" />
  <wx:EditBox id="ebRateEff" runat="server" Field="ContractRate.EffectiveDate" />
  <wx:EditBox id="ebRateExp" runat="server" Field="ContractRate.ExpireDate" />
</wx:GroupBox>
<wx:GroupBox id="GroupBox4" runat="server" Text="Approved">
  <wx:EditBox id="ebQtyFrom" runat="server" Field="ContractRate.ApprovedMinimumQuantity" />
  <wx:EditBox id="ebQtyTo" runat="server" Field="ContractRate.ApprovedMaximumQuantity" />
  <wx:EditBox id="ebTotalFrom" runat="server" Field="ContractRate.ApprovedMinimumCost" />
  <wx:EditBox id="ebTotalTo" runat="server" Field="ContractRate.ApprovedMaximumCost" />
</wx:GroupBox>
<wx:NavigationBar id="NavigationBar1" runat="server">
  <wx:Button id="button1" runat="server" Text="Save" Command="OnSaveRates" />
  <wx:Button id="btnSaveClose" runat="server" Text="Save and Close" Command="OnSaveAndCloseRates" />
</wx:NavigationBar>
