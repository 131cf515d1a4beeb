/*
 * Recursive-descent decoder in which every helper shares one index and one success flag, both
 * passed by reference. ParseValue picks a branch from the first non-white-space character and
 * recurses for object and array members. ParseString and SkipSeparator move the same index
 * forward. A failing helper sets success to false and the object and array loops stop on it.
 * Callers must check success, because a failed number still returns 0.
 */
using System.Collections;
using System.Globalization;
using System.Text;

namespace NorrozoEngine
{
    /// <summary>
    /// Decodes a JSON value: an object gives a Hashtable, an array an ArrayList, a string a
    /// string, a number a double, true/false a bool and null null. Text after a complete value
    /// is ignored.
    /// </summary>
    public static class JSON
    {
        public static object JsonDecode(string json, ref bool success)
        {
            int index = 0;
            // A null text fails at once, without parsing.
            success = json != null;
            return success ? ParseValue(json, ref index, ref success) : null;
        }

        private static object ParseValue(string json, ref int index, ref bool success)
        {
            SkipWhiteSpace(json, ref index);
            // Empty or all-white-space input, or a value missing after a colon or comma, fails
            // here.
            if (index >= json.Length)
            {
                success = false;
                return null;
            }

            char c = json[index];
            if (c == '{')
            {
                Hashtable table = new Hashtable();
                index++;
                while (success)
                {
                    SkipWhiteSpace(json, ref index);
                    if (index < json.Length && json[index] == '}')
                    {
                        index++;
                        return table;
                    }
                    // Member names must be quoted, so a bare name makes ParseString fail.
                    string name = ParseString(json, ref index, ref success);
                    SkipWhiteSpace(json, ref index);
                    if (!success || index >= json.Length || json[index++] != ':')
                    {
                        success = false;
                        return null;
                    }
                    // A repeated name keeps its last value, because the indexer overwrites.
                    table[name] = ParseValue(json, ref index, ref success);
                    // A trailing comma is accepted: in {"a":1,} the comma is taken, the loop sees
                    // } and returns the table. Arrays behave the same way.
                    SkipSeparator(json, ref index, '}', ref success);
                }
                return null;
            }
            if (c == '[')
            {
                ArrayList array = new ArrayList();
                index++;
                while (success)
                {
                    SkipWhiteSpace(json, ref index);
                    if (index < json.Length && json[index] == ']')
                    {
                        index++;
                        return array;
                    }
                    // A failing element still adds its null or 0 before the loop stops.
                    array.Add(ParseValue(json, ref index, ref success));
                    SkipSeparator(json, ref index, ']', ref success);
                }
                return null;
            }
            if (c == '"')
                return ParseString(json, ref index, ref success);
            // Words match case-sensitively, and the next character is not checked. At top level,
            // trueish gives true and leaves ish unread.
            foreach (string word in new string[] { "true", "false", "null" })
            {
                if (string.CompareOrdinal(json, index, word, 0, word.Length) == 0)
                {
                    index += word.Length;
                    return word == "null" ? null : (object)(word == "true");
                }
            }

            // Takes the longest run of sign, digit, dot and exponent characters and lets
            // double.TryParse judge it: 1e3 gives 1000, but 1-2 or an empty run fails and returns
            // 0.
            int start = index;
            while (index < json.Length && "+-0123456789.eE".IndexOf(json[index]) >= 0)
                index++;
            double number;
            success = double.TryParse(json.Substring(start, index - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            return number;
        }

        /// <summary>
        /// After a member: takes a ",", or leaves the closing character for the caller.
        /// </summary>
        private static void SkipSeparator(string json, ref int index, char close, ref bool success)
        {
            // Anything other than a comma or the closing character fails, including the end of the
            // text: {"a":1 "b":2} stops after 1.
            SkipWhiteSpace(json, ref index);
            if (index < json.Length && json[index] == ',')
                index++;
            else if (index >= json.Length || json[index] != close)
                success = false;
        }

        private static string ParseString(string json, ref int index, ref bool success)
        {
            StringBuilder sb = new StringBuilder();
            SkipWhiteSpace(json, ref index);
            if (index >= json.Length || json[index++] != '"')
            {
                success = false;
                return null;
            }

            while (index < json.Length)
            {
                char c = json[index++];
                if (c == '"')
                    return sb.ToString();
                // A backslash as the last character is kept as written. The loop then ends with no
                // closing quote and fails.
                if (c != '\\' || index >= json.Length)
                {
                    sb.Append(c);
                    continue;
                }

                c = json[index++];
                int unicode;
                if (c == 'b') sb.Append('\b');
                else if (c == 'f') sb.Append('\f');
                else if (c == 'n') sb.Append('\n');
                else if (c == 'r') sb.Append('\r');
                else if (c == 't') sb.Append('\t');
                else if (c == 'u' && index + 4 <= json.Length && int.TryParse(json.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out unicode))
                {
                    sb.Append((char)unicode);
                    index += 4;
                }
                else sb.Append(c);
            }

            // The text ended with no closing quote.
            success = false;
            return null;
        }

        private static void SkipWhiteSpace(string json, ref int index)
        {
            while (index < json.Length && char.IsWhiteSpace(json[index]))
                index++;
        }
    }
}
