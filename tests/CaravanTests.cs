using System.Linq;
using Example;
using RimWorld;
using RWAutoCaravanEquip;
using RWAutoCaravanEquip.Filters;
using RWAutoSell.Filters;
using Verse;
using Xunit;
using static Tests.Rules;

namespace Tests
{
    /// <summary>
    /// The mod loads, and the form-caravan dialog gets its supplies from the rules.
    /// </summary>
    public class CaravanTests
    {
        /// <summary>
        /// Positions follow the map's things, since the dialog makes one transferable per thing, in
        /// that order.
        /// </summary>
        private static int[] Counts(Dialog_FormCaravan dialog) => dialog.transferables.Select(t => t.CountToTransfer).ToArray();

        private static Dialog_FormCaravan OpenDialog(Map map)
        {
            Dialog_FormCaravan dialog = new Dialog_FormCaravan(map);
            Find.WindowStack.Add(dialog);
            // One frame draws the dialog and then runs every game component's GameComponentOnGUI,
            // so the asserts see whatever that frame did.
            Root.OnGUI();
            return dialog;
        }

        [Fact]
        public void GameMakesTheModsComponents()
        {
            Map map = Colony.NewGame();

            Assert.NotNull(LoadedModManager.GetMod<AEMod>());
            Assert.NotNull(Current.Game.GetComponent<AEGameComp>());
            Assert.NotNull(AEMapComp.GetSingleton(map));
        }

        [Theory]
        [InlineData(false, 8)]
        [InlineData(true, 12)]
        public void DialogSetsGlobalSuppliesThenTheRouteSetsPerPawnOnes(bool doubleDays, int meals)
        {
            Map map = Colony.NewGame();
            AEGameComp.DoubleDays = doubleDays;
            AEMapComp comp = AEMapComp.GetSingleton(map);
            comp.Add(Rule(Choice(null, typeof(FilterCat), 0, "cat.Medicine", "Quantity", 4)));
            comp.Add(Rule(Choice(Choice(null, typeof(FilterCat), 0, "cat.FoodMeals"), typeof(FilterGearWeapon), 1, "Gun_Revolver", "Quantity", 2, "Route", null)));

            Dialog_FormCaravan dialog = OpenDialog(map);
            // Before a route is chosen, only the medicine rule's 4 shows, and the meal and
            // revolver counts are still 0.
            Assert.Equal(new[] { 0, 0, 4, 0, 0, 0 }, Counts(dialog));

            foreach (TransferableOneWay pawn in dialog.transferables.Where(t => t.AnyThing is Pawn))
            {
                // AdjustTo clamps to MaxCount, the summed stack count, so 1 sends each single
                // pawn.
                pawn.AdjustTo(1);
            }
            // The dialog's button takes this click, sets choosingRoute and closes the dialog; a
            // click that nothing takes would make the frame throw.
            Root.Click("ChooseRoute");
            // Stores the destination and adds the same dialog back to the stack, so the next frame
            // draws it again with a route.
            dialog.Notify_ChoseRoute(13);
            Root.OnGUI();

            // 3 tiles are 1.5 days, rounded up to 2 (3 when doubled), for two colonists with revolvers.
            Assert.Equal(new[] { meals, 0, 4, 1, 1, 1 }, Counts(dialog));
        }

        [Fact]
        public void RulesApplyInOrderWithinTheirLimits()
        {
            Map map = Colony.NewGame();
            AEMapComp comp = AEMapComp.GetSingleton(map);
            comp.Add(Rule(Choice(null, typeof(FilterCat), 0, "cat.FoodMeals", "Weight", 12f)));
            comp.Add(Rule(Choice(null, typeof(FilterCat), 0, "cat.Medicine", "Quantity", 7, "Late", null)));
            comp.Add(Rule(Choice(null, typeof(FilterCat), 0, "cat.Medicine", "Quantity", 2)));
            AERule inactive = Rule(Choice(null, typeof(FilterCat), 0, "thg.MealSimple", "Quantity", 1));
            // Switched off, so the counts below expect it to add nothing.
            inactive.Active = false;
            comp.Add(inactive);

            Dialog_FormCaravan dialog = OpenDialog(map);

            // 12 kg of 0.5 kg meals: the first stack's 20, then 4 of the next; the late rule wins.
            Assert.Equal(new[] { 20, 4, 7 }, Counts(dialog).Take(3));
        }

        [Fact]
        public void PresetPickedAsTheDialogOpensActivatesItsRules()
        {
            Map map = Colony.NewGame();
            AEMapComp comp = AEMapComp.GetSingleton(map);
            comp.Add(Rule(Choice(null, typeof(FilterCat), 0, "cat.Medicine", "Quantity", 4)));
            comp.Rules[0].Active = false;
            comp.ShowPresetSelect = true;
            comp.Presets.Add(new PresetContainer { Desc = "Trip", searchType = PresetSearchType.Contains, SearchData = { "medicine" } });

            Dialog_FormCaravan dialog = OpenDialog(map);
            Assert.NotNull(Find.WindowStack.WindowOfType<PresetSelect>());
            // While the preset window is open, the inactive rule has not filled the medicine.
            Assert.Equal(0, dialog.transferables[2].CountToTransfer);

            // The click frame both applies the preset and refills the open dialog, so no further
            // OnGUI is needed before the asserts.
            Root.Click("Trip");

            Assert.True(comp.Rules[0].Active);
            Assert.Null(Find.WindowStack.WindowOfType<PresetSelect>());
            Assert.Equal(4, dialog.transferables[2].CountToTransfer);
        }
    }
}
