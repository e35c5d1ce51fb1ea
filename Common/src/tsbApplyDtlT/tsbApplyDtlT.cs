/*
 * Data layer for tsbApplyDtl, the detail lines of an application, keyed by year, application
 * number and line sequence. A serializable DTO mirrors the columns, and the service writes lists
 * of DTOs through one shared static TableCrud. The Biz class reads every line of one application
 * through that same instance, and the DAT class forwards DataTable mapping to DataToEntity.ToList.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MyLibrary;
using tsbApplyDtlT.Domain.DTOs;

namespace tsbApplyDtlT.Domain.DTOs
{
    /// <summary>
    /// 會簽明細檔
    /// </summary>
    [Serializable]
    public class tsbApplyDtlDTO
    {
        public int tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
        public int tsbApplySeq { get; set; }
        public int? tsbBgtYear { get; set; }
        public int? tsbBgtMonth { get; set; }
        public int? tsbOutlayYear { get; set; }
        public string tsbOutlayCode { get; set; }
        public string tsbPlanCode { get; set; }
        public string tsbBgtSourceCode { get; set; }
        public string tsbAccKind { get; set; }
        public string tsbBgtDepCode { get; set; }
        public string tsbBizCode { get; set; }
        public decimal? tsbMoney { get; set; }
        public decimal? tsbMoney1 { get; set; }
        public string tsbMemo { get; set; }
        public string tsbMemOfLegislative { get; set; }
    }
}

namespace tsbApplyDtlT.Interface.Service
{
    public interface ItsbApplyDtlService
    {
        void NewData(List<tsbApplyDtlDTO> list);
        void EditData(List<tsbApplyDtlDTO> list, int tsbApplyNo, int tsbYear, int tsbApplySeq);
        void DeleteDataByKeys(int tsbApplyNo, int tsbYear, int tsbApplySeq);
    }
}

namespace tsbApplyDtlT.Service
{
    public class tsbApplyDtlService : Interface.Service.ItsbApplyDtlService
    {
        /// <summary>
        /// Key values handed to this Crud must follow the declared order, year then number then
        /// sequence, whatever order the callers' parameters use.
        /// </summary>
        public static readonly TableCrud<tsbApplyDtlDTO> Crud = new TableCrud<tsbApplyDtlDTO>("tsbApplyDtl", "tsbYear", "tsbApplyNo", "tsbApplySeq");

        public void NewData(List<tsbApplyDtlDTO> list)
        {
            // Each item is inserted on its own, in list order; an empty list writes nothing.
            list.ForEach(x => Crud.Insert(x));
        }

        public void EditData(List<tsbApplyDtlDTO> list, int tsbApplyNo, int tsbYear, int tsbApplySeq)
        {
            // Every item is saved against the same three key values, which are reordered here from
            // the parameter order (number, year, sequence) to the key order.
            list.ForEach(x => Crud.Save(x, tsbYear, tsbApplyNo, tsbApplySeq));
        }

        public void DeleteDataByKeys(int tsbApplyNo, int tsbYear, int tsbApplySeq)
        {
            Crud.Delete(tsbYear, tsbApplyNo, tsbApplySeq);
        }
    }
}

namespace tsbApplyDtlT.Biz
{
    public class tsbApplyDtlTBase01
    {
        public DataTable getApplyDtlDataByYearAndNo(int tsbYear, int tsbApplyNo)
        {
            // Passes only the first two key values, year then number, to SelectTable.
            return Service.tsbApplyDtlService.Crud.SelectTable(tsbYear, tsbApplyNo);
        }
    }
}

namespace tsbApplyDtlT.DAT
{
    public static class tsbApplyDtlT02
    {
        public static List<T> ToList<T>(DataTable dt) where T : new()
        {
            return shareFunction01.DataToEntity.ToList<T>(dt);
        }
    }
}
