/*
 * Abstract base class that gives every derived domain class an integer identifier.
 */
namespace Domain.Classes
{
    public abstract class Entity
    {
        protected Entity()
        { }

        /// <summary>
        /// Entity identifier.
        /// </summary>
        public int Id { get; set; }
    }
}
