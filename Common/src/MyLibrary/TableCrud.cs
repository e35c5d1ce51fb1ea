/*
 * Builds SQL for one table from the public properties of a model, used as column names, and an
 * ordered list of key columns. Key values are passed by position and matched against the leading
 * keys, so fewer values select more rows. Each statement runs through DataBaseExt on its own
 * connection, with no shared transaction. CrudService wraps one instance for code tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using Npgsql;
using shareFunction01;

namespace MyLibrary
{
    /// <summary>
    /// 單一資料表的新增、查詢、修改、刪除：物件屬性即欄位，依主鍵順序比對條件
    /// </summary>
    public class TableCrud<T> where T : new()
    {
        private readonly string _table;
        /// <summary>
        /// This order decides which column each positional key value is compared with, and it is
        /// the ORDER BY of every select.
        /// </summary>
        private readonly string[] _keys;

        public TableCrud(string table, params string[] keys)
        {
            _table = table;
            _keys = keys;
        }

        /// <summary>
        /// 依前幾個主鍵查詢；不給主鍵時為全部
        /// </summary>
        public DataTable SelectTable(params object[] keyValues)
        {
            List<DbParameter> ps = new List<DbParameter>();
            // With keys (tsbYear, tsbApplyNo) and values (7, 5) this gives "WHERE tsbYear = @key0
            // AND tsbApplyNo = @key1 ORDER BY tsbYear, tsbApplyNo"; more values than keys throws
            // IndexOutOfRangeException in Where.
            return DataBaseExt.SelectQueryData("SELECT * FROM " + _table + Where(keyValues, ps) + " ORDER BY " + string.Join(", ", _keys), ps.ToArray());
        }

        public List<T> Select(params object[] keyValues)
        {
            return DataToEntity.ToList<T>(SelectTable(keyValues));
        }

        public int Insert(object model)
        {
            List<DbParameter> ps = Columns(model);
            // Every public property becomes a column, with nulls inserted as NULL; column names
            // are the parameter names without the leading '@'.
            return DataBaseExt.ExecuteNonQuery("INSERT INTO " + _table + " (" + string.Join(", ", ps.Select(p => p.ParameterName.Substring(1)))
                + ") VALUES (" + string.Join(", ", ps.Select(p => p.ParameterName)) + ")", ps.ToArray());
        }

        /// <summary>
        /// 以物件的屬性值寫入符合主鍵的資料列，回傳筆數
        /// </summary>
        public int Update(object values, params object[] keyValues)
        {
            // Every public property of values is set, key properties included, so an anonymous
            // object limits the update to its own members.
            List<DbParameter> ps = Columns(values);
            string set = string.Join(", ", ps.Select(p => p.ParameterName.Substring(1) + " = " + p.ParameterName));
            // With no key values there is no WHERE clause, and every row is updated.
            return DataBaseExt.ExecuteNonQuery("UPDATE " + _table + " SET " + set + Where(keyValues, ps), ps.ToArray());
        }

        /// <summary>
        /// 有此主鍵的資料列則覆寫，無則新增
        /// </summary>
        public void Save(T model, params object[] keyValues)
        {
            // Insert runs only when the update changed zero rows; the two are separate statements
            // with no transaction between them.
            if (Update(model, keyValues) == 0) Insert(model);
        }

        public int Delete(params object[] keyValues)
        {
            List<DbParameter> ps = new List<DbParameter>();
            // With no key values, every row is deleted.
            return DataBaseExt.ExecuteNonQuery("DELETE FROM " + _table + Where(keyValues, ps), ps.ToArray());
        }

        public object[] KeysOf(T model)
        {
            // Returns the key property values of T in key order, ready for Where; a key with no
            // matching property throws NullReferenceException.
            return _keys.Select(k => typeof(T).GetProperty(k).GetValue(model)).ToArray();
        }

        private static List<DbParameter> Columns(object model)
        {
            // Reads properties from the runtime type, which lets Update take anonymous objects.
            return model.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => (DbParameter)new NpgsqlParameter("@" + p.Name, p.GetValue(model) ?? DBNull.Value)).ToList();
        }

        private string Where(object[] keyValues, List<DbParameter> ps)
        {
            List<string> conditions = new List<string>();
            for (int i = 0; i < keyValues.Length; i++)
            {
                conditions.Add(_keys[i] + " = @key" + i);
                ps.Add(new NpgsqlParameter("@key" + i, keyValues[i] ?? DBNull.Value));
            }
            return conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", conditions);
        }
    }
}

namespace MyLibrary
{
    /// <summary>
    /// 代碼檔服務的共用部分
    /// </summary>
    public class CrudService<T> where T : new()
    {
        protected readonly TableCrud<T> Crud;

        protected CrudService(string table, params string[] keys)
        {
            Crud = new TableCrud<T>(table, keys);
        }

        public IEnumerable<T> SelectAllData()
        {
            // Every row, ordered by the key columns.
            return Crud.Select();
        }
    }
}
