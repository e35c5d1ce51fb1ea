/*
 * Data layer for tsbDecideDtl, the detail lines of a decision, keyed by year, application number,
 * application line, decision line and decision number. A serializable DTO mirrors the columns. The
 * service maps every interface call onto one shared static TableCrud and reorders the caller's key
 * arguments into the table's key order.
 */
using System;
using System.Collections.Generic;
using MyLibrary;
using tsbDecideDtlT.Domain.DTOs;

namespace tsbDecideDtlT.Domain.DTOs
{
    /// <summary>
    /// 決行明細檔
    /// </summary>
    [Serializable]
    public class tsbDecideDtlDTO
    {
        public int tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
        public int tsbApplySeq { get; set; }
        public int tsbDecideNo { get; set; }
        public int tsbDecideSeq { get; set; }
        public string tsbBgtKind { get; set; }
        public int? tsbBgtYear { get; set; }
        public int? tsbOutlayYear { get; set; }
        public string tsbOutlayCode { get; set; }
        public string tsbPlanCode { get; set; }
        public string tsbBgtSourceCode { get; set; }
        public string tsbBgtDepCode { get; set; }
        public string tsbAccKind { get; set; }
        public decimal? tsbMoney { get; set; }
        public decimal? tsbMoney1 { get; set; }
        public decimal? tsbMoneyTotal { get; set; }
        public DateTime? tsbContractDTime { get; set; }
        public string tsbCaseKind { get; set; }
        public string tsbPayeeNo { get; set; }
        public string tsbPayeeName { get; set; }
        public string tsbPayeeKind { get; set; }
    }
}

namespace tsbDecideDtlT.Interface.Service
{
    public interface ItsbDecideDtlService
    {
        void NewData(List<tsbDecideDtlDTO> list);
        IEnumerable<tsbDecideDtlDTO> SelectDataByKeys(int tsbApplySeq, int tsbApplyNo, int tsbYear, int tsbDecideSeq, int tsbDecideNo);
        void EditData(List<tsbDecideDtlDTO> list, int tsbApplySeq, int tsbApplyNo, int tsbYear, int tsbDecideSeq, int tsbDecideNo);
        void DeleteDataByKeys(int tsbApplySeq, int tsbApplyNo, int tsbYear, int tsbDecideSeq, int tsbDecideNo);
    }
}

namespace tsbDecideDtlT.Service
{
    public class tsbDecideDtlService : Interface.Service.ItsbDecideDtlService
    {
        /// <summary>
        /// The five key values given to this Crud must follow the declared order: year, application
        /// number, application line, decision line, decision number.
        /// </summary>
        public static readonly TableCrud<tsbDecideDtlDTO> Crud = new TableCrud<tsbDecideDtlDTO>("tsbDecideDtl", "tsbYear", "tsbApplyNo", "tsbApplySeq", "tsbDecideSeq", "tsbDecideNo");

        public void NewData(List<tsbDecideDtlDTO> list)
        {
            // Inserts each item separately, in list order.
            list.ForEach(x => Crud.Insert(x));
        }

        public IEnumerable<tsbDecideDtlDTO> SelectDataByKeys(int tsbApplySeq, int tsbApplyNo, int tsbYear, int tsbDecideSeq, int tsbDecideNo)
        {
            // The interface takes the application line first; here it moves to third place to
            // match the key order.
            return Crud.Select(tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideSeq, tsbDecideNo);
        }

        public void EditData(List<tsbDecideDtlDTO> list, int tsbApplySeq, int tsbApplyNo, int tsbYear, int tsbDecideSeq, int tsbDecideNo)
        {
            // Every item in the list is saved against the same five key values.
            list.ForEach(x => Crud.Save(x, tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideSeq, tsbDecideNo));
        }

        public void DeleteDataByKeys(int tsbApplySeq, int tsbApplyNo, int tsbYear, int tsbDecideSeq, int tsbDecideNo)
        {
            // Uses the same reordering as the other calls, so a delete reaches the row that a
            // select with the same arguments returns.
            Crud.Delete(tsbYear, tsbApplyNo, tsbApplySeq, tsbDecideSeq, tsbDecideNo);
        }
    }
}
