/*
 * Home page whose button makes three updates through one shared connection and transaction, then
 * commits them together; the base page rolls back uncommitted work at prerender.
 */
using System;
using Skyhook.TransactionControl.Objects;

namespace Skyhook.TransactionControl
{
    public partial class _Default : BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void cmdRunTransactionInline_Click(object sender, EventArgs e)
        {
            ExampleObject1.DoWork("1");
            ExampleObject2.DoWork("2");
            ExampleObject3.DoWork("3");

            TransactionManager.Commit();
        }
    }
}
