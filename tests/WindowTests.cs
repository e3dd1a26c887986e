/*
 * Exercises the map options window, the AEPresetSettings window, PresetContainer.ValidRule and the
 * EquipWiz wizard opened from AdditionalWindow. Windows are put on the window stack and driven by
 * clicking and typing at translated labels. The tests then check the rules, presets and static
 * settings that the clicks changed. NamedRule supplies just enough of IRule for ValidRule, which
 * reads the rule's name through ToString.
 */
using System.Linq;
using Example;
using RWASFilterLib;
using RWAutoCaravanEquip;
using Verse;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The preset window, the map options and the rule wizard.
    /// </summary>
    public class WindowTests
    {
        /// <summary>
        /// ValidRule tests need only a label, so this stands in for a full AERule.
        /// </summary>
        private class NamedRule : IRule
        {
            public bool Active { get; set; }
            public string Label;

            public override string ToString() => Label;
        }

        [Fact]
        public void OptionsSetDoubleDaysAndPresetSelectAndOpenThePresets()
        {
            Map map = Colony.NewGame();
            // The options window must be on the stack for the clicks to reach it.
            Find.WindowStack.Add(AEMapComp.GetSingleton(map).OptionsWindow());

            Root.Click("RWAEquip.DoubleDays".Translate());
            Root.Click("RWAEquip.ShowPresetSelect".Translate());
            Root.Click("RWAEquip.PresetSettings".Translate());

            Assert.True(AEGameComp.DoubleDays);
            Assert.True(AEMapComp.GetSingleton(map).ShowPresetSelect);
            Assert.NotNull(Find.WindowStack.WindowOfType<AEPresetSettings>());
        }

        [Fact]
        public void PresetWindowMakesAPrefixPresetThatActivatesItsRules()
        {
            Map map = Colony.NewGame();
            AEMapComp comp = AEMapComp.GetSingleton(map);
            // The first label has two parts split by ';', and the later assertions expect the trip
            // prefix to match its second part.
            foreach (string label in new[] { "Food;Trip: meals", "Trip: medicine", "Home: meals" })
            {
                // All three rules start off, so any rule that is on afterwards was switched on by
                // the preset.
                comp.Add(new AERule(new WizChoice { GenerationLabel = label }) { Active = false });
            }
            Find.WindowStack.Add(new AEPresetSettings(map));

            Root.Click("RWAEquip.NewPreset".Translate());
            Root.Type("RWAutoSell.RuleDesc".Translate(), "Trip");
            Root.Click("RWAEquip.Prefix".Translate());
            // The search field has no label of its own, so it is found by the empty one.
            Root.Type("", "trip");
            Root.Click("RWAEquip.Activate".Translate());

            // Only the two rules with a part starting "Trip" are switched on; the home rule stays
            // off.
            Assert.Equal(new[] { true, true, false }, comp.Rules.Select(r => r.Active));
            Assert.Equal("Trip", comp.Presets.Single().Desc);

            Root.Click("Delete".Translate());
            Assert.Empty(comp.Presets);
        }

        [Fact]
        public void PresetMadeInAnEmptySlotIsSavedInThatSlot()
        {
            Map map = Colony.NewGame();
            AEMapComp comp = AEMapComp.GetSingleton(map);
            PresetContainer kept = new PresetContainer { Desc = "Kept" };
            // A null slot comes before a real preset.
            comp.Presets.AddRange(new[] { null, kept });
            Find.WindowStack.Add(new AEPresetSettings(map));

            Root.Click("", true);
            Root.Type("RWAutoSell.RuleDesc".Translate(), "Trip");

            // The new preset fills the null slot at index 0 instead of being appended, and the
            // kept preset stays second.
            Assert.Equal(new[] { "Trip", "Kept" }, comp.Presets.Select(p => p.Desc));
        }

        [Fact]
        public void ValidRuleFollowsTheSearchType()
        {
            NamedRule trip = new NamedRule { Label = "Food;Trip: meals" };
            NamedRule home = new NamedRule { Label = "Home: meals" };
            NamedRule plain = new NamedRule { Label = "Medicine" };

            // Exact names: off lists the rules to switch off, on the rules to switch on.
            PresetContainer named = new PresetContainer { SearchData = { "MEDICINE" } };
            // Names match regardless of case: "MEDICINE" hits "Medicine", so with NamedDefault off
            // it is switched off and the unlisted home rule is valid.
            Assert.False(named.ValidRule(plain));
            Assert.True(named.ValidRule(home));
            named.NamedDefault = true;
            Assert.True(named.ValidRule(plain));
            Assert.False(named.ValidRule(home));

            // The padded " Trip " still matches, so surrounding spaces are ignored and the prefix
            // can start any ';'-separated part.
            PresetContainer prefix = new PresetContainer { searchType = PresetSearchType.Prefix, SearchData = { " Trip " } };
            Assert.True(prefix.ValidRule(trip));
            Assert.False(prefix.ValidRule(home));
            Assert.False(prefix.ValidRule(plain));
            prefix.SearchData[0] = "";
            // An empty prefix matches every rule.
            Assert.True(prefix.ValidRule(plain));

            PresetContainer contains = new PresetContainer { searchType = PresetSearchType.Contains, SearchData = { "" } };
            // An empty contains search, unlike an empty prefix, matches nothing.
            Assert.False(contains.ValidRule(trip));
            contains.SearchData[0] = "MEAL";
            // Contains ignores case as well: "MEAL" is found in "meals".
            Assert.True(contains.ValidRule(trip));
            Assert.False(contains.ValidRule(plain));
        }

        [Fact]
        public void WizardBuildsARuleFromThePerPawnPath()
        {
            Map map = Colony.NewGame();
            AEMapComp comp = AEMapComp.GetSingleton(map);
            Find.WindowStack.Add(comp.AdditionalWindow());

            Root.Click("RWAEquip.WizPerPawn".Translate());
            Root.Click("RWAEquip.WizArmed".Translate());
            Root.Click(Colony.Revolver.defName);
            Root.Type("RWAutoSell.Quantity".Translate(), "2");
            Root.Click("Confirm".Translate());

            AERule rule = comp.Rules.Single();
            // The label is built from the wizard path, the quantity and the route-days choice.
            Assert.Equal("Meals per pawn Armed 2 - Route days - Items(any FoodMeals) per pawn with Primary weapon", rule.ToString());
            Assert.Equal(2, rule.Quantity);
            Assert.True(rule.UseMapDays);
            // Nodes[0] holds the meal category chosen by the path, and Nodes[1] holds the revolver
            // picked by name.
            Assert.Equal(new[] { "cat.FoodMeals" }, rule.Nodes[0].RootNode.Filters.Single().FilterData);
            Assert.Equal(new[] { "Gun_Revolver" }, rule.Nodes[1].RootNode.Filters.Single().FilterData);

            Find.WindowStack.Add(comp.AdditionalWindow());
            // Closing without confirming adds no rule and takes the wizard off the stack.
            Root.Click("Close".Translate());
            Assert.Single(comp.Rules);
            Assert.Null(Find.WindowStack.WindowOfType<EquipWiz>());
        }
    }
}
