/*
 * Declares an empty class with no members in the domain namespace.
 */
namespace Domain.Classes
{
    public class SubMenuItem
    {
    }
}
