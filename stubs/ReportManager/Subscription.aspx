<%-- Stand-in for the report manager's subscription page (the real one is Windows-only and not rebuilt).
     It puts the delivery extension's settings control on its form, configured from the report server
     stand-in's sample configuration; Save keeps the settings for the session, and opening the page
     again shows them in the control. --%>
<%@ Page Language="C#" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="System.Xml" %>
<%@ Import Namespace="Microsoft.ReportingServices.Interfaces" %>
<%@ Import Namespace="Evvinix.GARBEREX.Extensions" %>
<script runat="server">
    private readonly FtpDeliveryExtension extension = new FtpDeliveryExtension();

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        XmlDocument config = new XmlDocument();
        config.Load(Path.Combine(Request.PhysicalApplicationPath, "../../stubs/ReportServer/rsreportserver.config"));
        extension.SetConfiguration(config.SelectSingleNode("//Delivery/Extension/Configuration").InnerXml);
        form1.Controls.AddAt(0, extension);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        lblName.Text = HttpUtility.HtmlEncode(extension.LocalizedName);
        lblDescription.Text = HttpUtility.HtmlEncode(extension.Description);
        if (!IsPostBack && Session["UserData"] != null)
        {
            extension.UserData = (Setting[])Session["UserData"];
        }
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        if (!extension.Validate())
        {
            return;
        }
        Setting[] userData = extension.UserData;
        Session["UserData"] = userData;
        foreach (Setting setting in userData)
        {
            lblSaved.Text += HttpUtility.HtmlEncode(setting.Name + " = " + setting.Value) + "<br />";
        }
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Subscription delivery settings</title>
</head>
<body>
    <h1><asp:Label ID="lblName" runat="server" /></h1>
    <p><asp:Label ID="lblDescription" runat="server" /></p>
    <form id="form1" runat="server">
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
    </form>
    <p><asp:Label ID="lblSaved" runat="server" /></p>
</body>
</html>
