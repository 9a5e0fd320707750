/*
 * Builds, once per enum type T, a table of its named members keyed by their int value, and answers
 * conversions between names, ints, nullable values and T from that table. The static constructor
 * fills the table on first use of Enum<T>. After that, each Parse, ParseN, ToInt and GetValues
 * call scans it linearly. A miss is detected because the default KeyValuePair returned by
 * FirstOrDefault carries a null EnumInfo; the caller's flag then decides between throwing
 * NotSupportedException and returning a fallback. The ParseN overloads turn null input straight
 * into null before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR.Helpers
{
    public static class Enum<T> where T : struct, Enum
    {
        /// <summary>
        /// Used only to name the enum in exception messages.
        /// </summary>
        private static Type _enumType;
        /// <summary>
        /// Keyed by the member's value cast to int, so T must have int as its underlying type. For
        /// byte, long or other underlying types the unboxing cast (int)(object) throws, and the
        /// static constructor fails.
        /// </summary>
        private static Dictionary<int, EnumInfo> _enumEntries;

        static Enum()
        {
            _enumType = typeof(T);
            var names = Enum.GetNames(_enumType);
            var count = names?.Length ?? 0;
            _enumEntries = new Dictionary<int, EnumInfo>(count);
            for (var i = 0; i < count; i++)
            {
                var name = names[i];
                var value = (T)Enum.Parse(_enumType, name);
                // Two names sharing one value, such as A = 1 next to B = 1, make Add throw on the
                // duplicate key, so Enum<T> cannot be initialised for such an enum.
                _enumEntries.Add((int)(object)value, new EnumInfo { Name = name, Value = value });
            }
        }

        /// <summary>
        /// Being a class, it lets a failed FirstOrDefault be recognised by the null Value of the
        /// default KeyValuePair.
        /// </summary>
        private class EnumInfo
        {
            public string Name { get; set; }
            public T Value { get; set; }
        }

        /// <summary>
        /// Matches names only, ordinally, and ignores case by default, so "red" finds Red while a
        /// numeric string such as "1" never matches. Null or unknown input gives
        /// defaultValueOnParseError unless throwExceptionIfNotParsable is set.
        /// </summary>
        public static T Parse(string value, bool throwExceptionIfNotParsable = false, bool ignoreCase = true, T defaultValueOnParseError = default(T))
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

            var enumEntry = _enumEntries.FirstOrDefault(keyValuePair => string.Equals(keyValuePair.Value.Name, value, comparison));

            if (enumEntry.Value == null)
            {
                if (throwExceptionIfNotParsable)
                    throw new NotSupportedException($"Value: {value} does not supported for ENUM with Type: {_enumType.AssemblyQualifiedName}");
                return defaultValueOnParseError;
            }
            return enumEntry.Value.Value;
        }

        /// <summary>
        /// An int without a named member counts as not parsable, e.g. 3 when only 1 and 2 are
        /// named.
        /// </summary>
        public static T Parse(int value, bool throwExceptionIfNotParsable = false, T defaultValueOnParseError = default(T))
        {
            var enumEntry = _enumEntries.FirstOrDefault(keyValuePair => keyValuePair.Key == value);

            if (enumEntry.Value == null)
            {
                if (throwExceptionIfNotParsable)
                    throw new NotSupportedException($"Value: {value} does not supported for ENUM with Type: {_enumType.AssemblyQualifiedName}");
                return defaultValueOnParseError;
            }
            return enumEntry.Value.Value;
        }

        /// <summary>
        /// Behaves like the string Parse, except that null input yields null instead of
        /// defaultValueOnParseError, and the fallback itself is null unless one is given.
        /// </summary>
        public static T? ParseN(string value, bool throwExceptionIfNotParsable = false, bool ignoreCase = true, T? defaultValueOnParseError = default(T?))
        {
            if (value == null)
            {
                return null;
            }

            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

            var enumEntry = _enumEntries.FirstOrDefault(keyValuePair => string.Equals(keyValuePair.Value.Name, value, comparison));

            if (enumEntry.Value == null)
            {
                if (throwExceptionIfNotParsable)
                    throw new NotSupportedException("Value: " + value + " does not supported for ENUM with Type: " + _enumType.AssemblyQualifiedName);
                return defaultValueOnParseError;
            }
            return enumEntry.Value.Value;
        }

        /// <summary>
        /// A missing value returns null without consulting throwExceptionIfNotParsable; otherwise
        /// this behaves like the int Parse with a nullable fallback.
        /// </summary>
        public static T? ParseN(int? value, bool throwExceptionIfNotParsable = false, T? defaultValueOnParseError = default(T?))
        {
            if (!value.HasValue)
            {
                return null;
            }

            var enumEntry = _enumEntries.FirstOrDefault(keyValuePair => keyValuePair.Key == value.Value);

            if (enumEntry.Value == null)
            {
                if (throwExceptionIfNotParsable)
                    throw new NotSupportedException($"Value: {value} does not supported for ENUM with Type: {_enumType.AssemblyQualifiedName}");
                return defaultValueOnParseError;
            }
            return enumEntry.Value.Value;
        }

        /// <summary>
        /// Dispatches on the runtime type. Only an exact string or int reaches a lookup; any other
        /// type, including a boxed T, long or short, throws NotSupportedException even when
        /// throwExceptionIfNotParsable is false.
        /// </summary>
        public static T? ParseN(object value, bool throwExceptionIfNotParsable = false, bool ignoreCase = true, T? defaultValueOnParseError = default(T?))
        {
            if (value == null)
            {
                return null;
            }

            var valueType = value.GetType();
            if (valueType == typeof(string))
            {
                return ParseN(value.ToString(), throwExceptionIfNotParsable, ignoreCase, defaultValueOnParseError);
            }

            if (valueType == typeof(int))
            {
                return ParseN(Convert.ToInt32(value), throwExceptionIfNotParsable, defaultValueOnParseError);
            }

            throw new NotSupportedException($"Value: {value} does not supported for ENUM with Type: {_enumType.AssemblyQualifiedName}");
        }

        /// <summary>
        /// Returns the key of the first entry whose Value equals value under boxed Equals. A value
        /// with no named member returns 0, the Key of the default KeyValuePair, which cannot be
        /// told apart from a member whose value is 0.
        /// </summary>
        public static int ToInt(T value)
        {
            var enumEntry = _enumEntries.FirstOrDefault(keyValuePair => Equals(keyValuePair.Value.Value, value));
            return enumEntry.Key;
        }

        public static int? ToNInt(T? value)
        {
            if (!value.HasValue)
            {
                return null;
            }
            return ToInt(value.Value);
        }

        /// <summary>
        /// Uses the enum's own ToString, so a named member gives its name and an unnamed value is
        /// formatted by Enum.ToString; null stays null.
        /// </summary>
        public static string ToString(T? value)
        {
            if (!value.HasValue)
            {
                return null;
            }
            return value.Value.ToString();
        }

        /// <summary>
        /// Builds a new list with one element per named member, so callers may change it without
        /// touching the table.
        /// </summary>
        public static IList<T> GetValues()
        {
            return _enumEntries.Values.Select(s => s.Value).ToList();
        }
    }

}
