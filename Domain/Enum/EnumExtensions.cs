/*
 * Gives any enum value readable text through Humanizer's Humanize extension.
 */
using Humanizer;
using System;

namespace Domain.Enum
{
    public static class EnumExtensions
    {
        public static string EnumDescription(this System.Enum enumerador) => enumerador.Humanize();
        
    }
}
