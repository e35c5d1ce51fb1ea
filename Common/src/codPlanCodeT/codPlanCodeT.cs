/*
 * Plan code DTO, interface and service over table codPlanCode, keyed by plnPlanCode then
 * codCodeVer; SelectAllData orders rows by code and then version.
 */
using System;
using System.Collections.Generic;
using MyLibrary;
using codPlanCodeT.Domain.DTOs;

namespace codPlanCodeT.Domain.DTOs
{
    [Serializable]
    public class codPlanCodeDTO
    {
        public int codCodeVer { get; set; }
        public string plnPlanCode { get; set; }
        public string plnPlanName { get; set; }
        public int? plnLevel { get; set; }
        public int? plnLevelEnd { get; set; }
    }
}

namespace codPlanCodeT.Interface.Service
{
    public interface IcodPlanCodeService
    {
        IEnumerable<codPlanCodeDTO> SelectAllData();
        IEnumerable<codPlanCodeDTO> SelectDataByKeys(string plnPlanCode, int codCodeVer);
    }
}

namespace codPlanCodeT.Service
{
    public class codPlanCodeService : CrudService<codPlanCodeDTO>, Interface.Service.IcodPlanCodeService
    {
        public codPlanCodeService() : base("codPlanCode", "plnPlanCode", "codCodeVer")
        {
        }

        public IEnumerable<codPlanCodeDTO> SelectDataByKeys(string plnPlanCode, int codCodeVer)
        {
            // Values go in key order, code first, so both must match.
            return Crud.Select(plnPlanCode, codCodeVer);
        }
    }
}
