/*
 * Reads typed values out of JSON tokens by key and turns absent or malformed fields into
 * ParseError with a readable message. Every getter names the field in its message by errInfo, or
 * by the key when errInfo is null, so callers can report "info.name not present" instead of a bare
 * key. Objects, arrays and dates are either required or return null. The scalar getters are
 * required unless given a fallback.
 */
using System;
using Newtonsoft.Json.Linq;

namespace LanroZo.Json {

    class JsonParser {
        /// <summary>
        /// Thrown for the absence and wrong-shape failures detected here; failures of the scalar
        /// casts below are not wrapped into this type.
        /// </summary>
        public class ParseError : Exception {
            public ParseError(string message) : base(message) { }
        }

        public static JObject GetObject(JToken json, string key, string errInfo = null, bool required = true) {
            if (errInfo == null)
                errInfo = key;
            if (json[key] != null) {
                // A present value of the wrong type is "not valid" even when the field is
                // optional, so optional only tolerates absence.
                if (json[key] is JObject)
                    return (JObject)json[key];
                else
                    throw new ParseError(errInfo + " not valid");
            } else if (required)
                throw new ParseError(errInfo + " not present");
            return null;
        }

        public static JArray GetArray(JToken json, string key, string errInfo = null, bool required = true) {
            if (errInfo == null)
                errInfo = key;
            if (json[key] != null) {
                if (json[key] is JArray)
                    return (JArray)json[key];
                else
                    throw new ParseError(errInfo + " not valid");
            } else if (required)
                throw new ParseError(errInfo + " not present");
            return null;
        }

        public static string GetString(JToken json, string key, string errInfo = null, string fallback = null) {
            if (errInfo == null)
                errInfo = key;
            // A null fallback means the string is required; pass "" to make it optional.
            if (json[key] != null)
                return (string)json[key];
            else if (fallback != null)
                return fallback;
            else
                throw new ParseError(errInfo + " not present");
        }

        public static ushort GetUShort(JToken json, string key, string errInfo = null, ushort? fallback = null) {
            if (errInfo == null)
                errInfo = key;
            if (json[key] != null)
                return (ushort)json[key];
            else if (fallback.HasValue)
                return fallback.Value;
            else
                throw new ParseError(errInfo + " not present");
        }

        public static uint GetUInt(JToken json, string key, string errInfo = null, uint? fallback = null) {
            if (errInfo == null)
                errInfo = key;
            // The cast is not guarded, so a present but unconvertible value throws from the cast
            // itself rather than as ParseError.
            if (json[key] != null)
                return (uint)json[key];
            else if (fallback.HasValue)
                return fallback.Value;
            else
                throw new ParseError(errInfo + " not present");
        }

        public static int GetInt(JToken json, string key, string errInfo = null, int? fallback = null) {
            if (errInfo == null)
                errInfo = key;
            if (json[key] != null)
                return (int)json[key];
            else if (fallback.HasValue)
                return fallback.Value;
            else
                throw new ParseError(errInfo + " not present");
        }

        public static bool GetBool(JToken json, string key, string errInfo = null, bool? fallback = null) {
            if (errInfo == null)
                errInfo = key;
            if (json[key] != null)
                return (bool)json[key];
            else if (fallback.HasValue)
                return fallback.Value;
            else
                throw new ParseError(errInfo + " not present");
        }

        public static DateTime? GetDate(JToken json, string key, string errInfo = null, bool required=true) {
            if (errInfo == null)
                errInfo = key;
            if (json[key] != null) {
                // Parsing follows DateTime.Parse with its culture-dependent rules; any failure,
                // including the string cast, becomes "not valid".
                try { return DateTime.Parse((string)json[key]); }
                catch { throw new ParseError(errInfo + " not valid"); }
            } else if (required)
                throw new ParseError(errInfo + " not present");
            // Reached only when the key is absent and required is false.
            return null;
        }
    }

}
