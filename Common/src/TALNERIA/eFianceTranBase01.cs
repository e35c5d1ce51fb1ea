/*
 * Maintains the accRemitData rows of one payment, identified by pay year, application number,
 * decision number and pay number. One method removes those rows. The other copies the payment's
 * tsbPayDtl lines when the matching tsbPay header is approved, so deleting then inserting rebuilds
 * the rows.
 */
using System.Data.SqlClient;
using MyLibrary;

namespace TALNERIA.Website.Finacial.Tool
{
    /// <summary>
    /// 會計系統介面檔 (accRemitData)
    /// </summary>
    public class eFianceTranBase01
    {
        /// <summary>
        /// The leading spaces let the insert replace " tsb" with " d.tsb" to qualify every column,
        /// and they separate this text from the WHERE it follows.
        /// </summary>
        private const string PayWhere = " tsbPayYear = @tsbPayYear AND tsbApplyNo = @tsbApplyNo AND tsbDecideNo = @tsbDecideNo AND tsbPayNo = @tsbPayNo";

        public int deleteRemitData(int tsbPayYear, int tsbApplyNo, int tsbDecideNo, int tsbPayNo)
        {
            return DataBaseExt.ExecuteNonQuery("DELETE FROM accRemitData WHERE" + PayWhere, PayParameters(tsbPayYear, tsbApplyNo, tsbDecideNo, tsbPayNo));
        }

        /// <summary>
        /// 已審核的付款，其付款明細寫入介面檔
        /// </summary>
        public int insertRemitData(int tsbPayYear, int tsbApplyNo, int tsbDecideNo, int tsbPayNo)
        {
            // Each detail row is matched to its own header on all five key columns, and tsbYear is
            // not part of the filter; the result is the count copied, 0 when the header is not
            // flagged '1' or has no details.
            string sql = @"
INSERT INTO accRemitData (tsbPayYear, tsbApplyNo, tsbDecideNo, tsbPayNo, tsbApplySeq, tsbPlanCode, tsbOutlayCode, tsbPayeeNo, tsbPayeeName, tsbMoney)
SELECT d.tsbPayYear, d.tsbApplyNo, d.tsbDecideNo, d.tsbPayNo, d.tsbApplySeq, d.tsbPlanCode, d.tsbOutlayCode, d.tsbPayeeNo, d.tsbPayeeName, d.tsbMoney
FROM tsbPayDtl d
WHERE EXISTS (SELECT 1 FROM tsbPay p WHERE p.tsbPassFlag = '1' AND p.tsbYear = d.tsbYear AND p.tsbApplyNo = d.tsbApplyNo
              AND p.tsbDecideNo = d.tsbDecideNo AND p.tsbPayYear = d.tsbPayYear AND p.tsbPayNo = d.tsbPayNo)
  AND" + PayWhere.Replace(" tsb", " d.tsb");
            return DataBaseExt.ExecuteNonQuery(sql, PayParameters(tsbPayYear, tsbApplyNo, tsbDecideNo, tsbPayNo));
        }

        private static SqlParameter[] PayParameters(int tsbPayYear, int tsbApplyNo, int tsbDecideNo, int tsbPayNo)
        {
            // The names match the placeholders in PayWhere.
            return new SqlParameter[]
            {
                new SqlParameter("@tsbPayYear", tsbPayYear),
                new SqlParameter("@tsbApplyNo", tsbApplyNo),
                new SqlParameter("@tsbDecideNo", tsbDecideNo),
                new SqlParameter("@tsbPayNo", tsbPayNo)
            };
        }
    }
}
