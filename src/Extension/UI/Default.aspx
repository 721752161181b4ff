<%@ Page Language="C#" Inherits="Evvinix.GARBEREX.Extension.UI.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Extension settings preview</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:PlaceHolder ID="plcUserControl" runat="server" />
    </form>
</body>
</html>
