/*
 * Sets region 1's description to "Eastern - " plus the value through the shared connection, so the
 * update stays pending in the current transaction until it is committed or rolled back.
 */
using System;
using System.Data.SqlClient;

namespace Skyhook.TransactionControl.Objects
{
    /// <summary>
    /// Example Object 1.
    /// </summary>
    public class ExampleObject1
    {
        public static void DoWork(string value = "1")
        {
            // Null or empty input throws before any command is made, so nothing is sent to the
            // database.
            if (String.IsNullOrEmpty(value))
                throw new ApplicationException("Value can not be empty!");

            SqlCommand command = DataAccess.CreateCommand();
            command.CommandText = "UPDATE Region SET RegionDescription = @RegionDescription WHERE (RegionID = 1)";
            command.Parameters.AddWithValue("@RegionDescription", "Eastern - " + value);
            command.Execute();

        }
    }
}
