/*
 * Department code DTO, interface and service over table codDepartName, keyed by dptCode; it can
 * read all rows or only those with one code.
 */
using System;
using System.Collections.Generic;
using MyLibrary;
using codDepartNameT.Domain.DTOs;

namespace codDepartNameT.Domain.DTOs
{
    [Serializable]
    public class codDepartNameDTO
    {
        public string dptCode { get; set; }
        public string dptName { get; set; }
    }
}

namespace codDepartNameT.Interface.Service
{
    public interface IcodDepartNameService
    {
        IEnumerable<codDepartNameDTO> SelectAllData();
        IEnumerable<codDepartNameDTO> SelectDataByKeys(string dptCode);
    }
}

namespace codDepartNameT.Service
{
    public class codDepartNameService : CrudService<codDepartNameDTO>, Interface.Service.IcodDepartNameService
    {
        public codDepartNameService() : base("codDepartName", "dptCode")
        {
        }

        public IEnumerable<codDepartNameDTO> SelectDataByKeys(string dptCode)
        {
            // Returns every row with that code; a null code is sent as NULL, and "dptCode = NULL"
            // matches no row.
            return Crud.Select(dptCode);
        }
    }
}
