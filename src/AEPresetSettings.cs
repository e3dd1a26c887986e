/*
 * A window for creating, deleting, describing and activating the presets stored in a map's
 * AEMapComp. The left list box mirrors MapComp.Presets. Picking a preset fills a split box with
 * rule labels, putting the rules that preset matches on the selected side. Changing the search
 * type or text calls OnClick again to rebuild that split box. For ExactNamed presets, moving rules
 * between the sides rewrites the preset's SearchData. The Activate button applies the current
 * preset to the map's rules.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Verse;
using UnityEngine;
using RWASWidgets;
using RWASFilterLib;

namespace RWAutoCaravanEquip
{
    public class AEPresetSettings : Window
    {
        /// <summary>
        /// The preset being edited; while it is null, the editor half of the window is not drawn.
        /// </summary>
        private PresetContainer current = null;

        private readonly AEMapComp MapComp;

        private readonly Map map;

        private ASChangeBox<PresetContainer> PresetBox = new ASChangeBox<PresetContainer>(25f, 4f, false, false, true, true);

        /// <summary>
        /// Lists rule labels: the first side is active or matching, the second inactive or not
        /// matching.
        /// </summary>
        private ASSplitBox<string> currentdata;

        public AEPresetSettings(Map map)
        {
            absorbInputAroundWindow = true;
            forcePause = true;

            MapComp = map.GetComponent<AEMapComp>();
            if (MapComp.Presets != null && MapComp.Presets.Count() > 0)
            {
                PresetBox.AddRange(MapComp.Presets);
            }
            PresetBox.OnPostRightClick += OnPtRtClick;
            PresetBox.OnClick += OnClick;
            currentdata = new ASSplitBox<string>(25f, 4f, false, false, "RWAEquip.Active".Translate(), "RWAEquip.InActive".Translate());
            // With no presets, the split box shows rules by their Active flag; otherwise it stays
            // empty until a preset is clicked.
            if (PresetBox.Count() == 0)
            {
                foreach(var rule in MapComp.Rules)
                {
                    if (rule.Active == true)
                    {
                        currentdata.AddSelected(rule.ToString());
                    }
                    else
                    {
                        currentdata.Add(rule.ToString());
                    }
                }
            }
            currentdata.OnChange += CurrentDataChanged;

            this.map = map;
        }

        /// <summary>
        /// Index -1 means nothing is selected, so only current is cleared. Otherwise the split box
        /// is rebuilt from scratch using ValidRule, and every editor control relies on this
        /// rebuild.
        /// </summary>
        private void OnClick(IGUIList<PresetContainer> sender, GUIListEventArgs e)
        {
            if (e.index != -1)
            {
                current = sender[e.index].Item;
                currentdata.Clear();
                foreach(var rule in MapComp.Rules)
                {
                    if (current.ValidRule(rule))
                    {
                        currentdata.AddSelected(rule.ToString());
                    }
                    else
                    {
                        currentdata.Add(rule.ToString());
                    }
                }
            }
            else
            {
                current = null;
            }
        }

        /// <summary>
        /// The rest of the window calls this only while current is set. For ExactNamed, SearchData
        /// becomes the selected labels when NamedDefault is true and the unselected labels when it
        /// is false. For Prefix and Contains, the list is rebuilt from ValidRule, which undoes any
        /// manual move because those types are driven by the search text alone.
        /// </summary>
        private void CurrentDataChanged(ASMultiBox<string> Side, bool ToSelected)
        {
            if (current.searchType == PresetSearchType.ExactNamed)
            {
                current.SearchData.Clear();
                if (current.NamedDefault == true)
                {
                    current.SearchData.AddRange(currentdata.GetSelectedItems);
                }
                else
                {
                    current.SearchData.AddRange(currentdata.GetUnSelectedItems);
                }
            }
            else
            {
                currentdata.Clear();
                foreach (var rule in MapComp.Rules)
                {
                    if (current.ValidRule(rule))
                    {
                        currentdata.AddSelected(rule.ToString());
                    }
                    else
                    {
                        currentdata.Add(rule.ToString());
                    }
                }
            }
        }

        public override Vector2 InitialSize => new Vector2(700f, 600f);

        /// <summary>
        /// Index -1 clears current. Any other index moves the list selection to the clicked slot.
        /// </summary>
        private void OnPtRtClick(IGUIList<PresetContainer> sender, GUIListEventArgs e)
        {
            if (e.index != -1)
            {
                // Right-clicking an empty slot creates a preset in it, and in the same slot of the
                // saved list, and makes it current.
                if (sender[e.index].Item == null)
                {
                    sender[e.index].Item = new PresetContainer();
                    current = MapComp.Presets[e.index] = sender[e.index].Item;
                }
                sender.ChangeSelected(e.index);
            }
            else
            {
                current = null;
            }
        }


        /// <summary>
        /// Lays out a three-row table: row 0 holds the preset list with its button strip, and rows
        /// 1–2 hold the editor, 30 pixels shorter to leave space for the bottom Close and Activate
        /// buttons.
        /// </summary>
        public override void DoWindowContents(Rect inRect)
        {
            var table = new ASTable(new Rect(inRect.x, inRect.y + 10f, inRect.width, inRect.height - 30f), 3, 1, 4f,4f);

            var r1 = table.GetRectangle(0, 0);
            var r2 = table.GetRectangle(1, 0, 2);
            r2.height -= 30f;
            Rect r3, r4;
            table.SplitRectangle(r2, 90, out r3, out r4);

            Widgets.DrawBox(r1);

            var rleft = r1.TopPartPixels(30f);
            // Leaves 35 pixels at the top of the box: 30 for the New and Delete buttons and 5 of
            // gap.
            var rright = r1.BottomPartPixels(r1.height - 35f);

            var table2 = new ASTable(new Rect(inRect.x, r4.yMax, inRect.width, 30f), 2, 1, 0, 0, fallBackSize: false);

            // The new preset is appended to both lists, so their positions stay aligned. The count
            // taken before Add is the new item's index, for example 3 when three presets already
            // exist.
            if (Widgets.ButtonText(rleft.LeftHalf(), "RWAEquip.NewPreset".Translate(), true, false, true))
            {
                var newpres = new PresetContainer();
                MapComp.Presets.Add(newpres);
                var index = PresetBox.Count();
                PresetBox.Add(newpres);
                PresetBox.ChangeSelected(index);
                current = newpres;
            }

            // Delete is drawn only while a preset is selected. It removes the preset by reference
            // from the saved list and by index from the box, then clears the selection.
            if (PresetBox.GetSelectedIndex != -1 && Widgets.ButtonText(rleft.RightHalf(), "Delete".Translate(), true, false, true))
            {
                MapComp.Presets.Remove(PresetBox.GetSelected);
                PresetBox.RemoveAt(PresetBox.GetSelectedIndex);
                PresetBox.ChangeSelected(-1);
                current = null;
            }

            PresetBox.DrawListBox(rright);

            if (current != null)
            {
                var tr1 = new Rect(r3.x, r3.y, r2.width - 10f, 30f);

                // Each frame, the typed description is written to both the preset's Desc and its
                // list label, so the list shows edits immediately.
                PresetBox[PresetBox.GetSelectedIndex].label = PresetBox.GetSelected.Desc =
                    ASWidgets.AlignedTextBox(tr1, "RWAutoSell.RuleDesc".Translate(), PresetBox.GetSelected.Desc);

                var tr2 = new Rect(r3.x, tr1.yMax, r2.width, 30f);
                var type = new ASTable(tr2, 3, 1, 0f, 0f, false);
                Widgets.DrawHighlightIfMouseover(type.GetRectangle(0, 0));
                Widgets.DrawHighlightIfMouseover(type.GetRectangle(1, 0));
                Widgets.DrawHighlightIfMouseover(type.GetRectangle(2, 0));
                // Each radio button acts only when the type really changes. It then calls OnClick
                // with the current preset's index to rebuild the rule list for the new matching
                // mode.
                if (Widgets.RadioButtonLabeled(type.GetRectangle(0, 0), "RWAEquip.Select".Translate(), current.searchType == PresetSearchType.ExactNamed))
                {
                    if (current.searchType != PresetSearchType.ExactNamed)
                    {
                        current.searchType = PresetSearchType.ExactNamed;
                        OnClick(PresetBox, new GUIListEventArgs(PresetBox.GetItemIndex(current), ""));
                    }
                }
                if (Widgets.RadioButtonLabeled(type.GetRectangle(1, 0), "RWAEquip.Prefix".Translate(), current.searchType == PresetSearchType.Prefix))
                {
                    if (current.searchType != PresetSearchType.Prefix)
                    {
                        current.searchType = PresetSearchType.Prefix;
                        OnClick(PresetBox, new GUIListEventArgs(PresetBox.GetItemIndex(current), ""));
                    }
                }
                if (Widgets.RadioButtonLabeled(type.GetRectangle(2, 0), "RWAEquip.Contains".Translate(), current.searchType == PresetSearchType.Contains))
                {
                    if (current.searchType != PresetSearchType.Contains)
                    {
                        current.searchType = PresetSearchType.Contains;
                        OnClick(PresetBox, new GUIListEventArgs(PresetBox.GetItemIndex(current), ""));
                    }
                }

                var tr3 = new Rect(tr2.x, tr2.yMax, tr2.width, 30f);

                // Prefix and Contains use only SearchData[0]. An empty list first gets one empty
                // string so the index is valid, and any text change rebuilds the rule list.
                if (current.searchType == PresetSearchType.Contains || current.searchType == PresetSearchType.Prefix)
                {
                    if (current.SearchData.Count() == 0)
                    {
                        current.SearchData = new List<string> { "" };
                    }

                    var curdata = Widgets.TextField(tr3, current.SearchData[0]);
                    if (current.SearchData[0] != curdata)
                    {
                        current.SearchData[0] = curdata;
                        OnClick(PresetBox, new GUIListEventArgs(PresetBox.GetItemIndex(current), ""));
                    }
                }
                else
                {
                    // For ExactNamed, flipping NamedDefault calls CurrentDataChanged, so
                    // SearchData is rewritten from the other side of the split box.
                    var cur = current.NamedDefault;

                    Widgets.CheckboxLabeled(tr3, "RWAEquip.Default".Translate(), ref current.NamedDefault);

                    if (cur != current.NamedDefault)
                    {
                        CurrentDataChanged(null, true);
                    }
                }

                currentdata.DrawListBox(r4);

                GUI.color = Color.white;

                if (Widgets.ButtonText(table2.GetRectangle(1, 0), "RWAEquip.Activate".Translate(), true, false, true))
                {
                    // Applies the preset to the map's AERule list.
                    current.Activate<AERule>(MapComp);
                }
            }

            if (Widgets.ButtonText(table2.GetRectangle(0, 0), "Close".Translate(), true, false, true))
            {
                this.Close(true);
            }
        }
    }
}
