// one result of the Infantry Fire Table: what (KIA, K = casualty reduction, MC, NMC, PTC or none) and its number,
// e.g. "2KIA" is KIA/2, "K/1" is K/1, "1MC" is MC/1
public class InfantryFireTableResult
{
    public static string KIA = "kia";
    public static string CR = "k";
    public static string MC = "mc";
    public static string NMC = "nmc";
    public static string PTC = "ptc";
    public static string NONE = "none";

    public string result;
    public int number;
    public float fpIFT;
    public float drm;
    public bool causesRubble;

    /// <summary>
    /// causesRubble always starts false.
    /// </summary>
    public InfantryFireTableResult(string result_, int number_, float fpIFT_, float drm_)
    {
        result = result_;
        number = number_;
        fpIFT = fpIFT_;
        drm = drm_;
        causesRubble = false;
    }

    // an HE KIA may rubble a building Location: the rubble dr must not exceed the KIA number
    public bool couldCauseRubble
    {
        get { return result == KIA; }
    }

    /// <summary>
    /// This is 0 for any result but KIA.
    /// </summary>
    public int rubbleKIANumber
    {
        get { return result == KIA ? number : 0; }
    }

    // broken units attacked with NMC or worse become DM again
    public bool inflictsDMOnAlreadyBrokenUnits
    {
        get { return result != NONE && result != PTC; }
    }
}
