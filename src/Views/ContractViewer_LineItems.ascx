<%@ Control Language="c#" Inherits="System.Web.UI.UserControl" %>
<wx:Grid id="gdLineItems" runat="server" Field="ServiceContract.ContractLineItems" KeyField="ContractLineItemKey" EditCommand="OnUpdateLineItems" DeleteCommand="OnDeleteLineItems">
  <wx:GridColumn id="gcSection" runat="server" Field="Section" Text="Section" />
  <wx:GridColumn id="gcSubsection" runat="server" Field="Subsection" Text="Subsection" />
  <wx:GridColumn id="gcReference" runat="server" Field="Reference" Text="Reference" />
  <wx:GridColumn id="gcDescription" runat="server" Field="Description" Text="Description" />
  <wx:GridColumn id="gcEffective" runat="server" Field="EffectiveDate" Text="Effective" />
  <wx:GridColumn id="gcExpire" runat="server" Field="ExpireDate" Text="Expires" />
  <wx:GridColumn id="gcMinRate" runat="server" Field="MinimumRate" Text="Minimum Rate" />
  <wx:GridColumn id="gcMaxRate" runat="server" Field="MaximumRate" Text="Maximum Rate" />
</wx:Grid>
<wx:NavigationBar id="nbLineItems" runat="server">
  <wx:Button id="btnAddLineItem" runat="server" Text="Add" Command="OnAddLineItems" />
</wx:NavigationBar>
