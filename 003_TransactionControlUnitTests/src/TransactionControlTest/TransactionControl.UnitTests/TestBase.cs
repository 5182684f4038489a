/*
 * Gives derived test classes a cleanup that rolls back after each test.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
namespace TransactionControl.UnitTests
{
    [TestClass]
    public class TestBase
    {
        [TestCleanup]
        public virtual void Cleanup()
        {
            TestHelper.Cleanup();
        }
    }
}
