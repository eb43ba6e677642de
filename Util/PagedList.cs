/*
 * Pairs a non-generic list of records with a separate total count.
 */
using System.Collections;

namespace Util
{
    public class PagedList
    {
        public IList Records { get; set; }
        public int TotalRecords { get; set; }
    }
}
