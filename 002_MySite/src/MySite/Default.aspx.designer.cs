namespace Skyhook.TransactionControl
{
    public partial class _Default
    {
        protected global::System.Web.UI.WebControls.Button cmdRunTransactionInline;
    }
}
