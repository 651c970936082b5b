/*
 * Enumerations for chat messages, question kinds, input formats, profile properties and question
 * actions. EnumMember values give the strings these members map to when serialized as text.
 * Members without one have no text mapping.
 */
using System.Reactive;
using Newtonsoft.Json;
using ReactiveUI;
using System.Runtime.Serialization;
using System;

namespace SelneNix
{
    /// <summary>
    /// None of these states has a string mapping; integer values follow declaration order, Received
    /// being 0 and Handled 5.
    /// </summary>
    public enum MessageState
    {
        Received,
        Shown,
        QuestionShown,
        Answered,
        AnswerShown,
        Handled
    }

    public enum MessageType
    {
        [EnumMember(Value = "message")]
        Message,
        [EnumMember(Value = "question")]
        Question,
        [EnumMember(Value = "event")]
        Event,
        [EnumMember(Value = "image")]
        Image
    }

    public enum QuestionType
    {
        /// <summary>
        /// Unknown carries no EnumMember value and is the zero default, so an unset question type
        /// reads as Unknown.
        /// </summary>
        Unknown,
        [EnumMember(Value = "choice")]
        Choice,
        [EnumMember(Value = "notification")]
        Notification,
        [EnumMember(Value = "text")]
        Text,
        [EnumMember(Value = "icon")]
        Icon,
        [EnumMember(Value = "action")]
        Action
    }

    public enum InputFormat
    {
        /// <summary>
        /// Disabled has no string mapping and is the zero default, so an unset format reads as
        /// Disabled.
        /// </summary>
        Disabled,
        [EnumMember(Value = "text")]
        Text,
        [EnumMember(Value = "number")]
        Number,
        [EnumMember(Value = "email")]
        Email,
        [EnumMember(Value = "phone")]
        Phone,
        [EnumMember(Value = "postal_code")]
        PostalCode,
    }

    /// <summary>
    /// FirstName, declared first, is the zero default here, since this enum has no unknown member.
    /// </summary>
    public enum ProfileProperty
    {
        [EnumMember(Value = "firstName")]
        FirstName,
        [EnumMember(Value = "email")]
        Email,
        [EnumMember(Value = "postalCode")]
        PostalCode,
        [EnumMember(Value = "newsletterOptIn")]
        NewsletterOptIn,
    }

    public enum QuestionAction
    {
        Unknown,
        [EnumMember(Value = "solution")]
        Solution,
        /// <summary>
        /// AnswerFailed has no string mapping, unlike Solution, so it has no text form.
        /// </summary>
        AnswerFailed
    }
}
