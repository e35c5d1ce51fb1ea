/*
 * Plain property classes for the payment header (tsbPay) and its detail lines (tsbPayDtl).
 * TableCrud uses each public property name as a column name, so renaming a property changes the
 * SQL it builds. Nullable properties carry database NULL, and a null value is written back as
 * NULL.
 */
using System;

namespace DBModel
{
    /// <summary>
    /// 付款檔
    /// </summary>
    public class tsbPay
    {
        /// <summary>
        /// tsbYear, tsbApplyNo, tsbDecideNo, tsbPayYear and tsbPayNo form the key list that
        /// tsbPayDAO passes, in that order.
        /// </summary>
        public short tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
        public short tsbDecideNo { get; set; }
        public short tsbPayYear { get; set; }
        public short tsbPayNo { get; set; }
        public short? tspPayMonth { get; set; }
        public short? tspPayDay { get; set; }
        public DateTime? tsbMarkDate { get; set; }
        public string tsbMarkUnitNo { get; set; }
        public string tsbMarkUserNo { get; set; }
        public string tsbWorkUnitNo { get; set; }
        public string tsbWorkUserNo { get; set; }
        public decimal? tsbMoney { get; set; }
        public string tsbMemo { get; set; }
        public string tsbSubMemo { get; set; }
        /// <summary>
        /// insertRemitData copies detail rows only when this flag is '1'; tsbPayDAO.updatePass sets
        /// it together with tsbPassUser and tsbPassDTime.
        /// </summary>
        public string tsbPassFlag { get; set; }
        public string tsbPassUser { get; set; }
        public DateTime? tsbPassDTime { get; set; }
        public DateTime? tsbCreateDTime { get; set; }
        public string tsbCreateUser { get; set; }
        public DateTime? tsbModifyDTime { get; set; }
        public string tsbModifyUser { get; set; }
    }

    /// <summary>
    /// 付款明細檔
    /// </summary>
    public class tsbPayDtl
    {
        /// <summary>
        /// tsbPayDtlDAO keys this table by tsbYear, tsbApplyNo, tsbDecideNo, tsbApplySeq,
        /// tsbDecideSeq, tsbPayYear, tsbPayNo, which differs from the declaration order here.
        /// </summary>
        public short tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
        public int tsbApplySeq { get; set; }
        public short tsbDecideNo { get; set; }
        public short tsbDecideSeq { get; set; }
        public short tsbPayYear { get; set; }
        public short tsbPayNo { get; set; }
        public short? tsbOutlayYear { get; set; }
        public string tsbOutlayCode { get; set; }
        public string tsbPlanCode { get; set; }
        public string tsbBgtSourceCode { get; set; }
        public string tsbBgtDepCode { get; set; }
        public string tsbAccKind { get; set; }
        public string tsbFinalKind { get; set; }
        public DateTime? tsbFinalDate { get; set; }
        /// <summary>
        /// insertRemitData copies this amount, along with the plan, outlay and payee fields, to
        /// accRemitData.
        /// </summary>
        public decimal? tsbMoney { get; set; }
        public decimal? tsbEstimateMoney { get; set; }
        public decimal? tsbFee { get; set; }
        public decimal? tsbPreMoney { get; set; }
        public decimal? tsbCash { get; set; }
        public string tsbPayeeNo { get; set; }
        public string tsbPayeeName { get; set; }
    }
}
