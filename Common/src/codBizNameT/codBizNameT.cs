/*
 * Business-name code DTO, interface and service over table codBizName, keyed by codCodeVer then
 * BizCode, so SelectAllData returns rows ordered by version and then by code.
 */
using System;
using System.Collections.Generic;
using MyLibrary;
using codBizNameT.Domain.DTOs;

namespace codBizNameT.Domain.DTOs
{
    [Serializable]
    public class codBizNameDTO
    {
        public int codCodeVer { get; set; }
        public string BizCode { get; set; }
        public string BizName { get; set; }
    }
}

namespace codBizNameT.Interface.Service
{
    public interface IcodBizNameService
    {
        IEnumerable<codBizNameDTO> SelectAllData();
    }
}

namespace codBizNameT.Service
{
    public class codBizNameService : CrudService<codBizNameDTO>, Interface.Service.IcodBizNameService
    {
        public codBizNameService() : base("codBizName", "codCodeVer", "BizCode")
        {
        }
    }
}
