/*
 * Outlay code DTO, interface and service over table codOutlayCode, keyed by codCodeVer then
 * oulOutlayCode. There is also a class that reads one code version's rows filtered by oulKind.
 * Each public method passes a fixed condition to one private query, which orders the rows by code.
 */
using System;
using System.Collections.Generic;
using MyLibrary;
using codOutlayCodeT.Domain.DTOs;

namespace codOutlayCodeT.Domain.DTOs
{
    [Serializable]
    public class codOutlayCodeDTO
    {
        public int codCodeVer { get; set; }
        public string oulOutlayCode { get; set; }
        public string oulOutlayName { get; set; }
        public string oulKind { get; set; }
        public int? oulLevel { get; set; }
        public int? oulLevelEnd { get; set; }
    }
}

namespace codOutlayCodeT.Interface.Service
{
    public interface IcodOutlayCodeService
    {
        IEnumerable<codOutlayCodeDTO> SelectAllData();
    }
}

namespace codOutlayCodeT.Service
{
    public class codOutlayCodeService : CrudService<codOutlayCodeDTO>, Interface.Service.IcodOutlayCodeService
    {
        public codOutlayCodeService() : base("codOutlayCode", "codCodeVer", "oulOutlayCode")
        {
        }
    }
}

namespace codOutlayCodeT.Biz
{
    public class codOutlayCodeTBase01
    {
        /// <summary>
        /// 用途別分類 1
        /// </summary>
        public System.Data.DataTable getOulayDataForKind1(int codCodeVer)
        {
            return getOulayData(codCodeVer, "oulKind = '1'");
        }

        /// <summary>
        /// 用途別分類 2
        /// </summary>
        public System.Data.DataTable getOulayDataForKind2(int codCodeVer)
        {
            return getOulayData(codCodeVer, "oulKind = '2'");
        }

        /// <summary>
        /// 分類 1、2 以外的用途別
        /// </summary>
        public System.Data.DataTable getOulayDataForKindNot12(int codCodeVer)
        {
            // NOT IN also leaves out rows whose oulKind is NULL.
            return getOulayData(codCodeVer, "oulKind NOT IN ('1', '2')");
        }

        /// <summary>
        /// 所有用途別
        /// </summary>
        public System.Data.DataTable getOulayDataForKindNotALL(int codCodeVer)
        {
            // "1 = 1" keeps every kind, including rows whose oulKind is NULL.
            return getOulayData(codCodeVer, "1 = 1");
        }

        private System.Data.DataTable getOulayData(int codCodeVer, string kindCondition)
        {
            // The condition text is joined into the SQL as is; only the four fixed literals above
            // reach it.
            return DataBaseExt.SelectQueryData("SELECT * FROM codOutlayCode WHERE codCodeVer = @codCodeVer AND " + kindCondition + " ORDER BY oulOutlayCode",
                new System.Data.SqlClient.SqlParameter("@codCodeVer", codCodeVer));
        }
    }
}
