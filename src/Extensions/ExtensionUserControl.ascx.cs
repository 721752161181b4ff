using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;

namespace Evvinix.GARBEREX.Extensions
{
    /// <summary>
    /// The settings control. It exposes its folder text box and format drop-down as properties:
    /// the selected item's text is the format, and its value is the extension.
    /// </summary>
    public partial class ExtensionUserControl : System.Web.UI.UserControl
    {
        public string FolderLocation
        {
            // Trimmed only on read, so " \\srv\share " comes back without the surrounding spaces,
            // while the setter stores the value as given.
            get { return txtWindowsFolder.Text.Trim(); }
            set { txtWindowsFolder.Text = value; }
        }

        public string SelectedRenderFormat
        {
            get { return dropDownRenderFormat.SelectedItem.Text; }
            // The value must match an item's text exactly; otherwise FindByText returns null and
            // the assignment throws.
            set { dropDownRenderFormat.Items.FindByText(value).Selected = true; }
        }

        public string RenderFormatExtension
        {
            get { return dropDownRenderFormat.SelectedItem.Value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void btnClick_Click(object sender, EventArgs e)
        {
            // The folder text is HTML-encoded before it goes into the label, so markup typed into
            // the box is shown as text.
            lblMessage.Text = string.Format("Folder Path is {0}", HttpUtility.HtmlEncode(txtWindowsFolder.Text));
        }
    }
}
