/*
 * Registers the mod with the game; its constructor adds nothing to the base Mod.
 */
using UnityEngine;
using Verse;
using RWASFilterLib;

namespace RWAutoCaravanEquip
{
    public class AEMod : Mod
    {
        public AEMod(ModContentPack modContentPack) : base(modContentPack)
        {

        }
    }
}
