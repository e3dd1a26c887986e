/*
 * An apparel filter for pawns: a transferable matches only when the pawn wears every apparel def
 * named in the data. While rendering it shows three stacked lists: body-part groups, apparel
 * covering the selected group, and the apparel chosen so far. Each pick narrows the other lists to
 * apparel that can be worn together with the chosen items on a human body. RenderStarted must run
 * before DrawWidget, because it builds the lists from the saved def names and hooks their click
 * events. RenderStopped writes the chosen def names back into Data and drops the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RWASWidgets;
using UnityEngine;
using Verse;

namespace RWAutoCaravanEquip.Filters
{
    public class FilterGearArmour : RWASFilterLib.IBaseFilter
    {
        private ASListBox<BodyPartGroupDef> BodyPartBox;
        private ASListBox<ThingDef> ClothingBox;
        private ASChangeBox<ThingDef> SelectedBox;

        /// <summary>
        /// Set true only between RenderStarted and RenderStopped, so DrawWidget never touches the
        /// list boxes while they are null.
        /// </summary>
        private bool AllowRender = false;

        public Texture2D MiniGraphic
        {
            get { return AETextures.FGearA; }
        }

        public string Label
        {
            get
            {
                return "RWAutoSell.FilterGearArmour".Translate();
            }
        }

        /// <summary>
        /// Returns false for a non-pawn or a pawn wearing nothing. With empty Data, any pawn
        /// wearing at least one item matches. For example, Data {"A", "B"} and a pawn wearing only
        /// A gives false at the "B" check.
        /// </summary>
        public bool CheckItem(Transferable t, List<string> Data)
        {
            if (t.AnyThing is Pawn P)
            {
                if (P.apparel != null)
                {
                    if (P.apparel.WornApparelCount > 0)
                    {
                        foreach (string d in Data)
                        {
                            if (!P.apparel.WornApparel.Any(x => x.def.defName == d))
                                return false;
                        }
                        return true;
                    }

                }
            }
            return false;
        }

        public void RenderStarted(List<string> Data, Map map)
        {
            BodyPartBox = new ASListBox<BodyPartGroupDef>(20f, 5f);
            SelectedBox = new ASChangeBox<ThingDef>(20f, 5f, false, true, true, false);
            // Saved names that no longer resolve to a def, or that resolve to a non-apparel def,
            // are dropped without notice, so they disappear from Data at the next RenderStopped.
            foreach (string d in Data)
            {
                ThingDef apparel = DefDatabase<ThingDef>.GetNamedSilentFail(d);
                if (apparel != null)
                    if (apparel.IsApparel)
                        SelectedBox.Add(apparel);
            }

            ClothingBox = new ASListBox<ThingDef>(20f, 5f, false, true);

            RefreshParts();

            BodyPartBox.OnClick += BodyPartSelected;
            ClothingBox.OnClick += ClothingSelected;
            // After a right-click on the chosen list, the body-part list is rebuilt so it reflects
            // the chosen set.
            SelectedBox.OnPostRightClick += SelectedRt;

            AllowRender = true;
        }

        private void SelectedRt(IGUIList<ThingDef> sender, GUIListEventArgs e)
        {
            RefreshParts();
        }

        /// <summary>
        /// Collects every apparel def that can be worn with each chosen item on a human body, or
        /// every apparel def when nothing is chosen. The cost is the number of apparel defs times
        /// the number of chosen items.
        /// </summary>
        private List<ThingDef> RefreshValid()
        {
            List<ThingDef> listThings = new List<ThingDef>();
            foreach (var def in DefDatabase<ThingDef>.AllDefs.Where(x => x.IsApparel))
            {
                if (SelectedBox.Count() > 0)
                {
                    bool valid = true;
                    foreach (var item in SelectedBox)
                    {
                        if (!ApparelUtility.CanWearTogether(def, item.Item, BodyDefOf.Human))
                        {
                            valid = false;
                            break;
                        }
                    }
                    if (valid)
                        listThings.Add(def);
                }
                else
                {
                    listThings.Add(def);
                }
            }

            return listThings;
        }

        /// <summary>
        /// The HashSet removes duplicates, so a group covered by many valid items is listed once.
        /// </summary>
        private void RefreshParts()
        {
            BodyPartBox.Clear();

            HashSet<BodyPartGroupDef> bpgd = new HashSet<BodyPartGroupDef>();
            foreach (ThingDef def in RefreshValid())
            {
                bpgd.AddRange(def.apparel.bodyPartGroups);
            }

            BodyPartBox.AddRange(bpgd);
        }

        public void RenderStopped(List<string> Data, Map map)
        {
            AllowRender = false;

            BodyPartBox.OnClick -= BodyPartSelected;
            ClothingBox.OnClick -= ClothingSelected;

            // Data is the caller's list and is emptied and refilled in place. The caller therefore
            // keeps the chosen def names after the boxes are set to null.
            Data.Clear();
            foreach (var item in SelectedBox)
            {
                Data.Add(item.Item.defName);
            }

            BodyPartBox = null;
            ClothingBox = null;
            SelectedBox = null;
        }

        /// <summary>
        /// Adds the clicked item to the chosen list and rebuilds the body-part list. If the
        /// previously selected body part is still offered, items in the apparel list that cannot be
        /// worn with the new pick are removed. Otherwise the apparel list is cleared, because its
        /// group is no longer valid. An index of -1 only triggers the rebuild.
        /// </summary>
        private void ClothingSelected(IGUIList<ThingDef> sender, GUIListEventArgs e)
        {
            ThingDef selection = null;
            if (e.index != -1)
            {
                selection = sender[e.index].Item;
                SelectedBox.Add(selection);
            }
            BodyPartGroupDef old = BodyPartBox.GetSelected;
            RefreshParts();

            if (old != null && BodyPartBox.Contains(old))
            {
                if (selection != null)
                {
                    List<ThingDef> lst = new List<ThingDef>();
                    foreach (var item in sender)
                    {
                        if (!ApparelUtility.CanWearTogether(item.Item, selection, BodyDefOf.Human))
                        {
                            lst.Add(item.Item);
                        }
                    }
                    if (lst.Count() > 0)
                    {
                        foreach (ThingDef def in lst)
                        {
                            ClothingBox.Remove(def);
                        }
                    }
                }
            }
            else
            {
                ClothingBox.Clear();
            }
        }

        /// <summary>
        /// Rebuilds the apparel list as the valid apparel whose body-part groups include the
        /// clicked group. A click that selects nothing leaves the list empty.
        /// </summary>
        private void BodyPartSelected(IGUIList<BodyPartGroupDef> sender, GUIListEventArgs e)
        {
            ClothingBox.Clear();

            if (e.index != -1)
            {
                if (sender.Count() > 0)
                {
                    foreach (var item in RefreshValid().Where(x=>x.apparel.bodyPartGroups.Contains(sender[e.index].Item)))
                    {
                        ClothingBox.Add(item);
                    }
                }
            }
        }

        public void DrawWidget(Rect inrect, List<string> Data)
        {
            if (AllowRender)
            {
                // The filter area is one column of three rows: body parts on top, apparel in the
                // middle, and chosen items at the bottom.
                ASTable table = new ASTable(inrect, 1, 3, 4f, 4f, true);

                BodyPartBox.DrawListBox(table.GetRectangle(0, 0));
                ClothingBox.DrawListBox(table.GetRectangle(0, 1));
                SelectedBox.DrawListBox(table.GetRectangle(0, 2));
            }            
        }

        /// <summary>
        /// Lists the def name of each worn item in wear order. Two items of the same def give the
        /// name twice. A non-pawn or unclothed pawn gives an empty list.
        /// </summary>
        public List<string> DataFromTradeable(Transferable t)
        {
            List<string> Data = new List<string>();
            if (t.AnyThing is Pawn P)
            {
                if (P.apparel != null)
                    if (P.apparel.WornApparelCount > 0)
                    {
                        foreach (Apparel a in P.apparel.WornApparel)
                        {
                            Data.Add(a.def.defName);
                        }
                    }
            }
            return Data;
        }

        /// <summary>
        /// Returns the data unchanged, so this filter offers no extra options.
        /// </summary>
        public List<string> DataOptions(List<string> Data, Map map)
        {
            return Data;
        }

        public string[] Tags { get; } = { "RWAutoSell.TagPeople" };
    }
}
