/// <summary>
/// One SMC row of the national capabilities chart, which NationalCapabilitiesChartEntry indexes
/// under type + morale + leadershipDRM. The two leaderReplacement fields are not constructor
/// parameters and are only set directly.
/// </summary>
public class SMCCapability
{
    public string type;
    public int morale;
    public int brokenMorale;
    public int leadershipDRM;
    public int bpv;
    public string leaderReplacementMorale;
    public string leaderReplacementLeadershipDRM;
    
    // --- constructor ---
    
    public SMCCapability()
    {
    }

    public SMCCapability(string type_, int morale_, int brokenMorale_, int leadershipDRM_, int bpv_)
    {
        this.type = type_;
        this.morale = morale_;
        this.brokenMorale = brokenMorale_;
        this.leadershipDRM = leadershipDRM_;
        this.bpv = bpv_;
    }
}
