// A stand-in for the RimWorld defs, things, transferables and form-caravan dialog the mod calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RimWorld.Planet;
using UnityEngine;
using Verse;

namespace Verse
{
    public class Def
    {
        public string defName;
        public string label;

        public string LabelCap => string.IsNullOrEmpty(label) ? label : char.ToUpperInvariant(label[0]) + label.Substring(1);

        public override string ToString() => defName;
    }

    public class ThingCategoryDef : Def
    { }

    public class PawnKindDef : Def
    { }

    public class BodyPartGroupDef : Def
    { }

    public class ApparelLayerDef : Def
    { }

    public class ApparelProperties
    {
        public List<BodyPartGroupDef> bodyPartGroups = new List<BodyPartGroupDef>();
        public List<ApparelLayerDef> layers = new List<ApparelLayerDef>();
    }

    public class ThingDef : Def
    {
        public ApparelProperties apparel;
        public bool IsRangedWeapon;
        public bool IsMeleeWeapon;
        public RimWorld.EquipmentType equipmentType;
        public List<Type> comps = new List<Type>();
        public bool Minifiable;
        public Texture2D uiIcon;
        public float BaseMass;
        public List<ThingCategoryDef> thingCategories = new List<ThingCategoryDef>();

        public bool IsApparel => apparel != null;

        public bool HasComp(Type compClass) => comps.Contains(compClass);
    }

    public static class DefDatabase<T> where T : Def
    {
        private static readonly List<T> defs = new List<T>();

        public static IEnumerable<T> AllDefs => defs;

        /// <summary>
        /// Replaces a def of the same name.
        /// </summary>
        public static void Add(T def)
        {
            defs.RemoveAll(d => d.defName == def.defName);
            defs.Add(def);
        }

        public static T GetNamedSilentFail(string defName) => defs.FirstOrDefault(d => d.defName == defName);
    }

    public class Thing
    {
        public ThingDef def;
        public int stackCount = 1;
    }

    public class Apparel : Thing
    { }

    public class Pawn : Thing
    {
        public Pawn_ApparelTracker apparel = new Pawn_ApparelTracker();
        public Pawn_EquipmentTracker equipment = new Pawn_EquipmentTracker();
    }

    public class Pawn_ApparelTracker
    {
        public List<Apparel> WornApparel = new List<Apparel>();

        public int WornApparelCount => WornApparel.Count;
    }

    public class Pawn_EquipmentTracker
    {
        public Thing Primary;

        public bool HasAnything() => Primary != null;
    }

    public abstract class Transferable
    {
        public abstract Thing AnyThing { get; }
    }

    /// <summary>
    /// Stacks of one kind of thing, and how many of them go with the caravan.
    /// </summary>
    public class TransferableOneWay : Transferable
    {
        public List<Thing> things = new List<Thing>();

        public TransferableOneWay(params Thing[] things)
        {
            this.things.AddRange(things);
        }

        public override Thing AnyThing => things.FirstOrDefault();

        public ThingDef ThingDef => AnyThing?.def;

        public int MaxCount => things.Sum(t => t.stackCount);

        public int CountToTransfer { get; private set; }

        public void AdjustTo(int destination)
        {
            CountToTransfer = Math.Max(0, Math.Min(destination, MaxCount));
        }
    }

    /// <summary>
    /// Finds a texture file under the loaded mods' Textures folders; null when there is none.
    /// </summary>
    public static class ContentFinder<T> where T : class, new()
    {
        public static T Get(string itemPath, bool reportFailure = true)
        {
            foreach (Mod mod in LoadedModManager.RunningMods)
            {
                if (File.Exists(Path.Combine(mod.Content.RootDir, "Textures", itemPath + ".png")))
                    return new T();
            }
            return null;
        }
    }
}

namespace RimWorld
{
    public enum EquipmentType
    {
        None,
        Primary
    }

    public class CompEquippable
    { }

    public class BodyDef : Def
    { }

    public static class BodyDefOf
    {
        public static BodyDef Human = new BodyDef { defName = "Human" };
    }

    public static class ApparelUtility
    {
        /// <summary>
        /// Two pieces clash when they share a layer and a body-part group.
        /// </summary>
        public static bool CanWearTogether(ThingDef A, ThingDef B, BodyDef body)
        {
            return !(A.apparel.layers.Intersect(B.apparel.layers).Any()
                && A.apparel.bodyPartGroups.Intersect(B.apparel.bodyPartGroups).Any());
        }
    }

    /// <summary>
    /// The form-caravan dialog: one transferable for each thing on the map. Choosing a route
    /// closes it; the world map then hands back the destination and it opens again.
    /// </summary>
    public class Dialog_FormCaravan : Window
    {
        private readonly Map map;
        public List<TransferableOneWay> transferables;
        public bool choosingRoute;
        private int destinationTile = -1;

        public Dialog_FormCaravan(Map map)
        {
            this.map = map;
            forcePause = true;
            absorbInputAroundWindow = true;
            transferables = map.things.Select(t => new TransferableOneWay(t)).ToList();
        }

        public int CurrentTile => map.Tile;

        private int TicksToArrive => WorldRoute.TicksToArrive(CurrentTile, destinationTile);

        public override void DoWindowContents(Rect inRect)
        {
            if (Widgets.ButtonText(inRect.BottomPartPixels(40f), "ChooseRoute".Translate()))
            {
                choosingRoute = true;
                Close();
            }
        }

        /// <summary>
        /// What the world map calls once the player picks a destination.
        /// </summary>
        public void Notify_ChoseRoute(int destinationTile)
        {
            this.destinationTile = destinationTile;
            choosingRoute = false;
            Find.WindowStack.Add(this);
        }
    }
}

namespace RimWorld.Planet
{
    /// <summary>
    /// The world's tiles stand on a line, half a day's travel apart.
    /// </summary>
    public static class WorldRoute
    {
        public const int TicksPerTile = 30000;

        public static int TicksToArrive(int fromTile, int toTile) => Math.Abs(toTile - fromTile) * TicksPerTile;
    }
}
