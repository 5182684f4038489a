/*
 * Sets region 2's description to "Western - " plus the value through the shared connection, so the
 * update stays pending in the current transaction until it is committed or rolled back.
 */
using System;
using System.Data.SqlClient;

namespace Skyhook.TransactionControl.Objects
{
    /// <summary>
    /// Example Object 2.
    /// </summary>
    public class ExampleObject2
    {
        public static void DoWork(string value = "2")
        {
            // Null or empty input throws before any command is made, so nothing is sent to the
            // database.
            if (String.IsNullOrEmpty(value))
                throw new ApplicationException("Value can not be empty!");

            SqlCommand command = DataAccess.CreateCommand();
            command.CommandText = "UPDATE Region SET RegionDescription = @RegionDescription WHERE (RegionID = 2)";
            command.Parameters.AddWithValue("@RegionDescription", "Western - " + value);
            command.Execute();

        }
    }
}
