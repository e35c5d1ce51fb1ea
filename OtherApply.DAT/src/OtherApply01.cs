/*
 * Fetches every tsbdecidedtl row for a given year and apply number as a DataTable, via the
 * DataBaseExt query helper.
 */
using System.Data.SqlClient;
using System.Data;
using MyLibrary;

namespace OtherApply.DAT
{
    public class OtherApply01
    {
        //tsb決定内訳取得
        public DataTable gettsbDecideDtl(int tmptsbYear, int tmptsbApplyNo)
        {
            // SELECT * means the returned columns follow the table's current schema.
            string tempStr =
@"
SELECT * 
FROM   tsbdecidedtl 
WHERE  tsbyear = @tsbYear 
       AND tsbapplyno = @tsbApplyNo 
 ";

            // These names must match the @tsbYear and @tsbApplyNo placeholders in tempStr.
            SqlParameter[] tempSqlparams = new SqlParameter[]{
                                new SqlParameter("@tsbYear", tmptsbYear),
                                new SqlParameter("@tsbApplyNo", tmptsbApplyNo)
                            };

            return DataBaseExt.SelectQueryData(tempStr, tempSqlparams);
        }
    }
}
