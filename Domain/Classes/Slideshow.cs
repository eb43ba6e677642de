using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// Dashboards shown in rotation, with a fixed number of seconds between them.
    /// </summary>
    public class Slideshow : Entity
    {
        /// <summary>
        /// Slideshow's company
        /// </summary>
        public Company Company { get; set; }

        /// <summary>
        /// Slideshow's name
        /// </summary>
        public string Nome { get; set; }

        /// <summary>
        /// Slideshow's description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Time between changes of dashboards selected.
        /// </summary>
        public int TimeBetweenSlidesInSeconds { get; set; }

        /// <summary>
        /// List of dashboards of the slideshow.
        /// </summary>
        public List<SlideshowDashboard> Dashboards { get; set; }

        /// <summary>
        /// Id of template
        /// </summary>
        public string TemplateId { get; set; }

        /// <summary>
        /// List of profiles that will be access the slideshow
        /// </summary>
        public List<SlideshowProfile> Profiles { get; set; }
    }
}
