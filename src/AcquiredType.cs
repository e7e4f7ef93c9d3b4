// acquisition of a gun (Acquired.typeID): a Location (Normal) or a whole hex (Area)
public enum AcquiredType
{
    Normal,
    /// <summary>
    /// Alias of Normal, so both names stand for the same stored value.
    /// </summary>
    Location = Normal,
    Area
}
