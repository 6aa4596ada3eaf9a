/*
 * Converts integer-keyed dictionaries and int lists to and from the non-generic Hashtable and
 * ArrayList containers. Encoding turns dictionary keys and values into strings, and writes floats
 * in round-trip form under the invariant culture. Decoding reads every key and value through
 * ToString and then int.Parse or float.Parse, so it accepts both strings and boxed numbers, and a
 * non-numeric entry throws a FormatException. The void Decode overloads fill a collection the
 * caller supplies: the dictionary versions overwrite entries with the same key, and the list
 * version appends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace HeadMaster
{
    namespace Base
    {
        public class HashCodeTool
        {
            public static Hashtable Encode(Dictionary<int, int> dict)
            {
                Hashtable table = new Hashtable();
                foreach (KeyValuePair<int, int> pair in dict)
                {
                    table[pair.Key.ToString()] = pair.Value.ToString();
                }
                return table;
            }

            public static Hashtable Encode(Dictionary<int, float> dict)
            {
                Hashtable table = new Hashtable();
                foreach (KeyValuePair<int, float> pair in dict)
                {
                    // The "R" format keeps enough digits for float.Parse in the matching Decode to
                    // give back the same value. The invariant culture keeps the decimal point
                    // independent of the device locale, because Decode parses with the same
                    // culture.
                    table[pair.Key.ToString()] = pair.Value.ToString("R", CultureInfo.InvariantCulture);
                }
                return table;
            }

            public static ArrayList Encode(List<int> list)
            {
                ArrayList array = new ArrayList();
                foreach (int value in list)
                {
                    // Elements stay as boxed ints rather than strings, unlike the dictionary
                    // encoders. Decode(ArrayList) handles both forms because it goes through
                    // ToString.
                    array.Add(value);
                }
                return array;
            }

            public static Dictionary<int, int> Decode(Hashtable table)
            {
                Dictionary<int, int> dict = new Dictionary<int, int>();
                foreach (DictionaryEntry entry in table)
                {
                    dict[int.Parse(entry.Key.ToString())] = int.Parse(entry.Value.ToString());
                }
                return dict;
            }

            /// <summary>
            /// Entries already in dict are kept unless the table has the same key, in which case
            /// the table's value replaces them.
            /// </summary>
            public static void Decode(Hashtable table, Dictionary<int, int> dict)
            {
                foreach (DictionaryEntry entry in table)
                {
                    dict[int.Parse(entry.Key.ToString())] = int.Parse(entry.Value.ToString());
                }
            }

            public static void Decode(Hashtable table, Dictionary<int, float> dict)
            {
                foreach (DictionaryEntry entry in table)
                {
                    dict[int.Parse(entry.Key.ToString())] = float.Parse(entry.Value.ToString(), CultureInfo.InvariantCulture);
                }
            }

            public static List<int> Decode(ArrayList array)
            {
                List<int> list = new List<int>();
                foreach (object value in array)
                {
                    list.Add(int.Parse(value.ToString()));
                }
                return list;
            }

            /// <summary>
            /// Appends without clearing list first, so decoding into a list that already holds
            /// items adds to them, and decoding twice gives duplicates.
            /// </summary>
            public static void Decode(ArrayList array, List<int> list)
            {
                foreach (object value in array)
                {
                    list.Add(int.Parse(value.ToString()));
                }
            }
        }
    }
}
