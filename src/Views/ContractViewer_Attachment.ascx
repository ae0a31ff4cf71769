<%@ Control Language="c#" Inherits="System.Web.UI.UserControl" %>
<wx:Label id="lblAttachments" runat="server" Text="No attachments are kept for contracts here." />
