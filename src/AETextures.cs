/*
 * Loads the two filter icons from the mod's textures once, at startup, through ContentFinder, and
 * holds them for the filters to draw.
 */
using UnityEngine;
using Verse;

namespace RWAutoCaravanEquip
{
    /// <summary>
    /// The filters' icons, under Textures/RWAutoCaravanEquip.
    /// </summary>
    [StaticConstructorOnStartup]
    public static class AETextures
    {
        public static readonly Texture2D FGear = ContentFinder<Texture2D>.Get("RWAutoCaravanEquip/FGear");
        public static readonly Texture2D FGearA = ContentFinder<Texture2D>.Get("RWAutoCaravanEquip/FGearA");
    }
}
