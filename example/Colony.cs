// The game's part of a run, over the stand-ins in stubs/: it loads the mod from the repository's
// root and makes a game with a home map, as the game would.
using System;
using System.IO;
using System.Linq;
using RimWorld;
using RWAutoCaravanEquip;
using UnityEngine;
using Verse;

namespace Example
{
    /// <summary>
    /// Builds the defs and the starting map a run needs. The static fields register item, weapon
    /// and apparel defs in the DefDatabase when the class is first used, through Named (which
    /// reuses a def of the same name) and Add. NewGame loads the mod if it is not yet loaded,
    /// starts a game, and fills one map with stacks and with pawns made by Colonist. The things
    /// NewGame places read these fields, so their defs are registered before they are placed.
    /// </summary>
    public static class Colony
    {
        /// <summary>
        /// The categories come first because the item defs below take them, and field initializers
        /// run in the order they are written.
        /// </summary>
        public static readonly ThingCategoryDef FoodMeals = Named<ThingCategoryDef>("FoodMeals");
        public static readonly ThingCategoryDef Medicine = Named<ThingCategoryDef>("Medicine");
        public static readonly ThingDef Meal = Item("MealSimple", 0.5f, FoodMeals);
        public static readonly ThingDef HerbalMedicine = Item("MedicineHerbal", 0.5f, Medicine);
        /// <summary>
        /// Weapon sets the ranged and melee flags from one bool, so a weapon is always exactly one
        /// of the two.
        /// </summary>
        public static readonly ThingDef Revolver = Weapon("Gun_Revolver", true);
        public static readonly ThingDef Knife = Weapon("MeleeWeapon_Knife", false);
        public static readonly ThingDef Parka = Clothing("Apparel_Parka", "Shell", "Torso");
        /// <summary>
        /// Duster shares Parka's Shell layer and Torso group and also covers Legs.
        /// </summary>
        public static readonly ThingDef Duster = Clothing("Apparel_Duster", "Shell", "Torso", "Legs");
        public static readonly ThingDef Shirt = Clothing("Apparel_Shirt", "OnSkin", "Torso");
        public static readonly ThingDef Pants = Clothing("Apparel_Pants", "OnSkin", "Legs");

        /// <summary>
        /// A new game with one home map on tile 10: two stacks of meals, one of medicine, and three
        /// colonists (revolver and parka, revolver and pants, knife and shirt).
        /// </summary>
        public static Map NewGame()
        {
            // This step is skipped when the mod is already loaded, so repeated NewGame calls reuse
            // the same mod.
            if (LoadedModManager.GetMod<AEMod>() == null)
            {
                new AEMod(new ModContentPack(FindRoot()));
            }
            // The new Game is set before Find.Maps is used, so the map below joins this game.
            Current.Game = new Game();
            Current.ProgramState = ProgramState.Playing;

            Map map = new Map(10, true);
            Find.Maps.Add(map);
            // Two meal stacks of 20 and 15 make 35 meals; at 0.5 mass each, that is 17.5 in all.
            map.things.Add(new Thing { def = Meal, stackCount = 20 });
            map.things.Add(new Thing { def = Meal, stackCount = 15 });
            map.things.Add(new Thing { def = HerbalMedicine, stackCount = 10 });
            map.things.Add(Colonist(Revolver, Parka));
            map.things.Add(Colonist(Revolver, Pants));
            map.things.Add(Colonist(Knife, Shirt));
            return map;
        }

        public static Pawn Colonist(ThingDef weapon, params ThingDef[] apparel)
        {
            Pawn pawn = new Pawn { def = new ThingDef { defName = "Human", label = "human" } };
            // A null weapon leaves the pawn with no primary.
            pawn.equipment.Primary = weapon == null ? null : new Thing { def = weapon };
            // Each apparel def becomes a new worn Apparel; passing no defs leaves nothing worn.
            pawn.apparel.WornApparel.AddRange(apparel.Select(a => new Apparel { def = a }));
            return pawn;
        }

        /// <summary>
        /// Walks up from the program's folder to the first folder that holds About/About.xml. If no
        /// folder above holds it, Parent becomes null past the drive root and dir.FullName throws.
        /// </summary>
        private static string FindRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "About", "About.xml")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }

        private static ThingDef Item(string defName, float mass, ThingCategoryDef category)
        {
            return Add(new ThingDef { defName = defName, label = defName, BaseMass = mass, thingCategories = { category } });
        }

        private static ThingDef Weapon(string defName, bool ranged)
        {
            // One flag marks the weapon as ranged or melee, and the def is primary equipment with
            // a CompEquippable comp and an icon.
            return Add(new ThingDef
            {
                defName = defName,
                label = defName,
                IsRangedWeapon = ranged,
                IsMeleeWeapon = !ranged,
                equipmentType = EquipmentType.Primary,
                comps = { typeof(CompEquippable) },
                uiIcon = new Texture2D()
            });
        }

        private static ThingDef Clothing(string defName, string layer, params string[] parts)
        {
            ApparelProperties apparel = new ApparelProperties();
            apparel.layers.Add(Named<ApparelLayerDef>(layer));
            // Each body part name becomes a group def, created on first use.
            apparel.bodyPartGroups.AddRange(parts.Select(Named<BodyPartGroupDef>));
            return Add(new ThingDef { defName = defName, label = defName, apparel = apparel });
        }

        /// <summary>
        /// Looks the name up and adds a def labelled with its own name only when none exists, so
        /// repeated names such as Shell or Torso share one def.
        /// </summary>
        private static T Named<T>(string defName) where T : Def, new()
        {
            if (DefDatabase<T>.GetNamedSilentFail(defName) == null)
            {
                DefDatabase<T>.Add(new T { defName = defName, label = defName });
            }
            return DefDatabase<T>.GetNamedSilentFail(defName);
        }

        /// <summary>
        /// Registers the def and returns it, so a field initializer can hold it.
        /// </summary>
        private static ThingDef Add(ThingDef def)
        {
            DefDatabase<ThingDef>.Add(def);
            return def;
        }
    }
}
