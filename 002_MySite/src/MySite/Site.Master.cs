/*
 * Master page code-behind whose load handler is empty, adding no server-side behaviour.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Skyhook.TransactionControl
{
    public partial class SiteMaster : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
