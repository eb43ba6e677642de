/*
 * Packs a filter's alias and value into one "alias:value" string, and later splits that string
 * back into Key and Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Domain.DTO
{
    public class NotificationQueryFilterDTO
    {
        public string Value { get; set; }
        public string Key { get; set; }
        public void ConvertToQueryFilterModel()
        {
            // Splits at the first colon only, so "status:a:b" gives Key "status" and Value "a:b".
            // A Value without any colon has no values[1], so the next lines throw.
            var values = Value.Split(':', 2);
            Key = values[0];
            Value = values[1];
        }
        
        public static List<NotificationQueryFilterDTO> TransformFromOriginalObject(List<OriginalObjectDTO> originalList)
        {
            return originalList.Select(obj => new NotificationQueryFilterDTO { Value = $"{obj.Alias}:{obj.Value}" }).ToList();
        }
    }
}
