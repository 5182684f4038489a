/*
 * Sets region 3's description to "Northern - " plus the value through the shared connection, so
 * the update stays pending in the current transaction until it is committed or rolled back.
 */
using System;
using System.Data.SqlClient;

namespace Skyhook.TransactionControl.Objects
{
    /// <summary>
    /// Example Object 3.
    /// </summary>
    public class ExampleObject3
    {
        public static void DoWork(string value = "3")
        {
            // Null or empty input throws before any command is made, so nothing is sent to the
            // database.
            if (String.IsNullOrEmpty(value))
                throw new ApplicationException("Value can not be empty!");

            SqlCommand command = DataAccess.CreateCommand();
            command.CommandText = "UPDATE Region SET RegionDescription = @RegionDescription WHERE (RegionID = 3)";
            command.Parameters.AddWithValue("@RegionDescription", "Northern - " + value);
            command.Execute();

        }
    }
}
