<%@ Control Language="c#" Inherits="System.Web.UI.UserControl" %>
<wx:Tree id="trRates" runat="server" SelectCommand="OnShowDetail" />
<wx:UserControlContainer id="uccRates" runat="server" />
