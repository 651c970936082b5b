/*
 * Turns JSON strings or integers into enum values, and is more forgiving than the base
 * StringEnumConverter. ReadJson first unwraps a nullable target and then picks a path by token
 * type. Strings are matched by name, case-insensitively, after underscores and hyphens are
 * removed. Integers go through Enum.ToObject. Any failure ends in the catch block, which returns
 * the enum's zero value or throws, depending on FallbackToDefault.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SelneNix
{
    public class FlexibleStringEnumConverter : StringEnumConverter
    {
        /// <summary>
        /// When true, any conversion failure returns the enum's zero value instead of throwing.
        /// </summary>
        protected readonly bool FallbackToDefault;

        /// <summary>
        /// With no arguments, the converter falls back to the default value rather than throwing.
        /// </summary>
        public FlexibleStringEnumConverter()
        {
            FallbackToDefault = true;
        }

        public FlexibleStringEnumConverter(bool fallbackToDefault)
        {
            FallbackToDefault = fallbackToDefault;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null stays null for a nullable enum.
            if (reader.TokenType == JsonToken.Null && Nullable.GetUnderlyingType(objectType) != null)
                return null;

            // Parsing needs the plain enum type, so an invalid value for a nullable enum gives its
            // zero value and not null.
            objectType = Nullable.GetUnderlyingType(objectType) ?? objectType;

            try
            {
                switch (reader.TokenType)
                {
                    case JsonToken.Integer:
                        {
                            // This exception is caught below too, so with fallback on, a
                            // disallowed integer still gives the zero value.
                            if (!AllowIntegerValues)
                                throw new JsonSerializationException(string.Format("Integer value {0} is not allowed.", reader.Value));

                            // Enum.ToObject does not check that the number is a defined member, so
                            // any integer is accepted.
                            return Enum.ToObject(objectType, reader.Value);
                        }
                    case JsonToken.String:
                        {
                            string s = reader.Value.ToString();
                            // With the separators removed, "first_name" or "first-name" becomes
                            // "firstname", which matches a member FirstName once case is ignored.
                            s = s.Replace("_", "");
                            s = s.Replace("-", "");

                            return Enum.Parse(objectType, s, true);
                        }
                    default:
                        // Other tokens, and null for a non-nullable enum, give the enum's zero
                        // value; reference types give null.
                        return objectType.GetTypeInfo().IsValueType
                            ? Activator.CreateInstance(objectType)
                            : null;
                }
            }
            catch (Exception)
            {
                if (FallbackToDefault)
                    return Activator.CreateInstance(objectType);
                else
                    throw new JsonSerializationException(string.Format("Error converting value {0} to type '{1}'.", reader.Value, objectType));
            }
        }
    }
}
