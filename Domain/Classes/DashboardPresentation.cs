namespace Domain.Classes
{
    /// <summary>
    /// Places one presentation on a dashboard grid: X and Y give the position, Cols and Rows the
    /// size.
    /// </summary>
    public class DashboardPresentation : Entity
    {
        /// <summary>
        /// Presentation that will ba added in dashboard
        /// </summary>
        public Presentation Presentation { get; set; }

        /// <summary>
        /// Size of column
        /// </summary>
        public int Cols { get; set; }

        /// <summary>
        /// Size of rows
        /// </summary>
        public int Rows { get; set; }

        /// <summary>
        /// Position of presentation in x
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// Position of presentation in Y
        /// </summary>
        public int Y { get; set; }
    }
}
