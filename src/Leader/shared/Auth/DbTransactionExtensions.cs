using Dapper;

namespace System.Data
{
    public static class DbTransactionExtensions
    {
        /// <summary>
        /// execute sql inside the transaction, return the rows affected.
        /// </summary>
        public static int Execute(this IDbTransaction trans, string sql, object param = null)
        {
            return trans.Connection.Execute(sql, param, trans);
        }
    }
}
