/*
 * Reasons for removing a solution, mapped to the upper-case strings shown; Implemented is the zero
 * default.
 */
using Newtonsoft.Json;

namespace SelneNix
{
    public enum SolutionRemoveReason
    {
        [System.Runtime.Serialization.EnumMember(Value = "IMPLEMENTED")]
        Implemented,
        [System.Runtime.Serialization.EnumMember(Value = "NOT_INTERESTED")] 
        NotInterested
    }
}
