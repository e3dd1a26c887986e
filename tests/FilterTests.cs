/*
 * Checks the primary-weapon filter and the whole-outfit apparel filter in two ways. First,
 * CheckItem and DataFromTradeable are run against colonists built by Wearing. Then each filter's
 * widget is drawn in a Host window and clicked between RenderStarted and RenderStopped, and the
 * test checks the data list the clicks leave behind. NewGame runs first in each test so the
 * colonists come from a fresh game.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using RWAutoCaravanEquip.Filters;
using Verse;
using Xunit;
using static Example.Colony;

namespace Tests
{
    /// <summary>
    /// The weapon and apparel filters and their widgets.
    /// </summary>
    public class FilterTests
    {
        /// <summary>
        /// Pass null as the weapon for an unarmed colonist; the wrapper is the form both CheckItem
        /// and DataFromTradeable take.
        /// </summary>
        private static TransferableOneWay Wearing(ThingDef weapon, params ThingDef[] apparel) => new TransferableOneWay(Colonist(weapon, apparel));

        [Fact]
        public void WeaponFilterMatchesThePrimaryWeaponAndItsWidgetPicksWeapons()
        {
            NewGame();
            FilterGearWeapon filter = new FilterGearWeapon();
            List<string> data = new List<string> { Revolver.defName };
            Assert.True(filter.CheckItem(Wearing(Revolver), data));
            Assert.False(filter.CheckItem(Wearing(Knife), data));
            // An unarmed colonist fails even though the data list is not empty.
            Assert.False(filter.CheckItem(Wearing(null), data));
            Assert.Equal(data, filter.DataFromTradeable(Wearing(Revolver)));

            new Host(rect => filter.DrawWidget(rect, data));
            // Opening the ranged category alone leaves the selection as it was.
            filter.RenderStarted(data, null);
            Root.Click("RWAutoSell.FGWeaponRanged".Translate());
            filter.RenderStopped(data, null);
            Assert.Equal(new[] { Revolver.defName }, data);

            filter.RenderStarted(data, null);
            Root.Click("RWAutoSell.FGWeaponMelee".Translate());
            // Picking the knife replaces the revolver instead of joining it, so the data holds one
            // weapon.
            Root.Click(Knife.defName);
            filter.RenderStopped(data, null);
            Assert.Equal(new[] { Knife.defName }, data);
        }

        [Fact]
        public void ApparelFilterMatchesAWholeOutfitAndItsWidgetOffersWhatFits()
        {
            NewGame();
            FilterGearArmour filter = new FilterGearArmour();
            // Every listed piece must be worn, but extra worn pieces such as the pants do not stop
            // a match.
            Assert.True(filter.CheckItem(Wearing(null, Parka, Pants), new List<string> { Parka.defName }));
            Assert.False(filter.CheckItem(Wearing(null, Parka), new List<string> { Parka.defName, Pants.defName }));
            // An empty list does not match a colonist wearing nothing.
            Assert.False(filter.CheckItem(Wearing(null), new List<string>()));
            // The outfit comes back in the order it was put on.
            Assert.Equal(new[] { Parka.defName, Pants.defName }, filter.DataFromTradeable(Wearing(null, Parka, Pants)));

            List<string> data = new List<string>();
            new Host(rect => filter.DrawWidget(rect, data));
            filter.RenderStarted(data, null);
            Root.Click("Torso");
            Root.Click(Parka.defName);
            Root.Click("Torso");
            // The duster shares the parka's layer and body part.
            Assert.Throws<System.InvalidOperationException>(() => Root.Click(Duster.defName));
            Root.Click(Shirt.defName);
            // This click on the parka takes it out again, leaving only the shirt.
            Root.Click(Parka.defName, true);
            filter.RenderStopped(data, null);

            Assert.Equal(new[] { Shirt.defName }, data);
        }
    }
}
