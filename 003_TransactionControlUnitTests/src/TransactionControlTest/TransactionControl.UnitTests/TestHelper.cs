using Skyhook.TransactionControl.Objects;

namespace TransactionControl.UnitTests
{
    public static class TestHelper
    {        
        public static void Cleanup()
        {
            TransactionManager.Rollback();
        }
    }
}
