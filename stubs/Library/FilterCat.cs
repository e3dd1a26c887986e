// A small working replacement of the rule and filter library, written from the mod's callers: the
// item filter the wizard layout uses.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;

namespace RWAutoSell.Filters
{
    /// <summary>
    /// Matches things by category (cat.defName) or by def (thg.defName).
    /// </summary>
    public class FilterCat : RWASFilterLib.IBaseFilter
    {
        public Texture2D MiniGraphic => null;

        public string Label => "Items";

        public string[] Tags { get; } = new string[0];

        public bool CheckItem(Transferable t, List<string> Data)
        {
            ThingDef def = t.AnyThing?.def;
            return def != null
                && Data.Any(d => d == "thg." + def.defName || def.thingCategories.Any(c => d == "cat." + c.defName));
        }

        public void RenderStarted(List<string> Data, Map map)
        { }

        public void RenderStopped(List<string> Data, Map map)
        { }

        public void DrawWidget(Rect inrect, List<string> Data)
        {
            for (int i = 0; i < Data.Count; i++)
                Widgets.Label(new Rect(inrect.x, inrect.y + i * 30f, inrect.width, 30f), Data[i]);
        }

        public List<string> DataFromTradeable(Transferable t) => new List<string> { "thg." + t.AnyThing.def.defName };

        public List<string> DataOptions(List<string> Data, Map map) => Data;
    }
}
