/*
 * Loads the extension settings user control at run time on every request and places it in the
 * page's placeholder.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Web.Configuration;
using Evvinix.GARBEREX.Extensions;

namespace Evvinix.GARBEREX.Extension.UI
{
    public partial class Default : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            ExtensionUserControl extensionUserControl = (ExtensionUserControl)Page.LoadControl("ExtensionUserControl.ascx");
            // A fixed ID, reassigned on each request, keeps the control's child IDs stable across
            // postbacks so posted values and the button click find their controls again.
            extensionUserControl.ID = "extensionControl";
            this.plcUserControl.Controls.Add(extensionUserControl);
        }
    }
}
