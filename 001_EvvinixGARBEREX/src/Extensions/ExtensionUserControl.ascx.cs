using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using Evvinix.GARBEREX.Common;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Evvinix.GARBEREX.Extensions
{
    public partial class ExtensionUserControl : System.Web.UI.UserControl
    {
        /// <summary>
        /// Exposing the text box to the external user
        /// </summary>
        public string FolderLocation 
        {
            get 
            {
                return this.txtWindowsFolder.Text;
            }
            set 
            {
                this.txtWindowsFolder.Text = value;
            }
        }


        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void btnClick_Click(object sender, EventArgs e)
        {
            lblMessage.Text = string.Format("Folder Path is {0}", HttpUtility.HtmlEncode(txtWindowsFolder.Text));
        }
    }
}
