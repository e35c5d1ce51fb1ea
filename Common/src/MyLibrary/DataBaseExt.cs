/*
 * Reads the "SqlDbConnStr" connection string from configuration and runs PostgreSQL queries and
 * commands with it. Each call opens its own connection and disposes it before returning, so
 * separate calls never share a transaction. Any DbParameter type is accepted; only names and
 * values are copied to Npgsql parameters.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using Npgsql;

namespace MyLibrary
{
    public static class ConfigExt
    {
        public static string GetConnectionString(string name)
        {
            // An unknown name makes the indexer return null, and reading ConnectionString then
            // throws NullReferenceException.
            return ConfigurationManager.ConnectionStrings[name].ConnectionString;
        }
    }

    /// <summary>
    /// 資料庫存取 (PostgreSQL)
    /// </summary>
    public static class DataBaseExt
    {
        public static string ConnectionString
        {
            // Read from configuration on every access, not cached.
            get { return ConfigExt.GetConnectionString("SqlDbConnStr"); }
        }

        public static DataTable SelectQueryData(string sql, params DbParameter[] parameters)
        {
            return SelectQueryDataByConnStr(ConnectionString, sql, parameters);
        }

        public static DataTable SelectQueryDataByConnStr(string connStr, string sql, params DbParameter[] parameters)
        {
            DataTable dt = new DataTable();
            using (NpgsqlConnection cn = new NpgsqlConnection(connStr))
            using (NpgsqlCommand cmd = CreateCommand(cn, sql, parameters))
            using (NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd))
            {
                // Fill opens and closes the connection itself, which is why there is no Open call
                // here; a query with no matches gives a table with columns and no rows.
                da.Fill(dt);
            }
            return dt;
        }

        public static int ExecuteNonQuery(string sql, params DbParameter[] parameters)
        {
            using (NpgsqlConnection cn = new NpgsqlConnection(ConnectionString))
            using (NpgsqlCommand cmd = CreateCommand(cn, sql, parameters))
            {
                // Returns the number of affected rows.
                cn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 參數名稱與值複製為 Npgsql 參數
        /// </summary>
        private static NpgsqlCommand CreateCommand(NpgsqlConnection cn, string sql, DbParameter[] parameters)
        {
            NpgsqlCommand cmd = new NpgsqlCommand(sql, cn);
            // Type, size and direction are not carried over; a null value becomes DBNull.Value so
            // it is sent as SQL NULL.
            cmd.Parameters.AddRange(parameters.Select(p => new NpgsqlParameter(p.ParameterName, p.Value ?? DBNull.Value)).ToArray());
            return cmd;
        }
    }
}
