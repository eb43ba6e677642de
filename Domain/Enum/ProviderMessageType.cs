/*
 * Lists the kinds of message outcome, each with a Description attribute that holds its display
 * text.
 */
using System.ComponentModel;

namespace Domain.Enum
{
    public enum ProviderMessageType
    {
        [Description("Sucess")]
        Sucess = 0,
        [Description("Warning")]
        Warning = 1,
        [Description("Error")]
        Error = 2
    }
}
