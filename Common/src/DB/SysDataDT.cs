/*
 * Loads the sysMenu row whose PK_MnuNo equals the given id into a case-insensitive list of column
 * name to value, so "mnumode" and "mnuMode" find the same entry.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using MyLibrary;

namespace DB.SystemData.DAT
{
    public static class SysDataDT
    {
        /// <summary>
        /// 單元資料 (PK_MnuNo、mnuMode …)；無此單元時為空
        /// </summary>
        public static SortedList GetMenuModeDT(string menuId)
        {
            SortedList list = new SortedList(StringComparer.OrdinalIgnoreCase);
            DataTable dt = DataBaseExt.SelectQueryData("SELECT * FROM sysMenu WHERE PK_MnuNo = @PK_MnuNo", new SqlParameter("@PK_MnuNo", menuId));
            // Only the first row is copied; with no matching row the list is empty, not null.
            if (dt.Rows.Count > 0)
            {
                foreach (DataColumn column in dt.Columns)
                    list[column.ColumnName] = dt.Rows[0][column];
            }
            return list;
        }
    }
}
