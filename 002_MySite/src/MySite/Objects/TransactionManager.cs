using System;
using System.Data.SqlClient;
using System.Transactions;
using System.Web;

namespace Skyhook.TransactionControl.Objects
{
    /// <summary>
    /// This class is used to determine 
    /// whether or no to retreive or create
    /// a reference to the current transaction.
    /// 
    /// Along with rollback and commit methods.
    /// </summary>
    public class TransactionManager
    {
        /// <summary>
        /// Returns the transaction for this session, or for this thread outside the web, and
        /// creates one on first use.
        /// </summary>
        public static CommittableTransaction Get()
        {
            CommittableTransaction transaction;

            // For web applications, store on session.
            if (HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                // "TransactionManager" is the same key that RemoveSessionVariables clears.
                if (HttpContext.Current.Session["TransactionManager"] != null)
                    return (CommittableTransaction) HttpContext.Current.Session["TransactionManager"];

                transaction = new CommittableTransaction();
                HttpContext.Current.Session["TransactionManager"] = transaction;
                return transaction;
            }

            // Otherwise for non-web apps, store on a static variable.
            else
            {
                // The field is ThreadStatic, so threads never share a transaction.
                if (TransactionLocal.Transaction != null)
                    return TransactionLocal.Transaction;

                transaction = new CommittableTransaction();
                TransactionLocal.Transaction = transaction;
                return transaction;
            }
        }
        /// <summary>
        /// This is safe with no pending work, because Get() supplies a fresh transaction to roll
        /// back.
        /// </summary>
        public static void Rollback()
        {
            CommittableTransaction transaction = TransactionManager.Get();
            transaction.Rollback();
            transaction.Dispose();

            // Close the connection that the work opened, if any.
            SqlConnection connection = HttpContext.Current != null && HttpContext.Current.Session != null
                ? (SqlConnection)HttpContext.Current.Session["SqlConnection"]
                : SqlConnectionLocal.Connection;
            if (connection != null)
                connection.Close();

            // Clearing the stored state makes the next Get() build a new transaction instead of
            // reusing a disposed one.
            RemoveSessionVariables();
        }
        /// <summary>
        /// Commit must run after all the work, because the transaction is disposed and cleared
        /// here.
        /// </summary>
        public static void Commit()
        {
            CommittableTransaction transaction = TransactionManager.Get();

            // This must be called prior to 
            // the Commit() command.
            SqlConnection connection = DataAccess.GetConnection();

            transaction.Commit();
            transaction.Dispose();
            // The connection is closed only after the commit has finished.
            connection.Close();

            // Removes all static variables off Session.
            RemoveSessionVariables();
        }

        /// <summary>
        /// Removes all static variables that we stored.
        /// </summary>
        private static void RemoveSessionVariables()
        {
            // This must use the same session-or-thread test as Get(), or the stored objects would
            // not be cleared.
            if (HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                // Remove it from teh session.
                HttpContext.Current.Session.Remove("TransactionManager");
                HttpContext.Current.Session.Remove("SqlConnection");
            }
            else
            {
                TransactionLocal.Transaction = null;
                SqlConnectionLocal.Connection = null;
            }

        }
    }

    /// <summary>
    /// This class is used to hold
    /// the current transaction.
    /// </summary>
    static class TransactionLocal
    {
        /// <summary>
        /// Each thread sees its own value, and the value starts as null.
        /// </summary>
        [ThreadStatic]
        public static CommittableTransaction Transaction;
    }

    /// <summary>
    /// This class is used to hold
    /// the current SQL connection.
    /// </summary>
    static class SqlConnectionLocal
    {
        /// <summary>
        /// Each thread sees its own value, and the value starts as null.
        /// </summary>
        [ThreadStatic]
        public static SqlConnection Connection;
    }
}
