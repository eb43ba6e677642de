/*
 * Names a source company and a target company, a data source id, and five flags. The flags choose
 * which of presentations, dashboards, slideshows, publish menus and notifications are copied to
 * the new company.
 */
namespace Domain.DTO
{
    public class CopyTemplateDTO
    {
        public int CompanyIdCopyFrom { get; set; }
        public int CompanyIdCopyTo { get; set; }
        public int DataSourceId { get; set; }
        public bool CopyPresentationToNewCompany { get; set; }
        public bool CopyDashboardToNewCompany { get; set; }
        public bool CopySlideshowToNewCompany { get; set; }
        public bool CopyPublishMenuToNewCompany { get; set; }
        public bool CopyNotificationToNewCompany { get; set; }
    }
}
