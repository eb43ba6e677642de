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
            List<DashboardFiltersGroupDTO> filters = new List<DashboardFiltersGroupDTO>();

            var list = _slideshowRepository.SelectSlideshowFilters(companyId, id).ToList();
            foreach (var filter in list)
            {
                List<FilterPresentationDTO> presentationList = new List<FilterPresentationDTO>();
                if (filter.DataType.ToUpper() == "SUBSELECT")
                {
                    list.Where(c => c.Label == filter.Label && c.DataSourceId == filter.DataSourceId)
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

                    if (!filters.Exists(c => c.Label == filter.Label && c.DataSourceId == filter.DataSourceId))
                    {
                        filters.Add(new DashboardFiltersGroupDTO()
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
                    list.Where(c => c.Label == filter.Label && c.DataType == filter.DataType)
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

                    if (!filters.Exists(c => c.Label == filter.Label && c.DataType == filter.DataType))
                    {
                        filters.Add(new DashboardFiltersGroupDTO()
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

            return filters;
        }
    }
}
