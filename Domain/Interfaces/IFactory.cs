/*
 * Declares a factory that returns the IProviderBuilder for a given provider id, so callers pick a
 * builder without naming its concrete type.
 */
namespace Domain.Interfaces
{
    public interface IFactory
    {
        IProviderBuilder GetProvider(int idProvider);
    }
}
