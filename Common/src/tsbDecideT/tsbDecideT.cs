/*
 * Data layer for tsbDecide, the decision header of an application. A serializable DTO mirrors the
 * columns. The service writes one DTO per call rather than a list and routes every call through a
 * shared static TableCrud keyed by application number, year and decision number.
 */
using System;
using System.Collections.Generic;
using MyLibrary;
using tsbDecideT.Domain.DTOs;

namespace tsbDecideT.Domain.DTOs
{
    /// <summary>
    /// 決行檔
    /// </summary>
    [Serializable]
    public class tsbDecideDTO
    {
        public int tsbYear { get; set; }
        public int tsbApplyNo { get; set; }
        public int tsbDecideNo { get; set; }
        public DateTime? tsbDecideDate { get; set; }
        public string tsbMarkUnitNo { get; set; }
        public string tsbMarkUserNo { get; set; }
        public string tsbWorkUnitNo { get; set; }
        public string tsbWorkUserNo { get; set; }
        public decimal? tsbMoney { get; set; }
        public string tsbMemo { get; set; }
        public string tsbDecideFlag { get; set; }
        public string tsbPassFlag { get; set; }
        public DateTime? tsbPassDTime { get; set; }
        public string tsbPassUser { get; set; }
        public DateTime? tsbCreateDTime { get; set; }
        public string tsbCreateUser { get; set; }
        public DateTime? tsbModifyDTime { get; set; }
        public string tsbModifyUser { get; set; }
    }
}

namespace tsbDecideT.Interface.Service
{
    public interface ItsbDecideService
    {
        void NewData(tsbDecideDTO model);
        IEnumerable<tsbDecideDTO> SelectDataByKeys(int tsbApplyNo, int tsbYear, int tsbDecideNo);
        void EditData(tsbDecideDTO model, int tsbApplyNo, int tsbYear, int tsbDecideNo);
        void DeleteDataByKeys(int tsbApplyNo, int tsbYear, int tsbDecideNo);
    }
}

namespace tsbDecideT.Service
{
    public class tsbDecideService : Interface.Service.ItsbDecideService
    {
        /// <summary>
        /// Unlike the other tables, this key order puts the application number before the year, and
        /// every call below passes its arguments in that same order.
        /// </summary>
        public static readonly TableCrud<tsbDecideDTO> Crud = new TableCrud<tsbDecideDTO>("tsbDecide", "tsbApplyNo", "tsbYear", "tsbDecideNo");

        public void NewData(tsbDecideDTO model)
        {
            // Writes a single row; this table has no list form of insert.
            Crud.Insert(model);
        }

        public IEnumerable<tsbDecideDTO> SelectDataByKeys(int tsbApplyNo, int tsbYear, int tsbDecideNo)
        {
            return Crud.Select(tsbApplyNo, tsbYear, tsbDecideNo);
        }

        public void EditData(tsbDecideDTO model, int tsbApplyNo, int tsbYear, int tsbDecideNo)
        {
            // Saves the model against the three key values, given in key order.
            Crud.Save(model, tsbApplyNo, tsbYear, tsbDecideNo);
        }

        public void DeleteDataByKeys(int tsbApplyNo, int tsbYear, int tsbDecideNo)
        {
            Crud.Delete(tsbApplyNo, tsbYear, tsbDecideNo);
        }
    }
}
