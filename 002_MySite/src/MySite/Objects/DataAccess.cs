using System.Data.SqlClient;
using System.Transactions;
using System.Web;

namespace Skyhook.TransactionControl.Objects
{
    /// <summary>
    /// This class is used to 
    /// create new SQL connections
    /// or return existing ones.
    /// </summary>
    public class DataAccess
    {
        /// <summary>
        /// Hands out one connection per session, or one per thread outside the web, so every
        /// command uses the same enlisted transaction.
        /// </summary>
        public static SqlConnection GetConnection()
        {
            SqlConnection connection;

            // Get the connection for a web application.
            if (HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                // "SqlConnection" is the same key that TransactionManager reads and removes.
                if (HttpContext.Current.Session["SqlConnection"] != null)
                    return (SqlConnection)HttpContext.Current.Session["SqlConnection"];

                connection = GetNewConnection();
                HttpContext.Current.Session["SqlConnection"] = connection;
                return connection;
            }

            // Get the connection for a non-web application.
            else
            {
                // The field is ThreadStatic, so each thread opens and keeps its own connection.
                if (SqlConnectionLocal.Connection != null)
                    return SqlConnectionLocal.Connection;

                connection = GetNewConnection();
                SqlConnectionLocal.Connection = connection;
                return connection;
            }
        }
        /// <summary>
        /// Get() creates the transaction if none exists, so every new connection is tied to the
        /// current one.
        /// </summary>
        private static SqlConnection GetNewConnection()
        {
            CommittableTransaction transaction = TransactionManager.Get();
            SqlConnection connection = new SqlConnection(
                    @"server=(local)\SQLExpress;Integrated Security=SSPI;database=northwind");

            connection.Open();
            // The connection must be open before it can be enlisted.
            connection.EnlistTransaction(transaction);

            return connection;
        }
        /// <summary>
        /// The command is not disposed because its connection lives on in the session or the
        /// thread.
        /// </summary>
        public static SqlCommand CreateCommand()
        {
            SqlConnection connection = GetConnection();
            SqlCommand command;
            // You don't need the using() because
            // we are transfering over the lifetime to a connection
            // that is either inside a session or a static variable.
            {
                command = new SqlCommand();
                command.Connection = connection;
            }
            return command;
        }
    }

    /// <summary>
    /// This class is used to add
    /// a new extension method to 
    /// the SqlCommand() class.  This
    /// keeps all your execute methods in
    /// one place as well as allowing you to 
    /// configure additional options to
    /// the execute method.
    /// </summary>
    public static class DataAccessExtensions
    {
        /// <summary>
        /// All commands run through this one method, so execute options can be added in a single
        /// place.
        /// </summary>
        public static void Execute(this SqlCommand command)
        {
            command.ExecuteNonQuery();
        }
    }
}
