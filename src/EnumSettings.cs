/*
 * Defines byte-backed option enums; Late skips 3, taking explicit value 4.
 */
namespace RWAutoCaravanEquip
{
    internal enum ConformType : byte
    {
        FreeForm,
        Global,
        Per,
        Late = 4
    }

    public enum PresetSearchType : byte
    {
        ExactNamed,
        Prefix,
        Contains
    }
}
