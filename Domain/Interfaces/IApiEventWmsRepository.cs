/*
 * Declares adding a WMS API event for a company and deleting one by company and API name.
 */
using Domain.Classes;
using System.Threading.Tasks;

namespace Domain.Interfaces
{
    public interface IApiEventWmsRepository
    {
        Task<ApiEventWms> Add(ApiEventWms api, Company company);
        Task<bool> Delete(Company company, string apiName);
    }
}
