/*
 * Drives AERule through its DrawProperties editor in a Host window, typing and clicking by
 * translated label as a player would. It checks four things. DeepCopy carries every value and owns
 * its own filters. Switching the conform type wipes or sets fields. CheckEdit accepts a rule only
 * when its values fit that type. A final test round-trips an AEMapComp and the AEGameComp through
 * Scribe XML and loads them into a fresh game.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Example;
using RWAutoCaravanEquip;
using RWAutoCaravanEquip.Filters;
using RWAutoSell.Filters;
using Verse;
using Xunit;
using static Tests.Rules;

namespace Tests
{
    /// <summary>
    /// Editing a rule as the library's rule editor does, and saving and loading.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Builds a two-level choice: the parent holds a FilterCat on root 0 with the meal
        /// category, and the leaf holds a FilterGearWeapon on root 1 with the revolver. Tags go on
        /// the leaf as name/value pairs. Nodes[1] in the assertions is the root-1 weapon part.
        /// </summary>
        private static AERule PerPawnRule(params object[] tags)
        {
            return Rule(Choice(Choice(null, typeof(FilterCat), 0, "cat.FoodMeals"), typeof(FilterGearWeapon), 1, "Gun_Revolver", tags));
        }

        /// <summary>
        /// The conform type is picked from a menu opened by its own label, so two clicks are
        /// needed.
        /// </summary>
        private static void PickConformType(string key)
        {
            Root.Click("RWAutoSell.AEConformType".Translate());
            Root.Click(key.Translate());
        }

        [Fact]
        public void EditorSetsValuesCopiesThemAndGlobalWipesThePerPawnPart()
        {
            Colony.NewGame();
            // The "Route" tag carries a null value; the copy is later expected to have UseMapDays
            // set.
            AERule rule = PerPawnRule("Route", null);
            new Host(rule.DrawProperties);

            Root.Type("RWAutoSell.Quantity".Translate(), "3");
            Root.Type("RWAutoSell.MaxWeight".Translate(), "2.5");
            Root.Type("RWAutoSell.Days".Translate(), "4");
            Root.Click("RWAutoSell.ProcessLast".Translate());
            // Active is not on the editor, so it is set directly to show that DeepCopy carries it
            // too.
            rule.Active = false;

            AERule copy = (AERule)rule.DeepCopy();
            // The typed text must arrive as numbers: "3" as the int 3 and "2.5" as the float 2.5f.
            Assert.Equal(new object[] { rule.ToString(), false, 3, 2.5f, 4, true, true },
                new object[] { copy.ToString(), copy.Active, copy.Quantity, copy.MaxWeight, copy.Days, copy.UseMapDays, copy.ProcessLast });
            Assert.Equal(new[] { "Gun_Revolver" }, copy.Nodes[1].RootNode.Filters.Single().FilterData);
            // The copy has its own filter container, which is why wiping the original's filters
            // later leaves the copy's in place.
            Assert.NotSame(rule.Nodes[1].RootNode.Filters[0], copy.Nodes[1].RootNode.Filters[0]);

            // Going global clears the whole per-pawn side: the root-1 filter, Days, UseMapDays and
            // ProcessLast.
            PickConformType("RWAutoSell.AEComformGlobal");

            Assert.Empty(rule.Nodes[1].RootNode.Filters);
            Assert.Equal(0, rule.Days);
            Assert.False(rule.UseMapDays);
            Assert.False(rule.ProcessLast);
            // The max weight typed earlier is still set, and as the next test shows, that is what
            // lets a global rule pass.
            Assert.True(rule.CheckEdit());
            Assert.Single(copy.Nodes[1].RootNode.Filters);
        }

        [Fact]
        public void CheckEditFitsTheValuesToTheConformType()
        {
            Colony.NewGame();
            AERule global = Rule(Choice(null, typeof(FilterCat), 0, "cat.Medicine"));
            Host editor = new Host(global.DrawProperties);

            PickConformType("RWAutoSell.AEComformGlobal");
            // A global rule with no max weight fails until one is typed.
            Assert.False(global.CheckEdit());
            Root.Type("RWAutoSell.MaxWeight".Translate(), "1");
            Assert.True(global.CheckEdit());
            PickConformType("RWAutoSell.AEComformLate");
            // Choosing late also turns on ProcessLast, and the weight set for global still
            // satisfies the check.
            Assert.True(global.ProcessLast && global.CheckEdit());
            PickConformType("RWAutoSell.AEComformPer");
            // As per-pawn, this one-node medicine rule no longer passes.
            Assert.False(global.CheckEdit());
            editor.Close();

            AERule late = Rule(Choice(null, typeof(FilterCat), 0, "cat.Medicine"));
            editor = new Host(late.DrawProperties);
            PickConformType("RWAutoSell.AEComformLate");
            // A late rule without a max weight fails just as a global one does.
            Assert.False(late.CheckEdit());
            editor.Close();

            AERule perPawn = PerPawnRule();
            new Host(perPawn.DrawProperties);
            PickConformType("RWAutoSell.AEComformPer");
            // A per-pawn rule with zero days fails, and a single day is enough to pass.
            Assert.False(perPawn.CheckEdit());
            Root.Type("RWAutoSell.Days".Translate(), "1");
            Assert.True(perPawn.CheckEdit());
        }

        [Fact]
        public void RulesPresetsAndDoubleDaysSurviveSaveAndLoad()
        {
            // The original comp must still hold its rule after the save, because the loaded rule's
            // label is compared with it.
            Map map = Colony.NewGame();
            AEMapComp comp = AEMapComp.GetSingleton(map);
            comp.Add(PerPawnRule("Quantity", 2, "Route", null));
            comp.Rules[0].Active = false;
            comp.Presets.Add(new PresetContainer { Desc = "Trip", searchType = PresetSearchType.Prefix, NamedDefault = true, SearchData = { "trip" } });
            AEGameComp.DoubleDays = true;
            // Each component is saved to its own element and loaded into a different game, so
            // nothing is shared with the original objects.
            XElement mapSave = Scribe.SaveToXml(comp);
            XElement gameSave = Scribe.SaveToXml(Current.Game.GetComponent<AEGameComp>());

            AEMapComp loaded = AEMapComp.GetSingleton(Colony.NewGame());
            // A new game resets the static DoubleDays, so a true value after loading can only come
            // from the save.
            Assert.False(AEGameComp.DoubleDays);
            Scribe.LoadFromXml(mapSave, loaded);
            Scribe.LoadFromXml(gameSave, Current.Game.GetComponent<AEGameComp>());

            AERule rule = loaded.Rules.Single();
            Assert.Equal(comp.Rules[0].ToString(), rule.ToString());
            Assert.Equal(new object[] { false, 2, true }, new object[] { rule.Active, rule.Quantity, rule.UseMapDays });
            // The filter type is rebuilt from the save, not just its data.
            Assert.IsType<FilterGearWeapon>(rule.Nodes[1].RootNode.Filters.Single().GetFilter);
            Assert.Equal(new[] { "Gun_Revolver" }, rule.Nodes[1].RootNode.Filters.Single().FilterData);
            PresetContainer preset = loaded.Presets.Single();
            Assert.Equal(new object[] { "Trip", PresetSearchType.Prefix, true }, new object[] { preset.Desc, preset.searchType, preset.NamedDefault });
            Assert.Equal(new List<string> { "trip" }, preset.SearchData);
            Assert.True(AEGameComp.DoubleDays);

            // A save from before presets had none: the list comes back empty.
            Scribe.LoadFromXml(new XElement("saveable"), loaded);
            Assert.Empty(loaded.Presets);
        }
    }
}
