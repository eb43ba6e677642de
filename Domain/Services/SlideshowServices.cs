/*
 * Groups the filter rows of a slideshow so that each distinct filter appears once, with the list
 * of presentations that use it. GetFilters fetches the rows from the repository once. For every
 * row it rescans the whole list for rows sharing that row's key. Only the first row of each key
 * creates a group, so later rows of the same key rebuild a presentation list that is then dropped.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Domain.DTO;
using Domain.Enum;
using Domain.Interfaces;
using Domain.Notify;
using Domain.Classes;

namespace Domain.Services
{
    public class SlideshowServices: ISlideshowServices
    {
        private readonly ISlideshowRepository _slideshowRepository;

        public SlideshowServices(ISlideshowRepository slideshowRepository)
        {
            _slideshowRepository = slideshowRepository;
        }

        public List<DashboardFiltersGroupDTO> GetFilters(int companyId, int id)
        {
            List<DashboardFiltersGroupDTO> slideshowFiltersGroup = new List<DashboardFiltersGroupDTO>();

            // The rows are materialised once, so the nested Where scans below all work on the same
            // in-memory list.
            var filters = _slideshowRepository.SelectSlideshowFilters(companyId, id).ToList();
            foreach (var filter in filters)
            {
                List<FilterPresentationDTO> presentationList = new List<FilterPresentationDTO>();
                // SUBSELECT filters, matched in any letter case, are keyed by label and data
                // source; other types are keyed by label and data type. For example, two DATE rows
                // labelled "Period" from different data sources still merge into one group.
                if (filter.DataType.ToUpper() == "SUBSELECT")
                {
                    filters.Where(c => c.Label == filter.Label && c.DataSourceId == filter.DataSourceId)
                        .ToList()
                        .ForEach(c =>
                        {
                            presentationList.Add(new FilterPresentationDTO()
                            {
                                Id = c.PresentationId,
                                Name = c.PresentationName,
                                Description = c.PresentationDescription,
                                DataSourceId = c.DataSourceId
                            });
                        });

                    // Example: the rows (Label "Client", SUBSELECT, source 3, presentation 10) and
                    // (Label "Client", SUBSELECT, source 3, presentation 11) give one group with
                    // presentations 10 and 11. When the second row is reached it finds that group
                    // already present and adds nothing.
                    if (!slideshowFiltersGroup.Exists(c => c.Label == filter.Label && c.DataSourceId == filter.DataSourceId))
                    {
                        slideshowFiltersGroup.Add(new DashboardFiltersGroupDTO()
                        {
                            Label = filter.Label,
                            Alias = filter.Alias,
                            DataType = filter.DataType,
                            Presentations = presentationList,
                            DefaultValue = filter.DefaultValue,
                            DataSourceId= filter.DataSourceId,
                        });
                    }
                }
                else
                {
                    filters.Where(c => c.Label == filter.Label && c.DataType == filter.DataType)
                        .ToList()
                        .ForEach(c =>
                        {
                            presentationList.Add(new FilterPresentationDTO()
                            {
                                Id = c.PresentationId,
                                Name = c.PresentationName,
                                Description = c.PresentationDescription,
                                DataSourceId = c.DataSourceId
                            });
                        });

                    if (!slideshowFiltersGroup.Exists(c => c.Label == filter.Label && c.DataType == filter.DataType))
                    {
                        // Non-SUBSELECT groups leave DataSourceId unset, so it stays 0. Each
                        // FilterPresentationDTO in the list still carries its own source.
                        slideshowFiltersGroup.Add(new DashboardFiltersGroupDTO()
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

            return slideshowFiltersGroup;
        }
    }
}
