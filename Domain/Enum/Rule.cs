/*
 * Serializable enumeration of the four permission actions: create, update, delete and read.
 */
namespace Domain.Enum
{
    [System.Serializable]
    public enum Rule
    {
        Create = 0,
        Update = 1,
        Delete = 2,
        Read = 3
    }
}
