/*
 * A per-map rule component for AERule rules, built on the filter library's ruled base. It adds a
 * saved list of presets and a flag that AEGameComp reads to choose between the preset picker and
 * the global transferables. It also supplies the options window, the wizard window and the
 * translated labels for the option, the wizard and the tab.
 */
using System.Collections.Generic;
using RWASFilterLib;
using Verse;

namespace RWAutoCaravanEquip
{
    public class AEMapComp : BaseRuledMapComp<AERule>
    {
        public override int Priority => int.MinValue + 1;

        /// <summary>
        /// Saved deeply. AEPresetSettings keeps its list box in the same order and sometimes writes
        /// to this list by index.
        /// </summary>
        public List<PresetContainer> Presets = new List<PresetContainer>();

        public AEMapComp(Map map) : base(map)
        { }

        /// <summary>
        /// When true, and the map has presets, forming a caravan opens PresetSelect.
        /// </summary>
        public bool ShowPresetSelect = false;

        public override string OptionName
        {
            get
            {
                return "RWAEquip.MapOptions".Translate();
            }
        }

        public override Window OptionsWindow()
        {
            return new EquipOptions(map);
        }


        public override Window AdditionalWindow()
        {
            return new EquipWiz(map);
        }

        public override string AdditonalName
        {
            get
            {
                return "RWAEquip.Wizard".Translate();
            }
        }

        private static string name = "RWAutoSell.TabCaravanEquip";

        public override string TabName
        {
            get
            {
                return name.Translate();
            }
        }

        public static AEMapComp GetSingleton(Map map)
        {
            return map.GetComponent<AEMapComp>();
        }

        /// <summary>
        /// Resolves through Find.CurrentMap, so the result depends on which map is being viewed.
        /// </summary>
        public static AEMapComp GetSingleton()
        {
            return Find.CurrentMap.GetComponent<AEMapComp>();
        }

        public override void ExposeData()
        {
            base.ExposeData();

            Scribe_Collections.Look(ref Presets, "Presets", LookMode.Deep);

            // A save without presets loads as null; it is replaced by an empty list so callers can
            // use Count and Add directly.
            if (Scribe.mode == LoadSaveMode.PostLoadInit && Presets == null)
            {
                Presets = new List<PresetContainer>();
            }
        }
    }
}
