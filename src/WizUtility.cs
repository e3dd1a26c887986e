/*
 * Builds the wizard's choice tree and describes it. GetWizardTree reads About/ASWizLayout.xml from
 * the mod's folder. GetChoices then recursively turns each Choice element into a WizChoice with a
 * texture, a translated tooltip and label, an optional filter with preset data, and tags.
 * DescGenString and GetConcatedToolTips walk from a node up through Parent to the root, gathering
 * filter summaries and tooltips. FilterString turns a filter's raw data strings into readable
 * labels for three filter types it knows by type name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RWASFilterLib;
using UnityEngine;
using Verse;
using System.Xml;
using System.Xml.Linq;

namespace RWAutoCaravanEquip
{
    public static class WizUtility
    {
        //Trawls the tree for filters. Returns string.Empty if no choice has a filter.
        public static string DescGenString(WizChoice Choice)
        {
            // Two separate walks from the node up to the root. The first gathers filters whose
            // FilterRoot is 0, and the second those whose FilterRoot is 1. Each is appended from
            // the node outward. For example, a leaf with FilterRoot 1 under a parent with
            // FilterRoot 0 puts the parent's text in Value and the leaf's text in Perlab.
            WizChoice GenerationCntChoice = Choice;
            WizChoice PerLabCntChoice = Choice;

            string Value = "";
            string Perlab = "";
            while (true)
            {
                Value += FilterString(GenerationCntChoice, 0);
                if (GenerationCntChoice.Parent == null)
                    break;
                else
                    GenerationCntChoice = GenerationCntChoice.Parent;
            }
            while (true)
            {
                Perlab += FilterString(PerLabCntChoice, 1);
                if (PerLabCntChoice.Parent == null)
                    break;
                else
                    PerLabCntChoice = PerLabCntChoice.Parent;
            }
            string Final = Value;
            // The root-1 text is added only when non-empty, wrapped in the translated WizPerLab
            // phrase.
            if (Perlab != "")
                Final += "RWAEquip.WizPerLab".Translate(Perlab);

            return Final;
        }

        //Returns string with filter if filter is instantiated. Returns string.Empty otherwise.
        //Root 0 = Generation, 1 = PerLab
        public static string FilterString(WizChoice Choice, int root = 0)
        {
            string Value = "";
            // A filter with no data adds nothing at all, not even its label.
            if (Choice.Filter != "" && Choice.FilterRoot == root)
            {
                FilterContainer FC = Choice.FilterContainer;
                if (FC.HasFilter && FC.FilterData.Count() > 0)
                {
                    Value += FC.GetFilter.Label;

                    string FilterData = "";

                    foreach (string data in FC.FilterData)
                    {
                        // The first readable entry gets no separator. An entry that resolves to
                        // nothing leaves comma as "" or ", " and is skipped at the end, so unknown
                        // defs leave no stray separators.
                        string comma = "";
                        if (FilterData != "")
                            comma = ", ";
                        // The branch is chosen by the filter's full type name. Any other type has
                        // no readable entries, so it shows only its label with no brackets.
                        switch (FC.GetFilter.GetType().FullName)
                        {
                            case "RWAutoSell.Filters.FilterPawnKind":
                                if (data == "any.hmd")
                                    comma += "RWAutoSell.FilterRaceHumi".Translate();
                                else
                                {
                                    if (data == "any.anm")
                                        comma += "RWAutoSell.FilterRaceAnm".Translate();
                                    else
                                    {
                                        if (data == "any.mch")
                                            comma += "RWAutoSell.FilterRaceMech".Translate();
                                        else
                                        {
                                            // Data starting with "pkd." holds a PawnKindDef name
                                            // after the prefix. A name that no longer resolves
                                            // adds nothing.
                                            if (data.Substring(0, 4) == "pkd.")
                                            {
                                                PawnKindDef PKD = DefDatabase<PawnKindDef>.GetNamedSilentFail(data.Substring(4));
                                                if (PKD != null)
                                                    comma += PKD.LabelCap;
                                            }
                                        }
                                    }
                                }
                                break;
                            case "RWAutoSell.Filters.FilterNamed":
                                // Only the text after the first tab is shown. Data without a tab
                                // adds nothing.
                                if (data.Contains('\t'))
                                    comma += data.Substring(data.IndexOf('\t') + 1);
                                break;
                            case "RWAutoSell.Filters.FilterCat":
                                // The first four characters are a kind prefix. "cat." names a
                                // category, shown through the translated FilterStuffAny phrase,
                                // and "thg." names a ThingDef. The result reads as Label(first,
                                // second).
                                string val = data.Substring(4);
                                if (data.Substring(0, 4) == "cat.")
                                {
                                    ThingCategoryDef tcd = DefDatabase<ThingCategoryDef>.GetNamedSilentFail(val);
                                    if (tcd != null)
                                        comma += "RWAutoSell.FilterStuffAny".Translate(tcd.LabelCap);
                                }
                                else
                                {
                                    if (data.Substring(0, 4) == "thg.")
                                    {
                                        ThingDef td = DefDatabase<ThingDef>.GetNamedSilentFail(val);
                                        if (td != null)
                                            comma += td.LabelCap;
                                    }
                                }
                                break;
                        }
                        if (comma != ", " && comma != "")
                            FilterData += comma;
                    }
                    if (FilterData != "")
                        Value += "(" + FilterData + ")";
                }
            }
            return Value;
        }

        /// <summary>
        /// Recursive from the node up. Each level puts its own tooltip in front of the text from
        /// below, so the result reads from the root down to the current choice. For example, leaf
        /// "L" under parent "P" gives "P", then "L", each on its own line with blank lines between.
        /// Every level adds one newline even when its tooltip is empty.
        /// </summary>
        public static string GetConcatedToolTips(WizChoice Choice, string concated = "")
        {
            string conc = "";
            if (Choice.ToolTip != "")
                conc = Choice.ToolTip + Environment.NewLine;

            conc += concated + Environment.NewLine;
            if (Choice.Parent != null)
                conc = GetConcatedToolTips(Choice.Parent, conc);

            return conc;
        }

        //Creates a wizard tree from an XML file. Returns WizChoice which is the root node of the construct.
        public static WizChoice GetWizardTree()
        {
            WizChoice Root = new WizChoice();

            // If the About folder, the layout file or its Root element is missing, the root is
            // returned with no choices.
            string path = Path.Combine(LoadedModManager.GetMod<AEMod>().Content.RootDir, "About");
            if (Directory.Exists(path))
            {
                path = Path.Combine(path, "ASWizLayout.xml");
                if (File.Exists(path))
                {
                    XDocument Doc = XDocument.Load(path);
                    XElement RootElement = Doc.Element("Root");
                    if (RootElement != null)
                    {
                        Root.Choices = GetChoices(RootElement);
                    }
                }
            }
            Root.UpdateChildren(); //Needed to set up parents.

            return Root;
        }

        private static List<WizChoice> GetChoices(XElement Choices)
        {
            List<WizChoice> _choices = new List<WizChoice>();

            // A self-closing element gives an empty list, which makes that choice a leaf.
            if (Choices.IsEmpty)
                return _choices;
            
            IEnumerable<XElement> ChoiceElements = Choices.Elements("Choice");

            foreach (var Choice in ChoiceElements)
            {
                WizChoice NewWizChoice = new WizChoice();

                XElement texture = Choice.Element("Texture");
                if (texture != null)
                    NewWizChoice.Texture = ContentFinder<Texture2D>.Get(texture.Value);
                
                XElement tooltip = Choice.Element("Desc");
                if (tooltip != null)
                    NewWizChoice.ToolTip = tooltip.Value.Translate();
                
                XElement genlabel = Choice.Element("Label");
                if (genlabel != null)
                    NewWizChoice.GenerationLabel = genlabel.Value.Translate();
                
                XElement fil = Choice.Element("Filter");
                if (fil != null)
                {
                    NewWizChoice.Filter = fil.Value;
                    // The filter is looked up by name in the ASLibMod singleton, and a fresh
                    // container is built for that filter's type.
                    NewWizChoice.FilterContainer = new FilterContainer(ASLibMod.GetSingleton.GetFilter(NewWizChoice.Filter).GetType());
                    XElement filroot = Choice.Element("FilterRoot");
                    if (filroot != null)
                        NewWizChoice.FilterRoot = XmlConvert.ToInt32(filroot.Value);
                    XElement filterData = Choice.Element("FilterData");
                    if (filterData != null)
                    {
                        if (!filterData.IsEmpty)
                        {
                            IEnumerable<XElement> dataElements = filterData.Elements("Data");
                            foreach (var dat in dataElements)
                            {
                                // Each data value goes both to the choice and to its container, so
                                // the two lists start equal.
                                NewWizChoice.FilterData.Add(dat.Value);
                                NewWizChoice.FilterContainer.FilterData.Add(dat.Value);
                            }
                        }
                    }
                }
                
                XElement tags = Choice.Element("Tags");
                if (tags != null)
                {
                    if (!tags.IsEmpty)
                    {
                        List<string> _tags = new List<string>();
                        // One empty cache string and one null value are added per tag, so
                        // CacheTags and TagValue stay index-aligned with Tags, as DrawTags
                        // requires.
                        NewWizChoice.CacheTags = new List<string>();
                        IEnumerable<XElement> iTags = tags.Elements("Tag");
                        foreach (var tag in iTags)
                        {
                            _tags.Add(tag.Value);
                            NewWizChoice.CacheTags.Add("");
                            NewWizChoice.TagValue.Add(null);
                        }
                        NewWizChoice.Tags = _tags;
                    }
                }
                
                XElement choices = Choice.Element("Choices");
                if (choices != null)
                    NewWizChoice.Choices = GetChoices(choices);

                _choices.Add(NewWizChoice);
            }
            return _choices;
        }
    }
}
