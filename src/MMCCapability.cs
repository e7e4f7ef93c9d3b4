/// <summary>
/// Plain holder of capability values in public fields, identified by the clazz, type and variant
/// strings, with a parameterless constructor so a caller can fill it field by field; it has no
/// logic.
/// </summary>
public class MMCCapability
{
    public static string REPLACEMENT_CLAZZ_NA = "NA";
    public static string REPLACEMENT_CLAZZ_ELR5 = "ELR5";

    public string clazz;
    public string type;
    public string variant;
    public int sorting;
    public float fp;
    public float range;
    public int morale;
    public int brokenMorale;
    public bool assaultFire;
    public bool sprayingFire;
    public int smokePlacementExponent;
    public int bpv;
    public string replacementClazz;
    public string replacementVariant;

    // --- constructor ---

    public MMCCapability()
    {
    }
}
