/*
 * Tests transaction control by calling the three example objects' DoWork, then committing, rolling
 * back or throwing, and reading Region rows back through TestHelper. Each test assumes that the
 * DoWork calls, Commit and Rollback act on one shared transaction that TransactionManager holds
 * between calls. The inherited cleanup calls Rollback after every test, so a test that never
 * commits depends on that call to end its work.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Skyhook.TransactionControl.Objects;

namespace TransactionControl.UnitTests
{
    [TestClass]
    public class SimpleUnitTest : TestBase
    {
        /// <summary>
        /// Only delegates to TestBase, which calls Rollback through TestHelper.
        /// </summary>
        [TestCleanup]
        public override void Cleanup()
        {
            base.Cleanup();
        }

        [TestMethod]
        public void TestTransactionCommit1()
        {
            ExampleObject1.DoWork("1");
            ExampleObject2.DoWork("2");
            ExampleObject3.DoWork("3");
            TransactionManager.Commit();

            // Each expected value is a region name followed by the argument given to that object's
            // DoWork, read after Commit.
            Assert.AreEqual("Eastern - 1", TestHelper.ReadRegion(1));
            Assert.AreEqual("Western - 2", TestHelper.ReadRegion(2));
            Assert.AreEqual("Northern - 3", TestHelper.ReadRegion(3));
        }

        [TestMethod]
        public void TestTransactionCommit2()
        {
            // Commits without asserting, so it passes as long as no call throws.
            ExampleObject1.DoWork("4");
            ExampleObject2.DoWork("5");
            ExampleObject3.DoWork("6");
            TransactionManager.Commit();
        }

        /// <summary>
        /// Ostatni stan nie jest potwierdzany, dzieki czemu obiekty sprzed cleanupu nie powinny byc wczytane.
        /// </summary>
        [TestMethod]
        public void TestTransactionRollbackOnCleanup()
        {
            ExampleObject1.DoWork("7");
            ExampleObject2.DoWork("8");
            ExampleObject3.DoWork("9");
        }

        /// <summary>
        /// An explicit rollback leaves the row as it was
        /// and closes the connection that the work opened.
        /// </summary>
        [TestMethod]
        public void TestTransactionRollback()
        {
            string before = TestHelper.ReadRegion(1);
            ExampleObject1.DoWork("10");
            // The connection is fetched before Rollback so its state can still be checked
            // afterwards.
            SqlConnection connection = DataAccess.GetConnection();
            TransactionManager.Rollback();

            Assert.AreEqual(ConnectionState.Closed, connection.State);
            Assert.AreEqual(before, TestHelper.ReadRegion(1));
        }

        /// <summary>
        /// Wykryty wyjatek powoduje wycofanie transakcji.
        /// </summary>
        [TestMethod]
        [ExpectedException(typeof(ApplicationException), "Value can not be empty!")]
        public void TestTransactionRollbackOnException()
        {
            ExampleObject1.DoWork("1");
            // The empty argument is expected to throw ApplicationException, so the third call and
            // Commit never run. The attribute's message is only reported if nothing is thrown.
            ExampleObject2.DoWork("");
            ExampleObject3.DoWork("3");
            TransactionManager.Commit();
        }
    }
}
