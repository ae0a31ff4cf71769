<%@ Page Language="c#" Inherits="Welririx.Contract.ContractLineItem" %>
<wx:GroupBox id="GroupBox1" runat="server" Text="Line Item">
  <wx:EditBox id="ebSection" runat="server" Field="LineItem.Section" />
  <wx:EditBox id="ebSubSection" runat="server" Field="LineItem.Subsection" />
  <wx:EditBox id="ebReference" runat="server" Field="LineItem.Reference" />
  <wx:EditBox id="ebDescription" runat="server" Field="LineItem.Description" />
  <wx:EditBox id="ebEffective" runat="server" Field="LineItem.EffectiveDate" />
  <wx:EditBox id="ebExpired" runat="server" Field="LineItem.ExpireDate" />
  <wx:EditBox id="ebMinRate" runat="server" Field="LineItem.MinimumRate" />
  <wx:EditBox id="ebMaxRate" runat="server" Field="LineItem.MaximumRate" />
  <wx:CheckBox id="cbVarRate" runat="server" Field="LineItem.VariableRate" Text="Variable rate" />
</wx:GroupBox>
<wx:NavigationBar id="NavigationBar1" runat="server">
  <wx:Button id="button1" runat="server" Text="Save" Command="OnSaveLineItem" />
  <wx:Button id="btnSaveClose" runat="server" Text="Save and Close" Command="OnSaveAndCloseLineItem" />
</wx:NavigationBar>
