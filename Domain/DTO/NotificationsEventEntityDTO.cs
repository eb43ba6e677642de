/*
 * Pairs an entity type with its email recipients string.
 */
namespace Domain.DTO
{
    public class NotificationsEventEntityDTO
    {
        public string Type { get; set; }
        public string Emails { get; set; }
    }
}
