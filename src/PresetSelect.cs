/*
 * A small window listing the map's presets. Clicking one applies it to the rules of AEMapComp and
 * closes the window. Close unhooks the click handler and passes the transferable list given at
 * construction to ASTransfer.SetGlobalTransferables for the map, whether or not a preset was
 * picked.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RWASWidgets;
using UnityEngine;
using Verse;

namespace RWAutoCaravanEquip
{
    public class PresetSelect : Window
    {
        private ASListBox<PresetContainer> SelectBox;
        private AEMapComp MapComp;
        private List<TransferableOneWay> EndList;

        public PresetSelect(Map map, List<TransferableOneWay> list)
        {
            absorbInputAroundWindow = true;

            EndList = list;

            SelectBox = new ASListBox<PresetContainer>(25f, 4f);
            // The list stays empty when the component has no presets. Presets are added as they
            // are, so edits made to a preset through the list affect the saved one.
            MapComp = map.GetComponent<AEMapComp>();
            if (MapComp.Presets != null)
                if (MapComp.Presets.Count() > 0)
                    SelectBox.AddRange(MapComp.Presets);

            SelectBox.OnClick += OnClick;
        }

        private void OnClick(IGUIList<PresetContainer> sender, GUIListEventArgs e)
        {
            // A click that selects no row is ignored and the window stays open.
            if (e.index != -1)
            {
                sender[e.index].Item.Activate(MapComp);
                Close();
            }
        }

        public override void Close(bool doCloseSound = true)
        {
            base.Close(doCloseSound);

            SelectBox.OnClick -= OnClick;
            ASTransfer.SetGlobalTransferables(EndList, MapComp.map);
        }

        public override Vector2 InitialSize
        {
            get
            {
                return new Vector2(300f, 400f);
            }
        }

        public override void DoWindowContents(Rect inRect)
        {
            ASTable TopTable = new ASTable(inRect.position, new Vector2(inRect.width, 30f), 1, 2, 0f, 0f);
            Rect Label, ListRect;
            TopTable.SplitRectangle(inRect, 30f, out Label, out ListRect);
            Widgets.Label(Label, "RWAEquip.PresetSelect".Translate());

            SelectBox.DrawListBox(ListRect);
        }
    }
}
