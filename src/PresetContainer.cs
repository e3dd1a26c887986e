/*
 * A saved preset that decides which rules of a map component are active. Activate sets each rule's
 * Active flag to the result of ValidRule, so every rule is switched on or off and none keeps its
 * old state. ValidRule compares the rule's lowercased text, split by PresetUtility, with
 * SearchData in exact-name, prefix or contains mode. ExposeData saves and loads the description,
 * the mode, the named flag and the search strings.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RWASFilterLib;
using Verse;

namespace RWAutoCaravanEquip
{
    public class PresetContainer : IExposable
    {
        public List<string> SearchData = new List<string>();
        public string Desc = null;
        public PresetSearchType searchType = PresetSearchType.ExactNamed;
        public bool NamedDefault = false;

        public void ExposeData()
        {
            // A preset saved without a description loads with an empty string instead of null.
            Scribe_Values.Look(ref Desc, "Desc", string.Empty);
            Scribe_Values.Look(ref searchType, "SearchMode");
            Scribe_Values.Look(ref NamedDefault, "NamedMode");
            Scribe_Collections.Look(ref SearchData, "Data", LookMode.Value);
        }

        public void Activate<T>(BaseRuledMapComp<T> comp) where T : IRule
        {
            foreach (T Rule in comp.Rules)
            {
                if (ValidRule(Rule))
                {
                    Rule.Active = true;
                }
                else
                {
                    Rule.Active = false;
                }
            }
        }

        public bool ValidRule(IRule Rule)
        {
            // desc is the lowercased text after the rule's first ':', or the whole lowercased text
            // when the rule has no ':'.
            string desc = PresetUtility.AfterPrefix(Rule);
            if (searchType == PresetSearchType.ExactNamed)
            {
                // The XOR with the negated flag inverts the match when NamedDefault is false: the
                // list then holds the rules to switch off. Names are lowercased to match the
                // lowercased rule text.
                if (SearchData.Any(x => x.ToLowerInvariant() == desc) ^ !NamedDefault)
                    return true;
            }
            else
            {
                // Only SearchData[0] is used. For example, rule text "food;meds:rice" gives the
                // prefixes "food" and "meds", so a search of "Meds" matches after lowercasing and
                // trimming.
                if (searchType == PresetSearchType.Prefix)
                {
                    List<string> prefixs = PresetUtility.ParsePrefixes(Rule);
                    // An empty list gets one empty entry added. This changes the preset itself,
                    // and the entry is saved with it.
                    if (SearchData.Count() == 0)
                        SearchData.Add("");
                    string findprefixof = SearchData[0].ToLowerInvariant().Trim();

                    //means we have a prefix in find but the rule has no prefixes, because of below.
                    if (prefixs.Count() == 0 && findprefixof != "")
                        return false;

                    // An empty prefix search accepts every rule.
                    if (findprefixof == "")
                        return true;

                    if (prefixs.Count > 0)
                    {
                        if (prefixs.Any(x => x.ToLowerInvariant().Trim() == findprefixof))
                            return true;
                        else return false;
                    }
                }
                else
                {
                    // Unlike prefix mode, an empty search here matches no rule, so every rule is
                    // switched off.
                    if (searchType == PresetSearchType.Contains)
                    {
                        string search = "";
                        if (SearchData != null)
                            if (SearchData.Count() > 0)
                                search = SearchData[0].ToLowerInvariant().Trim();

                        if (search != "")
                            if (desc.Contains(search))
                                return true;

                        return false;
                    }
                }
            }
            // Also reached by an exact-name search that fails and by any other search mode.
            return false;
        }

        public override string ToString()
        {
            return Desc;
        }
    }
}
