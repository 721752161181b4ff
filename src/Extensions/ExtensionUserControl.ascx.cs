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
    public partial class ExtensionUserControl : System.Web.UI.UserControl
    {
    }
}
