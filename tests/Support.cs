using System;
using RWAutoCaravanEquip;
using UnityEngine;
using Verse;
using Xunit;

// The stand-ins hold static state (current game, window stack): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A window, opened at once, that draws what a test hands it, as the library's rule editor or
    /// filter column does.
    /// </summary>
    internal class Host : Window
    {
        private readonly Action<Rect> draw;

        public Host(Action<Rect> draw)
        {
            this.draw = draw;
            Find.WindowStack.Add(this);
        }

        public override void DoWindowContents(Rect inRect) => draw(inRect);
    }

    internal static class Rules
    {
        /// <summary>
        /// A wizard choice with a filter, its data and tags (each tag followed by its value).
        /// </summary>
        public static WizChoice Choice(WizChoice parent, Type filter, int root, string data, params object[] tags)
        {
            WizChoice choice = new WizChoice { Parent = parent, Filter = filter.Name, FilterRoot = root };
            choice.FilterContainer = new RWASFilterLib.FilterContainer(filter);
            choice.FilterContainer.FilterData.Add(data);
            for (int i = 0; i < tags.Length; i += 2)
            {
                choice.Tags.Add((string)tags[i]);
                choice.TagValue.Add(tags[i + 1]);
            }
            return choice;
        }

        public static AERule Rule(WizChoice leaf) => new AERule(leaf);
    }
}
