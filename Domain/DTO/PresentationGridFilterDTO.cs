/*
 * Criteria for filtering a presentation grid; IsActiveQueryStatus is nullable, so the query status
 * criterion can be left unset.
 */
using System.Collections.Generic;

namespace Domain.DTO
{
    public class PresentationGridFilterDTO
    {
        public string PresentationName { get; set; }
        public int DataSourceId { get; set; }
        public int QueryId { get; set; }
        public bool? IsActiveQueryStatus { get; set; }
        public string[] Tags { get; set; }
        public List<string> PresentationTypes { get; set; }
    }
}
