// an enemy unit in LOS of a unit; two entries are the same when they name the same unit (List.Contains / IndexOf / Remove)
public class LOSUnit
{
    public Unit unit;
    public bool isLOSWithHindrance;

    public LOSUnit(Unit unit_, bool isLOSWithHindrance_)
    {
        unit = unit_;
        isLOSWithHindrance = isLOSWithHindrance_;
    }

    public override bool Equals(object obj)
    {
        LOSUnit losUnit = obj as LOSUnit;
        return losUnit != null && losUnit.unit == unit;
    }

    public override int GetHashCode()
    {
        return unit.GetHashCode();
    }
}
