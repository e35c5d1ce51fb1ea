/*
 * Account-kind code DTO, its service interface and a service that reads table codAccKindName
 * through CrudService; SelectAllData returns every row ordered by accKind, and each DTO property
 * name must match a column.
 */
using System;
using System.Collections.Generic;
using MyLibrary;
using codAccKindNameT.Domain.DTOs;

namespace codAccKindNameT.Domain.DTOs
{
    [Serializable]
    public class codAccKindNameDTO
    {
        public string accKind { get; set; }
        public string accKindName { get; set; }
    }
}

namespace codAccKindNameT.Interface.Service
{
    public interface IcodAccKindNameService
    {
        IEnumerable<codAccKindNameDTO> SelectAllData();
    }
}

namespace codAccKindNameT.Service
{
    public class codAccKindNameService : CrudService<codAccKindNameDTO>, Interface.Service.IcodAccKindNameService
    {
        public codAccKindNameService() : base("codAccKindName", "accKind")
        {
        }
    }
}
