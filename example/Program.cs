// The start: plays the game's part. It loads the mod, builds two rules in the rule wizard, then
// forms a caravan and prints the count set on each transferable.
using System;
using System.Linq;
using RimWorld;
using RWAutoCaravanEquip;
using Verse;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            Map map = Colony.NewGame();

            // The library's tab opens the wizard; a global medicine rule by weight.
            Find.WindowStack.Add(AEMapComp.GetSingleton(map).AdditionalWindow());
            Root.Click("RWAEquip.WizSupplies".Translate());
            Root.Click("RWAEquip.WizMedicine".Translate());
            Root.Type("RWAutoSell.MaxWeight".Translate(), "3");
            Root.Click("Confirm".Translate());

            // A per-pawn rule: meals for each colonist with a revolver, a day of the route.
            Find.WindowStack.Add(AEMapComp.GetSingleton(map).AdditionalWindow());
            Root.Click("RWAEquip.WizPerPawn".Translate());
            Root.Click("RWAEquip.WizArmed".Translate());
            Root.Click(Colony.Revolver.defName);
            Root.Type("RWAutoSell.Quantity".Translate(), "2");
            Root.Click("Confirm".Translate());
            foreach (AERule rule in AEMapComp.GetSingleton(map).Rules)
            {
                Console.WriteLine("Rule: " + rule);
            }

            Dialog_FormCaravan dialog = new Dialog_FormCaravan(map);
            Find.WindowStack.Add(dialog);
            Root.OnGUI();
            Print("Caravan dialog opened", dialog);

            foreach (TransferableOneWay pawn in dialog.transferables.Where(t => t.AnyThing is Pawn))
            {
                pawn.AdjustTo(1);
            }
            Root.Click("ChooseRoute".Translate());
            dialog.Notify_ChoseRoute(16);
            Root.OnGUI();
            Print("Route chosen, 3 days", dialog);
        }

        private static void Print(string step, Dialog_FormCaravan dialog)
        {
            Console.WriteLine(step + ":");
            foreach (TransferableOneWay t in dialog.transferables)
            {
                Pawn pawn = t.AnyThing as Pawn;
                string name = pawn == null ? t.ThingDef.defName + " x" + t.MaxCount : "colonist with " + pawn.equipment.Primary.def.defName;
                Console.WriteLine("  " + name + ": " + t.CountToTransfer);
            }
        }
    }
}
