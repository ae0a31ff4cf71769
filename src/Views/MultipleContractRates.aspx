<%@ Page Language="c#" Inherits="Welririx.Contract.MultipleContractRates" %>
<wx:Grid id="gdLineItems" runat="server" Field="ContractRates" KeyField="RateKey" UpdateCommand="OnUpdateLineItemRates" DeleteCommand="OnDeleteLineItemRate">
  <wx:GridColumn id="gcKey" runat="server" Field="RateKey" Text="Key" />
  <wx:GridColumn id="gcRate" runat="server" Field="Rate" Text="Rate" />
  <wx:GridColumn id="gcUOM" runat="server" Field="UnitOfMeasure.Code" Text="Unit" />
  <wx:GridColumn id="gcEffective" runat="server" Field="EffectiveDate" Text="Effective" />
  <wx:GridColumn id="gcExpire" runat="server" Field="ExpireDate" Text="Expires" />
  <wx:GridColumn id="gcMinQty" runat="server" Field="ApprovedMinimumQuantity" Text="Minimum Quantity" />
  <wx:GridColumn id="gcMaxQty" runat="server" Field="ApprovedMaximumQuantity" Text="Maximum Quantity" />
  <wx:GridColumn id="gcMinTotalCost" runat="server" Field="ApprovedMinimumCost" Text="Minimum Cost" />
  <wx:GridColumn id="gcMaxTotalCost" runat="server" Field="ApprovedMaximumCost" Text="Maximum Cost" />
</wx:Grid>
