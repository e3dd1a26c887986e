/*
 * Shows one map's options in a window that pauses the game and takes all input, laid out as a
 * one-column, four-row table.
 */
using RWASWidgets;
using UnityEngine;
using Verse;

namespace RWAutoCaravanEquip
{
    /// <summary>
    /// Map options: double route days, preset select on forming a caravan, and the preset window.
    /// </summary>
    public class EquipOptions : Window
    {
        private readonly Map map;

        public EquipOptions(Map map)
        {
            absorbInputAroundWindow = true;
            forcePause = true;

            this.map = map;
        }

        public override Vector2 InitialSize => new Vector2(400f, 220f);

        public override void DoWindowContents(Rect inRect)
        {
            ASTable table = new ASTable(inRect, 1, 4, 4f, 4f);

            // DoubleDays is read into a local for the ref checkbox and written back on every draw.
            bool doubleDays = AEGameComp.DoubleDays;
            Widgets.CheckboxLabeled(table.GetRectangle(0, 0), "RWAEquip.DoubleDays".Translate(), ref doubleDays);
            AEGameComp.DoubleDays = doubleDays;

            // The map component's field is passed by ref, so the checkbox changes it directly.
            Widgets.CheckboxLabeled(table.GetRectangle(0, 1), "RWAEquip.ShowPresetSelect".Translate(), ref AEMapComp.GetSingleton(map).ShowPresetSelect);

            if (Widgets.ButtonText(table.GetRectangle(0, 2), "RWAEquip.PresetSettings".Translate()))
            {
                Find.WindowStack.Add(new AEPresetSettings(map));
            }

            if (Widgets.ButtonText(table.GetRectangle(0, 3), "Close".Translate()))
            {
                Close();
            }
        }
    }
}
