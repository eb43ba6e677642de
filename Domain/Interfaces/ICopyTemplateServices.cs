/*
 * Declares one asynchronous operation that copies the data described by a CopyTemplateDTO to a new
 * company and returns a bool.
 */
using Domain.DTO;

namespace Domain.Interfaces
{
    public interface ICopyTemplateServices
    {
        Task<bool> CopyDataToNewCompany(CopyTemplateDTO dtoToTransferData);
    }
}
