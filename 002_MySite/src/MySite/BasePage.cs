using System;
using Skyhook.TransactionControl.Objects;

namespace Skyhook.TransactionControl
{
    /// <summary>
    /// This class is our base-class.  It is 
    /// used to determine whether to
    /// commit or rollback the current transaction.
    /// </summary>
    public class BasePage : System.Web.UI.Page
    {
        /// <summary>
        /// PreRender runs after the control events. Anything an event handler did not commit is
        /// rolled back here.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // After a Commit, this creates a new empty transaction, rolls it back and clears it
            // again.
            TransactionManager.Rollback();
        }
    }
}
