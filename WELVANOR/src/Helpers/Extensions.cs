/*
 * Adds helpers to string- and int-keyed dictionaries that report misses through an optional
 * LogHelper instead of throwing, plus a bounds-tolerant list read and a ForEach for any sequence.
 * With log left null, failures are silent and only the return value shows them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WELVANOR.Helpers
{
    static internal class Extensions
    {
        /// <summary>
        /// Returns false and keeps the existing value when key is already present. The log call
        /// uses the message-only Error overload, so the caller information it records points to
        /// this method.
        /// </summary>
        public static bool TryAdd<T>(this IDictionary<string, T> dictionary, string key, T value, LogHelper log = null)
        {
            if (!dictionary.ContainsKey(key))
            {
                dictionary.Add(key, value);
                return true;
            }
            else
            {
                log?.Error($"Object type: {value.GetType()} could not be added to collection: " +
                    $"{dictionary} because key: {key} already exist. \n object: {value}");
                return false;
            }
        }

        /// <summary>
        /// Replaces a value only when the key is present and holds a non-null value; a missing key
        /// or a stored null is logged and left alone. For a non-nullable value type T the null test
        /// never holds, so the indexer always runs and a missing key gets added.
        /// </summary>
        public static void TryAssignValue<T>(this IDictionary<string, T> dictionary, string key, T value, LogHelper log = null)
        {
            T val;
            dictionary.TryGetValue(key, out val);

            if (val == null)
            {
                log?.Error($"Object type: {value.GetType()} could not be assigned to collection: " +
                    $"{dictionary} because key: {key} is not exist. \n object:{value}");

            }
            else
            {
                dictionary[key] = value;
            }
        }

        /// <summary>
        /// A missing key and a key holding null both give default(T) after logging, so callers
        /// cannot tell them apart.
        /// </summary>
        public static T ValueOf<T>(this IDictionary<string, T> dictionary, string key, LogHelper log = null)
        {
            T item;
            dictionary.TryGetValue(key, out item);

            if (item == null)
            {
                log?.Error($"Object type: {typeof(T)} could not be found by key: {key} in the collection: {dictionary}");
                return default(T);
            }

            return item;
        }

        public static T ValueOf<T>(this IDictionary<int, T> dictionary, int key, LogHelper log = null)
        {
            T item;
            dictionary.TryGetValue(key, out item);

            if (item == null)
            {
                log?.Error($"Object type: {typeof(T)} could not be found by key: {key} in the collection: {dictionary}");
                return default(T);
            }

            return item;
        }

        /// <summary>
        /// Returns default(T) when index is at or past the end, e.g. index 3 on a three-item list.
        /// A negative index passes the check, and the indexer then throws.
        /// </summary>
        public static T ValueOf<T>(this IList<T> list, int index)
        {
            if(list.Count > index)
                return list[index];
            return default(T);
        }

        /// <summary>
        /// Runs action on the items in enumeration order; an exception from action stops the loop
        /// and propagates.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (T item in enumeration)
            {
                action(item);
            }
        }
    }
}
