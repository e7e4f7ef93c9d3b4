/// <summary>
/// One SW row of the national capabilities chart, a plain holder filled either by the full
/// constructor or field by field. NationalCapabilitiesChartEntry indexes it under type + variant.
/// Counter adds its sorting value to the SupportWeapon base of 13000 to order support weapons among
/// themselves.
/// </summary>
public class SWCapability
{
    public string type;
    public string variant;
    public int sorting;
    public float fp;
    public float range;
    public float pp;
    public int rateOfFire;
    public int breakdownNumber;
    public int repairNumber;
    public int removalNumber;
    public int bpv;
    public float rf;
    
    // --- constructor ---
    
    public SWCapability()
    {
    }

    public SWCapability(
        string type_,
        string variant_,
        int sorting_,
        float fp_,
        float range_,
        float pp_,
        int rateOfFire_,
        int breakdownNumber_,
        int repairNumber_,
        int removalNumber_,
        int bpv_,
        float rf_)
    {
        this.type = type_;
        this.variant = variant_;
        this.sorting = sorting_;
        this.fp = fp_;
        this.range = range_;
        this.pp = pp_;
        this.rateOfFire = rateOfFire_;
        this.breakdownNumber = breakdownNumber_;
        this.repairNumber = repairNumber_;
        this.removalNumber = removalNumber_;
        this.bpv = bpv_;
        this.rf = rf_;
    }
}
