using System.Collections.Generic;
using System.Linq;
using RWASFilterLib;

namespace RWAutoCaravanEquip
{
    public static class PresetUtility
    {
        //Returns the prefixes in front of the first ':' of the rule's text, split by ';' or ','.
        public static List<string> ParsePrefixes(IRule Rule)
        {
            // A colon at index 0 gives no prefixes. Split keeps empty and untrimmed parts, so
            // "a;;b:" yields an empty middle entry.
            string text = Rule.ToString().ToLowerInvariant();
            int index = text.IndexOf(':');
            List<string> prefixes = new List<string>();
            if (index != -1 && index != 0)
            {
                string[] parts = text.Substring(0, index).Split(new char[] { ';', ',' });
                prefixes.AddRange(parts);
            }
            return prefixes;
        }

        //Returns the rule's text after the first ':', or the whole text if there is none.
        public static string AfterPrefix(IRule Rule)
        {
            string text = Rule.ToString().ToLowerInvariant();
            int index = text.IndexOf(':');
            // Text with no colon is returned whole, and text ending in a colon gives an empty
            // string; for example "x;y:boots" gives "boots".
            if (index != -1)
            {
                index++;
                if (index >= text.Count())
                    return string.Empty;
                return text.Substring(index);
            }
            return text;
        }
    }
}
