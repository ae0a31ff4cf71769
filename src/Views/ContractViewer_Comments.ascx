<%@ Control Language="c#" Inherits="System.Web.UI.UserControl" %>
<wx:EditBox id="ebComments" runat="server" Field="ServiceContract.Comments" />
