/*
 * Budget-origin code DTO, interface and service over table codBgtOrigin; SelectAllData returns
 * every row ordered by orgCode, and property names serve as column names.
 */
using System;
using System.Collections.Generic;
using MyLibrary;
using codBgtOriginT.Domain.DTOs;

namespace codBgtOriginT.Domain.DTOs
{
    [Serializable]
    public class codBgtOriginDTO
    {
        public string orgCode { get; set; }
        public string orgName { get; set; }
    }
}

namespace codBgtOriginT.Interface.Service
{
    public interface IcodBgtOriginService
    {
        IEnumerable<codBgtOriginDTO> SelectAllData();
    }
}

namespace codBgtOriginT.Service
{
    public class codBgtOriginService : CrudService<codBgtOriginDTO>, Interface.Service.IcodBgtOriginService
    {
        public codBgtOriginService() : base("codBgtOrigin", "orgCode")
        {
        }
    }
}
