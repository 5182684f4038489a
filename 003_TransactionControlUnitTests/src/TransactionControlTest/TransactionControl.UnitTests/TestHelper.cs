/*
 * Test helpers: one rolls back TransactionManager, the other reads a Region through DataAccess.
 */
using System.Data.SqlClient;
using Skyhook.TransactionControl.Objects;

namespace TransactionControl.UnitTests
{
    public static class TestHelper
    {        
        public static void Cleanup()
        {
            TransactionManager.Rollback();
        }

        /// <summary>
        /// Reads a Region's description through the project's own DataAccess.
        /// </summary>
        public static string ReadRegion(int regionId)
        {
            SqlCommand command = DataAccess.CreateCommand();
            command.CommandText = "SELECT RegionDescription FROM Region WHERE RegionID = " + regionId;
            // A missing row makes ExecuteScalar return null, and TrimEnd then throws. Trailing
            // spaces are trimmed before comparison.
            return ((string)command.ExecuteScalar()).TrimEnd();
        }
    }
}
