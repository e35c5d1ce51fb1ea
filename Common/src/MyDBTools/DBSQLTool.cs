/*
 * Gives a caller its own PostgreSQL connection and transaction when it has none, and releases them
 * afterwards. The expected order is CheckConnection, then the commands on cmd, then a commit only
 * if CheckConnection returned true, then CloseCn. When a connection is passed in, its owner
 * commits.
 */
using System.Data.Common;
using MyLibrary;
using Npgsql;

namespace MyDBTools
{
    public static class DBSQLTool
    {
        /// <summary>
        /// 尚無連線時開啟連線及交易並回傳 true (由呼叫端 Commit)
        /// </summary>
        public static bool CheckConnection(ref DbCommand cmd, ref DbTransaction trans, ref DbConnection cn)
        {
            // With a connection already supplied, cmd and trans are left untouched and false tells
            // the caller not to commit.
            if (cn != null) return false;
            // 自有交易：不加入外層的 TransactionScope
            cn = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(DataBaseExt.ConnectionString) { Enlist = false }.ConnectionString);
            cn.Open();
            trans = cn.BeginTransaction();
            cmd = cn.CreateCommand();
            cmd.Transaction = trans;
            return true;
        }

        /// <summary>
        /// Disposes without committing, so an uncommitted transaction is rolled back; setting the
        /// references to null makes a repeated call do nothing.
        /// </summary>
        public static void CloseCn(ref DbConnection cn, ref DbCommand cmd, ref DbTransaction trans)
        {
            if (cmd != null) cmd.Dispose();
            if (trans != null) trans.Dispose();
            if (cn != null) cn.Dispose();
            cmd = null;
            trans = null;
            cn = null;
        }
    }
}
