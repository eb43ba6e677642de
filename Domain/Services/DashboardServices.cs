/*
 * Groups a dashboard's filter rows into one entry per filter, and each entry lists the
 * presentations that use that filter. GetFilters loads the rows for a company and dashboard id
 * from the repository. For every row it gathers all rows that share the row's key into a
 * presentation list, and it adds a group only the first time that key is seen. Subselect filters
 * are keyed by label and data source, and all other filters by label and data type.
 */
using Domain.DTO;
using Domain.Interfaces;
using System.Linq;

namespace Domain.Services
{
    public class DashboardServices : IDashboardServices
    {
        private readonly IDashboardRepository _dashboardRepository;
        public DashboardServices(IDashboardRepository dashboardRepository)
        {
            _dashboardRepository = dashboardRepository;
        }
        /// <summary>
        /// The rows are scanned once for each row, so a key with n rows builds the same
        /// presentation list n times. Only the list built for the first row of a key is kept, and
        /// that first row also supplies the group's Alias and DefaultValue.
        /// </summary>
        public List<DashboardFiltersGroupDTO> GetFilters(int companyId, int id)
        {
            List<DashboardFiltersGroupDTO> dashboardFiltersGroup = new();
            var filters = _dashboardRepository.SelectPresentationFilters(companyId, id).ToList();
            foreach (FilterAndPresentationDTO filter in filters)
            {
                List<FilterPresentationDTO> presentationList = new();
                // The check ignores case, so both subselect and SUBSELECT take this branch.
                // Example: rows (Client, source 5), (Client, source 5) and (Client, source 7) give
                // two groups, and the first group has two presentations.
                if (filter.DataType.ToUpper() == "SUBSELECT")
                {
                    filters.Where(c => c.Label == filter.Label && c.DataSourceId == filter.DataSourceId).ToList().ForEach(c =>
                    {
                        presentationList.Add(new FilterPresentationDTO
                        {
                            Id = c.PresentationId,
                            Name = c.PresentationName,
                            Description = c.PresentationDescription,
                            DataSourceId = c.DataSourceId
                        });
                    });
                    if (!dashboardFiltersGroup.Exists(c => c.Label == filter.Label && c.DataSourceId == filter.DataSourceId))
                    {
                        dashboardFiltersGroup.Add(new DashboardFiltersGroupDTO
                        {
                            Label = filter.Label,
                            Alias = filter.Alias,
                            DataType = filter.DataType,
                            Presentations = presentationList,
                            DefaultValue = filter.DefaultValue,
                            DataSourceId = filter.DataSourceId
                        });
                    }
                }
                else
                {
                    filters.Where(c => c.Label == filter.Label && c.DataType == filter.DataType).ToList().ForEach(c =>
                    {
                        presentationList.Add(new FilterPresentationDTO
                        {
                            Id = c.PresentationId,
                            Name = c.PresentationName,
                            Description = c.PresentationDescription,
                            DataSourceId = c.DataSourceId
                        });
                    });
                    // Groups from this branch leave DataSourceId unset, because rows from
                    // different data sources with the same label and type fall into one group.
                    if (!dashboardFiltersGroup.Exists(c => c.Label == filter.Label && c.DataType == filter.DataType))
                    {
                        dashboardFiltersGroup.Add(new DashboardFiltersGroupDTO
                        {
                            Label = filter.Label,
                            Alias = filter.Alias,
                            DataType = filter.DataType,
                            DefaultValue = filter.DefaultValue,
                            Presentations = presentationList,
                        });
                    }

                }

            }
            return dashboardFiltersGroup;
        }
    }
}
