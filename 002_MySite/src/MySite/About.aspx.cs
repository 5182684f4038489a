/*
 * Page code-behind whose load handler is empty, adding no server-side behaviour.
 */
using System;

namespace Skyhook.TransactionControl
{
    public partial class About : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
