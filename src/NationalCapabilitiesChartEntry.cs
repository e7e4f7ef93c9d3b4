/*
 * Holds one nationality's capability tables as public lists, plus private dictionaries that find
 * an entry by a composite text key. The dictionaries start empty, so RegisterEntriesByClazzAndType
 * must run once after the lists are set and before any Get call. A key that was never registered
 * makes a Get method throw KeyNotFoundException.
 */
using System.Collections.Generic;

public class NationalCapabilitiesChartEntry
{
    public string nationality;
    public float leaderGenerationFactor;
    public int heatOfBattleDRM;
    public int smoke;
    public List<MMCCapability> mmcCapabilities;
    public List<SMCCapability> smcCapabilities;
    public List<SWCapability> swCapabilities;
    public List<GunCapability> gunCapabilities;

    /// <summary>
    /// Keys are plain concatenations with no separator. For example, clazz "A", type "B" and
    /// variant "1" give "AB1", so entries whose fields join to the same text share one key.
    /// </summary>
    Dictionary<string, MMCCapability> mmcEntriesIndexed;
    Dictionary<string, SMCCapability> smcEntriesIndexed;
    Dictionary<string, SWCapability> swEntriesIndexed;
    Dictionary<string, GunCapability> gunEntriesIndexed;

    public NationalCapabilitiesChartEntry()
    {
        mmcEntriesIndexed = new Dictionary<string, MMCCapability>();
        smcEntriesIndexed = new Dictionary<string, SMCCapability>();
        swEntriesIndexed = new Dictionary<string, SWCapability>();
        gunEntriesIndexed = new Dictionary<string, GunCapability>();
    }

    public NationalCapabilitiesChartEntry(string nationality_, float leaderGenerationFactor_, int heatOfBattleDRM_, int smoke_, List<MMCCapability> mmcCapabilities_, List<SMCCapability> smcCapabilities_, List<SWCapability> swCapabilities_, List<GunCapability> gunCapabilities_) : this()
    {
        this.nationality = nationality_;
        this.leaderGenerationFactor = leaderGenerationFactor_;
        this.heatOfBattleDRM = heatOfBattleDRM_;
        this.smoke = smoke_;
        this.mmcCapabilities = mmcCapabilities_;
        this.smcCapabilities = smcCapabilities_;
        this.swCapabilities = swCapabilities_;
        this.gunCapabilities = gunCapabilities_;
    }

    // --- public ---

    public MMCCapability GetMMCCapability(string clazz, string type, string variant)
    {
        return this.mmcEntriesIndexed[clazz + type + variant];
    }

    /// <summary>
    /// Callers pass morale and leadership DRM as text, matching how the registration step turned
    /// the int fields into strings. Type "X", morale 8 and DRM -1 give the key "X8-1".
    /// </summary>
    public SMCCapability GetSMCCapability(string type, string morale, string leadershipDRM)
    {
        return this.smcEntriesIndexed[type + morale + leadershipDRM];
    }

    public SWCapability GetSWCapability(string type, string variant)
    {
        return this.swEntriesIndexed[type + variant];
    }

    public GunCapability GetGunCapability(string type, string variant)
    {
        return this.gunEntriesIndexed[type + variant];
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a duplicate key. A second call therefore throws
    /// once any list is non-empty, and the same happens when two entries in a list share a key.
    /// </summary>
    public void RegisterEntriesByClazzAndType()
    {
        foreach (MMCCapability entry in this.mmcCapabilities)
		{
			this.mmcEntriesIndexed.Add(entry.clazz + entry.type + entry.variant, entry);
		}
		foreach (SMCCapability entry in this.smcCapabilities)
		{
			this.smcEntriesIndexed.Add(entry.type + entry.morale + entry.leadershipDRM, entry);
		}
		foreach (SWCapability entry in this.swCapabilities)
		{
			this.swEntriesIndexed.Add(entry.type + entry.variant, entry);
		}
        foreach (GunCapability entry in this.gunCapabilities)
		{
			this.gunEntriesIndexed.Add(entry.type + entry.variant, entry);
		}
    }
}
