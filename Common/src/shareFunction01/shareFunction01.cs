/*
 * Shared helpers for the budget and countersign pages: a regex filter that strips characters from
 * search input, a parameterized existence check against bgtBudget, an overrun report that joins
 * bgtBudget with every tsbApplyDtl row of the year, and a reflection mapper that turns a DataTable
 * into typed objects. Both database checks go through DataBaseExt.SelectQueryData and only read.
 * The service classes use the mapper to turn query results into DTO lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using MyLibrary;

namespace shareFunction01
{
    public static class fun01
    {
        /// <summary>
        /// 清除查詢輸入中可能破壞查詢或頁面的字元
        /// </summary>
        public static string CleanInput(string strIn)
        {
            // Keeps letters, decimal digits, slash, hyphen and space, and drops everything else;
            // null becomes an empty string. Example: "A-1;' x" becomes "A-1 x".
            return Regex.Replace(strIn ?? "", @"[^\p{L}\p{Nd}/\- ]", "");
        }
    }

    public static class fun03
    {
        /// <summary>
        /// 預算檔是否有此筆資料
        /// </summary>
        public static bool ChekhavebgtBudget(short bgtYear, string planCode, string bgtSourceCode, string accKind, string outlayCode)
        {
            string sql = @"
SELECT bgtYear FROM bgtBudget
WHERE bgtYear = @bgtYear AND bgtPlanCode = @bgtPlanCode AND bgtSourceCode = @bgtSourceCode
      AND bgtAccKind = @bgtAccKind AND bgtOutlayCode = @bgtOutlayCode";
            // The short year is widened to int for the parameter. Any row that matches all five
            // keys makes the result true, and duplicate rows change nothing.
            return DataBaseExt.SelectQueryData(sql,
                new SqlParameter("@bgtYear", (int)bgtYear),
                new SqlParameter("@bgtPlanCode", planCode),
                new SqlParameter("@bgtSourceCode", bgtSourceCode),
                new SqlParameter("@bgtAccKind", accKind),
                new SqlParameter("@bgtOutlayCode", outlayCode)).Rows.Count > 0;
        }
    }

    public static class fun05
    {
        /// <summary>
        /// 檢查此會簽用到的預算是否超支：該年度所有會簽明細金額合計大於預算數者，每筆一行
        /// </summary>
        public static string ChekALL(int tsbYear, int tsbApplyNo)
        {
            // Only budgets used by rows of this application that are already stored in tsbApplyDtl
            // are checked, so the details must be written before the call. The sum covers every
            // application of the year on that budget. Example: a budget of 50,000 with 60,000
            // countersigned yields one line; with no overrun the result is an empty string.
            string sql = @"
SELECT b.bgtPlanCode, b.bgtOutlayCode, b.bgtMoney, SUM(d.tsbMoney) AS tsbMoney
FROM bgtBudget b
JOIN tsbApplyDtl d ON d.tsbYear = b.bgtYear AND d.tsbPlanCode = b.bgtPlanCode AND d.tsbBgtSourceCode = b.bgtSourceCode
     AND d.tsbAccKind = b.bgtAccKind AND d.tsbOutlayCode = b.bgtOutlayCode
WHERE b.bgtYear = @tsbYear
  AND EXISTS (SELECT 1 FROM tsbApplyDtl a WHERE a.tsbYear = b.bgtYear AND a.tsbApplyNo = @tsbApplyNo
              AND a.tsbPlanCode = b.bgtPlanCode AND a.tsbBgtSourceCode = b.bgtSourceCode
              AND a.tsbAccKind = b.bgtAccKind AND a.tsbOutlayCode = b.bgtOutlayCode)
GROUP BY b.bgtPlanCode, b.bgtSourceCode, b.bgtAccKind, b.bgtOutlayCode, b.bgtMoney
HAVING SUM(d.tsbMoney) > b.bgtMoney
ORDER BY b.bgtPlanCode, b.bgtOutlayCode";
            StringBuilder msg = new StringBuilder();
            foreach (DataRow dr in DataBaseExt.SelectQueryData(sql, new SqlParameter("@tsbYear", tsbYear), new SqlParameter("@tsbApplyNo", tsbApplyNo)).Rows)
            {
                // N0 groups thousands with the current culture and shows no decimals.
                msg.AppendFormat("計畫{0} 用途別{1} 預算數{2:N0}，已會簽{3:N0}", dr["bgtPlanCode"], dr["bgtOutlayCode"], dr["bgtMoney"], dr["tsbMoney"]);
                msg.AppendLine();
            }
            return msg.ToString();
        }
    }

    public static class DataToEntity
    {
        /// <summary>
        /// DataTable 轉為物件清單：欄位對應同名屬性 (不分大小寫)
        /// </summary>
        public static List<T> ToList<T>(DataTable dt) where T : new()
        {
            List<T> list = new List<T>();
            foreach (DataRow dr in dt.Rows)
            {
                T item = new T();
                foreach (DataColumn column in dt.Columns)
                {
                    // A column with no matching public property, or a null cell, is skipped, and
                    // the property keeps the default left by new T().
                    PropertyInfo property = typeof(T).GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (property == null || dr[column] == DBNull.Value) continue;
                    // Nullable properties are filled through their underlying type, and
                    // Convert.ChangeType throws if the cell can't be converted to it.
                    Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    property.SetValue(item, Convert.ChangeType(dr[column], type, CultureInfo.InvariantCulture));
                }
                list.Add(item);
            }
            return list;
        }
    }
}
