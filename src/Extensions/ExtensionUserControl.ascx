<%@ Control Language="C#" Inherits="Evvinix.GARBEREX.Extensions.ExtensionUserControl" %>
<asp:Label ID="lblWindowsFolder" runat="server" AssociatedControlID="txtWindowsFolder" Text="Windows folder" />
<asp:TextBox ID="txtWindowsFolder" runat="server" />
<asp:Label ID="lblRenderFormat" runat="server" AssociatedControlID="dropDownRenderFormat" Text="Render format" />
<asp:DropDownList ID="dropDownRenderFormat" runat="server">
    <asp:ListItem Text="CSV" Value=".csv" />
    <asp:ListItem Text="Text" Value=".txt" />
    <asp:ListItem Text="PDF" Value=".pdf" />
    <asp:ListItem Text="EXCEL" Value=".xls" />
    <asp:ListItem Text="XML" Value=".xml" />
</asp:DropDownList>
<asp:Button ID="btnClick" runat="server" Text="Show folder" OnClick="btnClick_Click" />
<asp:Label ID="lblMessage" runat="server" />
