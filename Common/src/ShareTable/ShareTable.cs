/*
 * Data access for menu rights and payment tables. sysMenuBaseDAO looks up a user's mode for a
 * menu. BaseDAO is a unit of work over TableCrud: Fetch loads rows and records their keys, and Add
 * and Del queue inserts and deletes. Save then writes the deletes, then updates of fetched rows,
 * then the inserts.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using DBModel;
using MyLibrary;

namespace ShareTable.DAO
{
    public class sysMenuBaseDAO : IDisposable
    {
        /// <summary>
        /// 使用者對此單元的權限模式 ("1"、"2")；無權限時為 null
        /// </summary>
        public string checkMenu(string menuId, short userSysNo)
        {
            var dt = DataBaseExt.SelectQueryData("SELECT rgtMode FROM sysMenuRight WHERE PK_MnuNo = @PK_MnuNo AND usrSysNo = @usrSysNo",
                new SqlParameter("@PK_MnuNo", menuId ?? ""), new SqlParameter("@usrSysNo", (int)userSysNo));
            // A null menu id is sent as ""; only the first row's rgtMode is returned.
            return dt.Rows.Count == 0 ? null : dt.Rows[0][0].ToString();
        }

        public void Dispose()
        {
            // 每次查詢自行開關連線，無須釋放
        }
    }

    /// <summary>
    /// 資料存取單元：記下新增、刪除及取出的資料，Save 時一併寫入
    /// </summary>
    public class BaseDAO<T> : IDisposable where T : new()
    {
        protected readonly TableCrud<T> Crud;
        private readonly List<T> _added = new List<T>();
        private readonly List<T> _deleted = new List<T>();
        /// <summary>
        /// Keyed by object reference, since the entity classes do not override equality; it stores
        /// the keys read at fetch time, so editing key properties later does not change which row
        /// is updated or deleted.
        /// </summary>
        private readonly Dictionary<T, object[]> _fetched = new Dictionary<T, object[]>();

        protected BaseDAO(string table, params string[] keys)
        {
            Crud = new TableCrud<T>(table, keys);
        }

        public void Add(T entity)
        {
            _added.Add(entity);
        }

        public void Del(T entity)
        {
            _deleted.Add(entity);
        }

        protected List<T> Fetch(params object[] keyValues)
        {
            List<T> list = Crud.Select(keyValues);
            // Fetching the same row again adds a second object, and Save writes both.
            foreach (T entity in list) _fetched[entity] = Crud.KeysOf(entity);
            return list;
        }

        public void Save()
        {
            foreach (T entity in _deleted)
                Crud.Delete(_fetched.ContainsKey(entity) ? _fetched[entity] : Crud.KeysOf(entity));
            // Each fetched entity that is neither deleted nor added is written back with all its
            // columns, changed or not.
            foreach (KeyValuePair<T, object[]> item in _fetched.Where(x => !_deleted.Contains(x.Key) && !_added.Contains(x.Key)))
                Crud.Update(item.Key, item.Value);
            foreach (T entity in _added)
                Crud.Insert(entity);
            // Fetched entries remain, so another Save updates them again; each statement has its
            // own connection, so a failure partway leaves earlier writes done and the queues
            // uncleared.
            _added.Clear();
            _deleted.Clear();
        }

        /// <summary>
        /// 捨棄尚未 Save 的異動
        /// </summary>
        public void Dispose()
        {
            _added.Clear();
            _deleted.Clear();
            _fetched.Clear();
        }
    }

    public class tsbPayDAO : BaseDAO<tsbPay>
    {
        public tsbPayDAO() : base("tsbPay", "tsbYear", "tsbApplyNo", "tsbDecideNo", "tsbPayYear", "tsbPayNo")
        {
        }

        public tsbPay getData(int tsbYear, int tsbApplyNo)
        {
            // Matches the first two keys only; returns the first row in key order, or null.
            return Fetch(tsbYear, tsbApplyNo).FirstOrDefault();
        }

        public void updatePass(int tsbYear, int tsbApplyNo, string tsbPassFlag, string tsbPassUser)
        {
            // Updates every payment row for that year and application directly, outside the
            // tracked lists.
            Crud.Update(new { tsbPassFlag, tsbPassUser, tsbPassDTime = DateTime.Now }, tsbYear, tsbApplyNo);
        }
    }

    public class tsbPayDtlDAO : BaseDAO<tsbPayDtl>
    {
        public tsbPayDtlDAO() : base("tsbPayDtl", "tsbYear", "tsbApplyNo", "tsbDecideNo", "tsbApplySeq", "tsbDecideSeq", "tsbPayYear", "tsbPayNo")
        {
        }

        public tsbPayDtl getData(int tsbYear, int tsbApplyNo, int tsbApplySeq, int tsbDecideNo, int tsbDecideSeq, int tsbPayYear, int tsbPayNo)
        {
            // Arguments follow the table's key order, so tsbDecideNo comes before tsbApplySeq.
            return Fetch(tsbYear, tsbApplyNo, tsbDecideNo, tsbApplySeq, tsbDecideSeq, tsbPayYear, tsbPayNo).FirstOrDefault();
        }

        public List<tsbPayDtl> getList(int tsbYear, int tsbApplyNo, int tsbDecideNo)
        {
            return Fetch(tsbYear, tsbApplyNo, tsbDecideNo);
        }
    }
}
