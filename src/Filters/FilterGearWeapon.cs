/*
 * Matches caravan transferables by the defName of a pawn's primary weapon, and edits those
 * defNames through a multi-select list of weapon defs. RenderStarted builds the list from every
 * ranged and melee def and marks the entries already in Data. DrawWidget draws Melee and Ranged
 * buttons that rebuild the list. RenderStopped writes the selection back into Data and drops the
 * box. The three calls must run in that order, with AllowRender keeping DrawWidget away from the
 * box outside that window.
 */
using RimWorld;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;
using RWASFilterLib;
using RWASWidgets;

namespace RWAutoCaravanEquip.Filters
{
    public class FilterGearWeapon : IBaseFilter
    {
        public Texture2D MiniGraphic => AETextures.FGear;

        private ASMultiBox<ThingDef> SelectedBox;
        private bool AllowRender;
        public string[] Tags { get; } = new string[]
            {"RWAutoSell.TagPeople"};

        public string Label
        {
            get { return "RWAutoSell.FilterGearWeapon".Translate(); }
        }

        /// <summary>
        /// Returns true only when the item is a pawn whose primary weapon's defName is in Data.
        /// Non-pawns, unarmed pawns and empty Data all give false.
        /// </summary>
        public bool CheckItem(Transferable t, List<string> Data)
        {
            if (t.AnyThing is Pawn P)
                if (P.equipment != null && P.equipment.HasAnything() && P.equipment.Primary != null)
                    foreach (string E in Data)
                        if (P.equipment.Primary.def.defName == E)
                            return true;

            return false;
        }

        private List<ThingDef> PopAll()
            => PopBox(x => x.IsRangedWeapon || x.IsMeleeWeapon);

        private List<ThingDef> PopRanged()
            => PopBox(x => x.IsRangedWeapon);

        private List<ThingDef> PopMelee()
            => PopBox(x => x.IsMeleeWeapon);

        /// <summary>
        /// Keeps only primary, equippable, non-minifiable defs that have an icon, sorted by label.
        /// A weapon def without a uiIcon never shows up.
        /// </summary>
        private List<ThingDef> PopBox(Func<ThingDef, bool> actual)
        {
            List<ThingDef> Temp = new List<ThingDef>();
            foreach (ThingDef T in DefDatabase<ThingDef>.AllDefs.Where(actual))
                if (T.equipmentType == EquipmentType.Primary
                    && T.HasComp(typeof(CompEquippable))
                    && !T.Minifiable
                    && T.uiIcon != null)
                {
                    Temp.Add(T);
                }

            return
                Temp.OrderBy(el => el.label)
                    .ToList();
        }

        public void RenderStarted(List<string> Data, Map map)
        {
            SelectedBox = new ASMultiBox<ThingDef>(20f, 5f, true, true);
            SelectedBox.AddRange(PopAll());

            // With empty Data this loop is skipped, so no item's Selected flag is set here.
            if (Data.Count() > 0)
            {
                foreach (SelectedItem<ThingDef> I in SelectedBox)
                    if (Data.Contains(I.Item.defName))
                        I.Selected = true;
                    else
                        I.Selected = false;
            }

            AllowRender = true;
        }

        public void RenderStopped(List<string> Data, Map map)
        {
            AllowRender = false;
            // Data is replaced rather than merged, so items the user deselected drop out of the
            // saved filter.
            Data.Clear();
            foreach (ThingDef t in SelectedBox.GetSelectedItems)
                Data.Add(t.defName);

            SelectedBox = null;
        }

        public void DrawWidget(Rect inrect, List<string> Data)
        {
            if (AllowRender)
            {
                // Two half-width buttons sit side by side; an inrect 408 wide gives each button a
                // width of (408-8)/2 = 200.
                Rect MeleeBT = new Rect(inrect.x + 4f, inrect.y + 4f, (inrect.width - 8f) / 2, 50f);
                if (Widgets.ButtonText(MeleeBT, "RWAutoSell.FGWeaponMelee".Translate()))
                    ChangeList(PopMelee);

                Rect RangedBT = new Rect(MeleeBT.xMax + 4f, inrect.y + 4f, (inrect.width - 8f) / 2, 50f);
                if (Widgets.ButtonText(RangedBT, "RWAutoSell.FGWeaponRanged".Translate()))
                    ChangeList(PopRanged);

                // The list takes the height left under the 50-pixel button row and its margins:
                // inrect.height - 12 - 50.
                Rect tempRect = new Rect(inrect.x + 4f, RangedBT.yMax + 4f,
                    inrect.width - 4f,
                    inrect.height - 12f - RangedBT.height);
                SelectedBox.DrawListBox(tempRect);
            }
        }

        /// <summary>
        /// Selections carry over only for defs that are also in the new list. Switching to Melee,
        /// for example, drops any selected ranged weapons.
        /// </summary>
        private void ChangeList(Func<List<ThingDef>> actual)
        {
            List<ThingDef> Temp = new List<ThingDef>();
            Temp.AddRange(SelectedBox.GetSelectedItems);
            SelectedBox.Clear();
            SelectedBox.AddRange(actual());
            
            if (Temp.Count() > 0)
            {
                foreach (ThingDef def in Temp)
                {
                    int ind = SelectedBox.GetItemIndex(def);
                    if (ind != -1)
                        SelectedBox[ind].Selected = true;
                }
            }
        }

        /// <summary>
        /// Returns one pawn's primary weapon defName, or an empty list for a non-pawn or an unarmed
        /// pawn.
        /// </summary>
        public List<string> DataFromTradeable(Transferable t)
        {
            List<string> Temp = new List<string>();
            if (t.AnyThing is Pawn P)
                if (P.equipment != null && P.equipment.Primary != null)
                    Temp.Add(P.equipment.Primary.def.defName);

            return Temp;
        }

        /// <summary>
        /// Returns the same Data list instance, unchanged.
        /// </summary>
        public List<string> DataOptions(List<string> Data, Map map)
        {
            return Data;
        }
    }
}
