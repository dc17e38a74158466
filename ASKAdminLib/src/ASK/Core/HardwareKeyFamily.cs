namespace ASK.Core
{
    /// <summary>
    /// iButton families that can hold keys, told apart by the family code (first byte) of the ROM id:
    /// 0x18 DS1963, 0x04 DS1994, 0x0C DS1996.
    /// </summary>
    public enum HardwareKeyFamily
    {
        kDS1963_Family,
        kDS1994_Family,
        kDS1996_Family
    }
}
