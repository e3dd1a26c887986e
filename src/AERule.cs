/*
 * A caravan equip rule with two filter roots, for the caravan (index 0) and per pawn (index 1),
 * plus quantity, maximum weight, days, route-days and process-last values, which are saved in
 * ExposeData and marked as exportable. DrawProperties edits these values and lets the user pick a
 * conform type. The conform type hides some fields, and CheckEdit reports whether the rule meets
 * it. The wizard constructor builds a rule from a WizChoice chain. Conform and the text caches are
 * neither saved nor copied, so each new or loaded rule starts at default(ConformType).
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RWASFilterLib;
using RWASWidgets;
using UnityEngine;
using Verse;

namespace RWAutoCaravanEquip
{
    public class AERule : BaseRule, IExposable
    {
        /// <summary>
        /// Keep the raw text typed into the quantity, weight and days boxes between frames.
        /// </summary>
        private string MWCache;
        private string DCache;
        private string QCache;

        [AutoSellExportableValue(SaveName = "MaxWeight", DefaultValue = 0)]
        private float MaxWeight_;
        public float MaxWeight => MaxWeight_;

        [AutoSellExportableValue(SaveName = "Days", DefaultValue = 0)]
        private int Days_;
        /// <summary>
        /// Quantity and Days are declared next to each other's fields, but each reads its own
        /// backing field.
        /// </summary>
        public int Quantity => Quant_;

        [AutoSellExportableValue(SaveName = "Quantity", DefaultValue = 0)]
        private int Quant_;
        public int Days => Days_;

        [AutoSellExportableValue(SaveName = "UseMapDays", DefaultValue = false)]
        private bool MapDays_;
        public bool UseMapDays => MapDays_;

        [AutoSellExportableValue(SaveName = "ProcessLast", DefaultValue = false)]
        private bool ProcessLast_;
        public bool ProcessLast => ProcessLast_;

        private ConformType Conform;

        /// <summary>
        /// The filter roots are deep-copied. Conform and the text caches are not carried over.
        /// </summary>
        public override IRule DeepCopy()
        {
            return new AERule()
            {
                Nodes_ = Nodes_.Select(el => el.DeepCopy()).ToList(),
                Active_ = Active_,
                RuleLabel = RuleLabel,
                MaxWeight_ = MaxWeight_,
                Days_ = Days_,
                Quant_ = Quant_,
                MapDays_ = MapDays_,
                ProcessLast_ = ProcessLast_
            };
        }

        /// <summary>
        /// Global and Late need a nonzero weight or quantity, with ProcessLast false for Global and
        /// true for Late. Per needs at least one filter or group in the per-pawn root, plus any of
        /// weight, quantity, days or route days. For example, Per with one filter and Days_ 3
        /// passes, while the same rule with all values at zero fails.
        /// </summary>
        public override bool CheckEdit()
        {
            switch (Conform)
            {
                case ConformType.FreeForm:
                    return true;
                case ConformType.Global:
                case ConformType.Late:
                    if (MaxWeight_ != 0f || Quant_ != 0)
                    {
                        if (Conform == ConformType.Late && ProcessLast_ == true
                            || Conform == ConformType.Global && ProcessLast_ == false)
                        {
                            return true;
                        }
                        else return false;
                    }
                    else return false;
                case ConformType.Per:
                    if (Nodes_[1].RootNode.Filters.Count + Nodes_[1].RootNode.Groups.Count > 0)
                    {
                        if (MaxWeight_ != 0f || Quant_ != 0 || Days_ != 0 || MapDays_)
                        {
                            return true;
                        }
                    }
                    return false;
                default:
                    return base.CheckEdit();
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref MaxWeight_, "MaxWeight", 0);
            Scribe_Values.Look(ref Days_, "Days", 0);
            Scribe_Values.Look(ref Quant_, "Quantity", 0);
            Scribe_Values.Look(ref MapDays_, "UseMapDays", false);
            Scribe_Values.Look(ref ProcessLast_, "ProcessLast", false);
            // After loading, a node list that is missing or does not have exactly two roots is
            // replaced by two empty roots, because other code indexes Nodes_[1] directly.
            if (Nodes_ == null || Nodes_.Count != 2)
            {
                Nodes_ = new List<RuleRoot>
                {
                    new RuleRoot("RWAutoSell.Caravan".Translate()),
                    new RuleRoot("RWAutoSell.App2Per".Translate())
                };
            }
        }

        public AERule()
        {
            Nodes_ = new List<RuleRoot>
            {
                new RuleRoot("RWAutoSell.Caravan".Translate()),
                new RuleRoot("RWAutoSell.App2Per".Translate())
            };
        }

        public AERule(WizChoice Choices)
        {
            Nodes_ = new List<RuleRoot>
            {
                new RuleRoot("RWAutoSell.Caravan".Translate()),
                new RuleRoot("RWAutoSell.App2Per".Translate())
            };
            CycleChoices(Choices);

            RuleLabel += WizUtility.DescGenString(Choices);
        }

        /// <summary>
        /// Applies one wizard level, then recurses into Parent, so ancestor values overwrite the
        /// child's values. Label fragments accumulate from the child up: a child quantity of 5 with
        /// a parent quantity of 10 sets Quant_ to 10 and appends "5 - 10 - ". Tags and TagValue are
        /// read as parallel lists, and a null value counts as 0.
        /// </summary>
        private void CycleChoices(WizChoice Choices)
        {
            // A copy of the filter container is added to whichever root FilterRoot names, so the
            // wizard can target either the caravan or the per-pawn root.
            if (Choices.Filter != "" && Choices.FilterContainer != null)
            {
                Nodes_[Choices.FilterRoot].RootNode.Filters.Add(Choices.FilterContainer.DeepCopy());
            }

            if (Choices.GenerationLabel != "")
            {
                RuleLabel = Choices.GenerationLabel + " " + RuleLabel;
            }

            if (Choices.Tags.Count() > 0)
            {
                for (int i = 0; i < Choices.Tags.Count(); i++)
                {
                    switch (Choices.Tags[i])
                    {
                        case "Quantity":
                            int quant = 0;
                            if (Choices.TagValue[i] != null)
                            {
                                // The cast unboxes the value, so the stored object must be a boxed
                                // int; the Weight branch likewise needs a boxed float.
                                quant = (int)Choices.TagValue[i];
                            }
                            Quant_ = quant;
                            RuleLabel += $"{Quant_} - ";
                            break;
                        case "Weight":
                            var weight = 0f;
                            if (Choices.TagValue[i] != null)
                            {
                                weight = (float)Choices.TagValue[i];
                            }
                            MaxWeight_ = weight;
                            RuleLabel += $"{MaxWeight_.ToStringMass()} - ";
                            break;
                        case "Route":
                            MapDays_ = true;
                            RuleLabel += "RWAutoSell.RouteDays".Translate() + " - ";
                            break;
                        case "Late":
                            ProcessLast_ = true;
                            break;
                    }
                }
            }

            if (Choices.Parent != null)
            {
                CycleChoices(Choices.Parent);
            }
        }

        public override void DrawProperties(Rect inrect)
        {
            base.DrawProperties(inrect);

            var rect = new Rect(
                    inrect.x + Mathf.Floor(inrect.width / 2),
                    inrect.y,
                    Mathf.Floor(inrect.width / 2),
                    30f);

            Text.Anchor = TextAnchor.MiddleRight;

            string type;
            // The rule is labelled global when its per-pawn root has no filters or groups, or when
            // it is processed last; otherwise it is labelled per pawn.
            if (Nodes_[1].RootNode.Groups.Count + Nodes_[1].RootNode.Filters.Count == 0 || ProcessLast_)
            {
                type = "RWAutoSell.AETGlob".Translate();
            }
            else
            {
                type = "RWAutoSell.AETPer".Translate();
            }
            Widgets.Label(rect, "RWAutoSell.AEType".Translate(type));
            GenUI.ResetLabelAlign();

            var valueTable = new ASTable(new Rect(inrect.x, inrect.y + 30f, inrect.width, 60f), 5, 2, 5f, 5f);

            ASWidgets.AlignedTextBox(valueTable.GetRectangle(0, 0), "RWAutoSell.Quantity".Translate(), ref Quant_, ref QCache, minValue: 0);
            ASWidgets.AlignedTextBox(valueTable.GetRectangle(1, 0), "RWAutoSell.MaxWeight".Translate(), ref MaxWeight_, ref MWCache, minValue: 0);
            // Days and route days are editable only in FreeForm and Per. ProcessLast can be
            // toggled only in FreeForm, because Global and Late force it when chosen.
            if (Conform == ConformType.FreeForm || Conform == ConformType.Per)
            {
                ASWidgets.AlignedTextBox(valueTable.GetRectangle(2, 0), "RWAutoSell.Days".Translate(), ref Days_, ref DCache, minValue: 0);
                Widgets.CheckboxLabeled(valueTable.GetRectangle(3, 0), "RWAutoSell.RouteDays".Translate(), ref MapDays_);
            }
            if (Conform == ConformType.FreeForm)
            {
                Widgets.CheckboxLabeled(valueTable.GetRectangle(4, 0), "RWAutoSell.ProcessLast".Translate(), ref ProcessLast_);
            }

            if (Widgets.ButtonText(valueTable.GetRectangle(0, 1), "RWAutoSell.AEConformType".Translate(), true, false, true))
            {
                var list = new List<FloatMenuOption>();
                list.Add(new FloatMenuOption(
                    "RWAutoSell.AEComformFreeForm".Translate(), delegate { Conform = ConformType.FreeForm; }));
                list.Add(new FloatMenuOption(
                    "RWAutoSell.AEComformGlobal".Translate(), delegate { NodeWipe(); ProcessLast_ = false; Conform = ConformType.Global; }));
                list.Add(new FloatMenuOption(
                    "RWAutoSell.AEComformPer".Translate(), delegate { Conform = ConformType.Per; }));
                list.Add(new FloatMenuOption(
                    "RWAutoSell.AEComformLate".Translate(), delegate { NodeWipe(); ProcessLast_ = true; Conform = ConformType.Late; }));

                Find.WindowStack.Add(new FloatMenu(list));
            }

            if (Conform != ConformType.FreeForm)
            {
                var type2 = string.Empty;
                switch (Conform)
                {
                    case ConformType.Global:
                        type2 = "RWAutoSell.AEComformGlobal".Translate();
                        break;
                    case ConformType.Per:
                        type2 = "RWAutoSell.AEComformPer".Translate();
                        break;
                    case ConformType.Late:
                        type2 = "RWAutoSell.AEComformLate".Translate();
                        break;
                }

                // The conformance label appears only in the non-FreeForm modes and is recomputed
                // every frame from CheckEdit.
                if (CheckEdit())
                {
                    Widgets.Label(valueTable.GetRectangle(1, 1, 3), "RWAutoSell.AEComform".Translate(type2));
                }
                else
                {
                    Widgets.Label(valueTable.GetRectangle(1, 1, 3), "RWAutoSell.AENotComform".Translate(type2));
                }
                
            }
        }

        /// <summary>
        /// Clears days, the route flag and every filter and group in the per-pawn root, then calls
        /// SortFromRoot on the emptied root.
        /// </summary>
        private void NodeWipe()
        {
            Days_ = 0;
            MapDays_ = false;
            Nodes_[1].RootNode.Groups.Clear();
            Nodes_[1].RootNode.Filters.Clear();
            Nodes_[1].RootNode.SortFromRoot();
        }
    }
}
