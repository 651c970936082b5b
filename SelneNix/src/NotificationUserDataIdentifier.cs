/*
 * Kinds of notification payload; Unknown, which has no string mapping, is the zero default.
 */
using System.Runtime.Serialization;

namespace SelneNix
{
    public enum NotificationUserDataIdentifier
    {
        Unknown,
        [EnumMember(Value = "prevention_subject_step_reminder")] PreventionSubjectStepReminder,
        [EnumMember(Value = "prevention_tool")] PreventionTool
    }
}
