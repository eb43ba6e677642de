/*
 * Declares an asynchronous lookup of every DashboardPresentation linked to one presentation id.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IDashboardPresentationRepository
    {
        Task<IEnumerable<DashboardPresentation>> SelectAllByPresentation(int presentationId);
    }
}
