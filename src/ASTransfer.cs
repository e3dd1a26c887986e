using System;
using System.Collections.Generic;
using System.Linq;
using RWASFilterLib;
using Verse;

namespace RWAutoCaravanEquip
{
    /// <summary>
    /// Sets the caravan's counts from the map's active rules: the global ones first, then the
    /// per-pawn ones, then those processed last; a later rule's count overwrites an earlier one.
    /// </summary>
    public static class ASTransfer
    {
        /// <summary>
        /// Applies the global rules, with no route days.
        /// </summary>
        public static void SetGlobalTransferables(List<TransferableOneWay> transferables, Map map)
        {
            Apply(transferables, map, 0, false);
        }

        /// <summary>
        /// Applies every rule, with the route's days.
        /// </summary>
        public static void SetTransferables(List<TransferableOneWay> transferables, Map map, int days)
        {
            Apply(transferables, map, days, true);
        }

        private static void Apply(List<TransferableOneWay> transferables, Map map, int routeDays, bool perPawn)
        {
            List<AERule> rules = AEMapComp.GetSingleton(map).Rules.Where(r => r.Active).ToList();
            IEnumerable<AERule> ordered = rules.Where(r => IsGlobal(r) && !r.ProcessLast)
                .Concat(rules.Where(r => perPawn && !IsGlobal(r)))
                .Concat(rules.Where(r => r.ProcessLast));
            foreach (AERule rule in ordered)
            {
                ApplyRule(rule, transferables, routeDays);
            }
        }

        /// <summary>
        /// Global when it has no per-pawn filter or is processed last, as AERule.DrawProperties shows.
        /// </summary>
        private static bool IsGlobal(AERule rule)
        {
            return IsEmpty(rule.Nodes[1].RootNode) || rule.ProcessLast;
        }

        private static bool IsEmpty(RuleNode node)
        {
            return node.Filters.Count + node.Groups.Count == 0;
        }

        /// <summary>
        /// Fills the rule's items in list order, each up to its stack count, until the quantity or
        /// weight for all of them is met; the rest get 0.
        /// </summary>
        private static void ApplyRule(AERule rule, List<TransferableOneWay> transferables, int routeDays)
        {
            RuleNode caravan = rule.Nodes[0].RootNode;
            if (IsEmpty(caravan))
            {
                return;
            }

            int units = rule.Days + (rule.UseMapDays ? routeDays : 0);
            if (units == 0)
            {
                units = 1;
            }
            if (!IsGlobal(rule))
            {
                units *= transferables.Count(t => t.AnyThing is Pawn && t.CountToTransfer > 0 && rule.Nodes[1].RootNode.Matches(t));
            }

            // With neither a quantity nor a weight, each unit is one item.
            bool weighed = rule.MaxWeight != 0f;
            int countLeft = rule.Quantity != 0 ? rule.Quantity * units : (weighed ? int.MaxValue : units);
            float massLeft = rule.MaxWeight * units;

            foreach (TransferableOneWay t in transferables.Where(t => !(t.AnyThing is Pawn) && caravan.Matches(t)))
            {
                int count = Math.Min(t.MaxCount, countLeft);
                float mass = t.ThingDef.BaseMass;
                if (weighed && mass > 0f)
                {
                    count = Math.Min(count, (int)(massLeft / mass));
                }
                t.AdjustTo(count);
                countLeft -= count;
                massLeft -= count * mass;
            }
        }
    }
}
