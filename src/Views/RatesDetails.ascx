<%@ Control Language="c#" Inherits="Welririx.Contract.RatesDetails" %>
<wx:GroupBox id="GroupBox2" runat="server" Text="Line Item">
  <wx:EditBox id="ebSection" runat="server" Field="ContractRate.ContractLineItem.Section" />
  <wx:EditBox id="ebSubsection" runat="server" Field="ContractRate.ContractLineItem.Subsection" />
  <wx:EditBox id="ebReference" runat="server" Field="ContractRate.ContractLineItem.Reference" />
  <wx:EditBox id="ebDesc" runat="server" Field="ContractRate.ContractLineItem.Description" />
  <wx:EditBox id="ebEffective" runat="server" Field="ContractRate.ContractLineItem.EffectiveDate" />
  <wx:EditBox id="ebExpireDate" runat="server" Field="ContractRate.ContractLineItem.ExpireDate" />
  <wx:EditBox id="ebMinRate" runat="server" Field="ContractRate.ContractLineItem.MinimumRate" />
  <wx:EditBox id="ebMaxRate" runat="server" Field="ContractRate.ContractLineItem.MaximumRate" />
  <wx:CheckBox id="cbVarRate" runat="server" Field="ContractRate.ContractLineItem.VariableRate" Text="Variable rate" />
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
