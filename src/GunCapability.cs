/// <summary>
/// Holds a gun's type and variant strings, both null until set.
/// </summary>
public class GunCapability
{
    public string type;
    public string variant;

    // --- constructor ---

    public GunCapability()
    {
    }
}
