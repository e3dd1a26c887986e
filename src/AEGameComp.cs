/*
 * Watches the GUI each frame for a caravan-forming dialog on a player home map. The first time it
 * sees that dialog, it either opens a preset picker or applies global transferables. Later, once
 * the dialog has closeOnAccept set and a destination other than its own tile, it reads the route's
 * travel time through reflection and applies transferables sized in days. CanCache, dialogcache
 * and assigned carry this state from frame to frame. DoubleRoute is saved with the game and read
 * and written through the static DoubleDays property.
 */
using System.Linq;
using System.Reflection;

using RimWorld;
using RimWorld.Planet;

using UnityEngine;
using Verse;

namespace RWAutoCaravanEquip
{
    public class AEGameComp : GameComponent
    {
        public AEGameComp(Game game)
        { }


        /// <summary>
        /// The dialog being tracked across frames; it stays set until that dialog is closed while
        /// not choosing a route.
        /// </summary>
        private Dialog_FormCaravan dialogcache = null;
        /// <summary>
        /// True while no dialog is tracked; setting it to false makes the first-sight step run only
        /// once for each dialog.
        /// </summary>
        private bool CanCache = true;
        /// <summary>
        /// Reset when a new dialog is cached and set after a successful route assignment, so
        /// SetTransferables runs at most once for each cached dialog.
        /// </summary>
        private bool assigned = false;

        /// <summary>
        /// When true, travel days are doubled before they are handed to
        /// ASTransfer.SetTransferables; saved under "DoubleRoute".
        /// </summary>
        private bool DoubleRoute = false;

        public override void ExposeData()
        {
            Scribe_Values.Look(ref DoubleRoute, "DoubleRoute", false);
            base.ExposeData();
        }

        /// <summary>
        /// Reads false outside the Playing state; in that state the getter dereferences the
        /// component without a null check. The setter ignores writes outside Playing and when the
        /// component is missing.
        /// </summary>
        public static bool DoubleDays
        {
            get
            {
                return (Current.ProgramState == ProgramState.Playing && Current.Game.GetComponent<AEGameComp>().DoubleRoute);
            }
            set
            {
                if (Current.ProgramState == ProgramState.Playing)
                {
                    var gameComp = Current.Game.GetComponent<AEGameComp>();
                    if (gameComp != null && gameComp.DoubleRoute != value)
                    {
                        gameComp.DoubleRoute = value;
                    }
                }
            }
        }

        public override void GameComponentOnGUI()
        {
            base.GameComponentOnGUI();
            // All tracking happens only while some window forces a pause; the caravan dialog is
            // located with WindowOfType.
            if (Find.WindowStack.WindowsForcePause)
            {
                if (CanCache)
                {
                    var fc = Find.WindowStack.WindowOfType<Dialog_FormCaravan>();
                    if (fc != null)
                    {
                        // The dialog's tile must belong to a player home map; otherwise nothing is
                        // cached and the search repeats next frame.
                        var map = Find.Maps.FirstOrDefault(x => x.IsPlayerHome && x.Tile == fc.CurrentTile);
                        if (map != null)
                        {
                            dialogcache = fc;
                            CanCache = false;
                            assigned = false;
                            // The picker opens only when ShowPresetSelect is set and at least one
                            // preset exists; in every other case the global transferables are
                            // applied at once.
                            if (map.GetComponent<AEMapComp>().ShowPresetSelect && map.GetComponent<AEMapComp>().Presets != null
                                && map.GetComponent<AEMapComp>().Presets.Count > 0)
                            {
                                Find.WindowStack.Add(new PresetSelect(map, fc.transferables));
                            }
                            else
                            {
                                ASTransfer.SetGlobalTransferables(fc.transferables, map);
                            }
                        }
                    }
                }
                else if (!CanCache && dialogcache != null)
                {
                    // A closed dialog releases the cache only when choosingRoute is false, so the
                    // tracking survives while a route is being picked.
                    if (dialogcache.IsOpen == false)
                    {
                        if (dialogcache.choosingRoute == false)
                        {
                            dialogcache = null;
                            CanCache = true;
                        }
                    }
                    else if (dialogcache.IsOpen == true && assigned == false)
                    {
                        // Any exception from the reflection or the transfer step is swallowed,
                        // which leaves assigned false, so the attempt repeats on the next frame.
                        try
                        {
                            if (dialogcache.closeOnAccept == true)
                            {
                                int destinationTile;

                                // The private destinationTile field is read; -1 is treated as no
                                // destination, and so is a destination equal to the dialog's own
                                // tile.
                                destinationTile = (int)typeof(Dialog_FormCaravan).GetField("destinationTile", BindingFlags.NonPublic | BindingFlags.Instance)
                                    .GetValue(dialogcache);

                                if (destinationTile != -1 && destinationTile != dialogcache.CurrentTile)
                                {
                                    float days;

                                    // The ticks are cast to int, then divided by 60000 ticks per
                                    // day. For example, 90000 ticks gives 1.5 days; with doubling
                                    // that becomes 3, and CeilToInt passes 3, while without
                                    // doubling ceil(1.5) gives 2.
                                    days = (int)typeof(Dialog_FormCaravan).GetProperty("TicksToArrive", BindingFlags.NonPublic | BindingFlags.Instance)
                                        .GetValue(dialogcache, null) / 60000f;

                                    if (DoubleDays && days != 0)
                                    {
                                        days *= 2;
                                    }

                                    // Unlike the first-sight lookup, this one does not require
                                    // IsPlayerHome.
                                    var map = Find.Maps.FirstOrDefault(x => x.Tile == dialogcache.CurrentTile);
                                    if (map != null)
                                    {
                                        var mapcomp = AEMapComp.GetSingleton(map);
                                        if (mapcomp != null)
                                        {
                                            ASTransfer.SetTransferables(dialogcache.transferables, mapcomp.map, Mathf.CeilToInt(days));
                                            assigned = true;
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }
    }
}
