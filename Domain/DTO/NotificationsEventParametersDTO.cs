/*
 * Describes a notification event for one company: its event type, the parameters to fill in and
 * the entities to notify.
 */
using System.Collections.Generic;

namespace Domain.DTO
{
    public class NotificationsEventParametersDTO
    {
        public string EventType { get; set; }
        public int CompanyId { get; set; }
        public List<NotificationsEventParameterDTO> Parameters { get; set; }
        public List<NotificationsEventEntityDTO> Entities { get; set; }
    }
}
