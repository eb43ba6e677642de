/*
 * Declares asynchronous operations to add, update and look up by id a company's query cost limit
 * settings.
 */
using Domain.Classes;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Domain.Interfaces
{
    public interface IAICompanyExtensionRepository
    {
        Task<AICompanyExtension> Add(AICompanyExtension company);
        Task<AICompanyExtension> Update(AICompanyExtension company);
        Task<AICompanyExtension> SelectForId(int id);
    }
}
