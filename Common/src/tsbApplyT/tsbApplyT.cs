/*
 * Data access and business helpers for tsbApply, the application header keyed by year and
 * application number. The service builds a filtered, paged query from a dictionary of search
 * fields: it runs a count and then a page query with the same conditions and parameters. Its other
 * methods write DTOs through a shared static TableCrud. The Biz class reads the table to derive
 * the next word number and system number, checks word numbers for duplicates, and stamps the pass
 * flag with user and time through the same Crud instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MyLibrary;
using ToolsFun;
using tsbApplyT.Domain.DTOs;

namespace tsbApplyT.Domain
{
    /// <summary>
    /// 會簽主檔主鍵
    /// </summary>
    [Serializable]
    public class tsbApply
    {
        public int tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
    }
}

namespace tsbApplyT.Domain.DTOs
{
    /// <summary>
    /// 會簽主檔
    /// </summary>
    [Serializable]
    public class tsbApplyDTO
    {
        public int tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
        public string tsbApplyWordNum { get; set; }
        public int? tsbTSBYear { get; set; }
        public int? tsbBgtYear { get; set; }
        public DateTime? tsbMarkDate { get; set; }
        public string tsbMarkUnitNo { get; set; }
        public string tsbMarkUserNo { get; set; }
        public string tsbWorkUnitNo { get; set; }
        public string tsbWorkUserNo { get; set; }
        public string tsbPlanCode { get; set; }
        public string tsbTrustSubsidyName { get; set; }
        public decimal? tsbMoney { get; set; }
        public string tsbKindNum { get; set; }
        public string IsInterest { get; set; }
        public string IsTransfer { get; set; }
        public string tsbPassFlag { get; set; }
        public DateTime? tsbPassDTime { get; set; }
        public string tsbPassUser { get; set; }
        public DateTime? tsbCreateDTime { get; set; }
        public string tsbCreateUser { get; set; }
        public DateTime? tsbModifyDTime { get; set; }
        public string tsbModifyUser { get; set; }
    }
}

namespace tsbApplyT.Interface.Service
{
    public interface ItsbApplyService
    {
        IEnumerable<tsbApplyDTO> SelectDataWithSearchByPage2(Dictionary<string, string> search, string orderBy, int pageIndex, int pageSize, out int count);
        IEnumerable<tsbApplyDTO> SelectDataByKeys(int tsbYear, int tsbApplyNo);
        void NewData(List<tsbApplyDTO> list);
        void EditData(List<tsbApplyDTO> list, int tsbYear, int tsbApplyNo);
        void DeleteDataByKeys(int tsbYear, int tsbApplyNo);
    }
}

namespace tsbApplyT.Service
{
    public class tsbApplyService : Interface.Service.ItsbApplyService
    {
        /// <summary>
        /// Key values passed to this Crud follow the order year, then application number.
        /// </summary>
        public static readonly TableCrud<tsbApplyDTO> Crud = new TableCrud<tsbApplyDTO>("tsbApply", "tsbYear", "tsbApplyNo");

        /// <summary>
        /// Search keys in this set are matched with LIKE on a trimmed value wrapped in %; keys in
        /// the next set are matched exactly.
        /// </summary>
        private static readonly string[] TextFields = { "tsbApplyWordNum", "tsbWorkUserNo", "tsbTrustSubsidyName" };
        private static readonly string[] CodeFields = { "tsbYear", "tsbPlanCode", "tsbWorkUnitNo", "tsbPassFlag" };

        /// <summary>
        /// 依條件分頁查詢：空白不篩選，文字欄位部分比對，代碼完全比對，tsbMarkDate 為該月 (yyyy/MM)
        /// </summary>
        public IEnumerable<tsbApplyDTO> SelectDataWithSearchByPage2(Dictionary<string, string> search, string orderBy, int pageIndex, int pageSize, out int count)
        {
            // The fixed 1 = 1 lets every later condition be joined with AND and keeps the WHERE
            // clause valid when no filter is set.
            List<string> conditions = new List<string> { "1 = 1" };
            List<SqlParameter> ps = new List<SqlParameter>();
            // Blank or whitespace values are skipped. Keys outside both sets and tsbMarkDate add
            // no condition.
            foreach (KeyValuePair<string, string> item in search.Where(x => !string.IsNullOrWhiteSpace(x.Value)))
            {
                if (TextFields.Contains(item.Key))
                {
                    conditions.Add(item.Key + " LIKE @" + item.Key);
                    ps.Add(new SqlParameter("@" + item.Key, "%" + item.Value.Trim() + "%"));
                }
                else if (CodeFields.Contains(item.Key))
                {
                    // The search value arrives as text, so for tsbYear the parameter is cast to
                    // integer for the comparison.
                    conditions.Add(item.Key + (item.Key == "tsbYear" ? " = CAST(@tsbYear AS integer)" : " = @" + item.Key));
                    ps.Add(new SqlParameter("@" + item.Key, item.Value.Trim()));
                }
                else if (item.Key == "tsbMarkDate")
                {
                    // Matches a whole month: the stored date is formatted as YYYY/MM and compared
                    // to the trimmed value, which must use that same format.
                    conditions.Add("to_char(tsbMarkDate, 'YYYY/MM') = @tsbMarkDate");
                    ps.Add(new SqlParameter("@tsbMarkDate", item.Value.Trim()));
                }
            }
            string where = " WHERE " + string.Join(" AND ", conditions);
            // The count uses the same conditions without paging, so it is the total across all
            // pages.
            count = Convert.ToInt32(DataBaseExt.SelectQueryData("SELECT COUNT(*) FROM tsbApply" + where, ps.ToArray()).Rows[0][0]);
            // pageIndex is zero-based: pageIndex 2 with pageSize 10 gives OFFSET 20, which is rows
            // 21 to 30. orderBy is appended as written, so it must be a valid ordering clause.
            string sql = "SELECT * FROM tsbApply" + where + " ORDER BY " + orderBy + " LIMIT " + pageSize + " OFFSET " + (pageIndex * pageSize);
            return shareFunction01.DataToEntity.ToList<tsbApplyDTO>(DataBaseExt.SelectQueryData(sql, ps.ToArray()));
        }

        public IEnumerable<tsbApplyDTO> SelectDataByKeys(int tsbYear, int tsbApplyNo)
        {
            return Crud.Select(tsbYear, tsbApplyNo);
        }

        public void NewData(List<tsbApplyDTO> list)
        {
            list.ForEach(x => Crud.Insert(x));
        }

        public void EditData(List<tsbApplyDTO> list, int tsbYear, int tsbApplyNo)
        {
            list.ForEach(x => Crud.Save(x, tsbYear, tsbApplyNo));
        }

        public void DeleteDataByKeys(int tsbYear, int tsbApplyNo)
        {
            Crud.Delete(tsbYear, tsbApplyNo);
        }
    }
}

namespace tsbApplyT.Biz
{
    public class tsbApplyTBase01
    {
        /// <summary>
        /// 下一個會簽編號 (該年度最大編號加一，不含年度)
        /// </summary>
        public string getWordNum(int tsbYear)
        {
            DataTable dt = DataBaseExt.SelectQueryData("SELECT MAX(tsbApplyWordNum) FROM tsbApply WHERE tsbYear = @tsbYear", new SqlParameter("@tsbYear", tsbYear));
            // A year with no rows gives a null cell, whose text is empty.
            string max = dt.Rows[0][0].ToString();
            // The year's digits are stripped as a prefix before parsing. Example: for year 115 and
            // maximum "115023", "023" goes to StrFun.atoi and one is added to its result. A value
            // no longer than the year's digits counts as 0, so the first number is "1".
            int last = max.Length > tsbYear.ToString().Length ? StrFun.atoi(max.Substring(tsbYear.ToString().Length)) : 0;
            return (last + 1).ToString();
        }

        /// <summary>
        /// 下一個會簽系統編號
        /// </summary>
        public int getSystemNo(int tsbYear, string connStr)
        {
            // Runs on the given connection string. COALESCE makes a year with no rows start at 1;
            // otherwise the result is the year's maximum plus one.
            return Convert.ToInt32(DataBaseExt.SelectQueryDataByConnStr(connStr, "SELECT COALESCE(MAX(tsbApplyNo), 0) + 1 FROM tsbApply WHERE tsbYear = @tsbYear",
                new SqlParameter("@tsbYear", tsbYear)).Rows[0][0]);
        }

        /// <summary>
        /// 會簽編號未重複時為 true
        /// </summary>
        public bool checkWordNum(int tsbYear, string tsbApplyWordNum)
        {
            // Zero or one matching row yields true; only two or more rows with the same year and
            // word number yield false. A null word number is searched as an empty string.
            return DataBaseExt.SelectQueryData("SELECT tsbApplyNo FROM tsbApply WHERE tsbYear = @tsbYear AND tsbApplyWordNum = @tsbApplyWordNum",
                new SqlParameter("@tsbYear", tsbYear), new SqlParameter("@tsbApplyWordNum", tsbApplyWordNum ?? "")).Rows.Count <= 1;
        }

        public int Update_tsbPassFlag(int tsbYear, int tsbApplyNo, string tsbPassFlag, string tsbPassUser)
        {
            // Sets the flag and the user and stamps tsbPassDTime with the server's local time. The
            // row is found by year, then number, and the method returns whatever Crud.Update
            // returns.
            return Service.tsbApplyService.Crud.Update(new { tsbPassFlag, tsbPassUser, tsbPassDTime = DateTime.Now }, tsbYear, tsbApplyNo);
        }
    }
}
