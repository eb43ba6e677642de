/*
 * Adds one boolean, HasExternalDependency, to everything Query already carries.
 */
using Domain.Classes;

namespace Domain.DTO
{
    public class QueryGridDomainDTO : Query
    {
        public bool HasExternalDependency { get; set; }
    }
}
