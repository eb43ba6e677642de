/*
 * Holds an integer Id plus Name and Username strings, with no behaviour.
 */
namespace Domain.DTO
{
    public class QueryUsersDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Username { get; set; }
    }
}
