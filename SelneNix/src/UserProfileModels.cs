/*
 * Step action types and step statuses, each mapped to lower-case strings. Each enum's first member
 * has no string mapping and is its zero default, Undefined for actions and Unknown for statuses.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace SelneNix
{
    public enum PreventionSubjectStepActionType
    {
        Undefined,
        [EnumMember(Value = "button")]
        Button,
        [EnumMember(Value = "schedule_reminder")]
        ScheduleReminder,
    }

    public enum PreventionSubjectStepStatus
    {
        Unknown,
        [EnumMember(Value = "new")]
        New,
        [EnumMember(Value = "reminder")]
        Reminder,
        [EnumMember(Value = "skipped")]
        Skipped,
        [EnumMember(Value = "finished")]
        Finished
    }
}
