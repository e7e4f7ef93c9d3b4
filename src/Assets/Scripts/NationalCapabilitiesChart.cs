/*
 * Loads a per-nationality chart of unit capabilities from an XML file and answers MMC, SMC and SW
 * capability lookups by nationality. LoadChart reads and deserializes the file, then builds a
 * nationality index over the entries. Every lookup goes through that index to the matching entry,
 * which resolves the rest of the key. The replacement getters fetch a capability and return one of
 * its fields.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

public class NationalCapabilitiesChart : AbstractFact
{
    public static string NAME = "NationalCapabilitiesChart";

    public List<NationalCapabilitiesChartEntry> entries;
    /// <summary>
    /// Deserialization does not fill this, so it stays null until SetEntriesByNationality runs.
    /// Lookups on a chart not built by LoadChart therefore fail.
    /// </summary>
    Dictionary<string, NationalCapabilitiesChartEntry> entriesByNationality;

    // --- constructor ---

    public NationalCapabilitiesChart()
    {
    }

    // --- AbstractFact ---

    public override void IsInitialized()
    {
        this.vM.Log("NationalCapabilitiesChart created");
    }

    // --- public ---

    public MMCCapability GetMMCCapability(string nationality, string clazz, string type, string variant)
    {
        // An unknown nationality throws KeyNotFoundException from the indexer.
        return this.entriesByNationality[nationality].GetMMCCapability(clazz, type, variant);
    }

    public SMCCapability GetSMCCapability(string nationality, string type, string morale, string leadershipDRM)
    {
        return this.entriesByNationality[nationality].GetSMCCapability(type, morale, leadershipDRM);
    }

    public SWCapability GetSWCapability(string nationality, string type, string variant)
    {
        return this.entriesByNationality[nationality].GetSWCapability(type, variant);
    }

    public string GetMMCReplacementClazz(string nationality, string clazz, string type, string variant)
    {
        return this.GetMMCCapability(nationality, clazz, type, variant).replacementClazz;
    }

    public string GetMMCReplacementVariant(string nationality, string clazz, string type, string variant)
    {
        return this.GetMMCCapability(nationality, clazz, type, variant).replacementVariant;
    }

    public string GetSMCReplacementMorale(string nationality, string type, string morale, string leadershipDRM)
    {
        return this.GetSMCCapability(nationality, type, morale, leadershipDRM).leaderReplacementMorale;
    }

    public string GetSMCReplacementLeadershipDRM(string nationality, string type, string morale, string leadershipDRM)
    {
        return this.GetSMCCapability(nationality, type, morale, leadershipDRM).leaderReplacementLeadershipDRM;
    }

    public static NationalCapabilitiesChart LoadChart(ViewManager vM)
    {
        vM.Log("Loading NationalCapabilitiesChart...");
        string load = "";
        // The charts directory setting is joined directly to NAME, so it must already end with a
        // path separator.
        using (StreamReader stream = new StreamReader(Game.CONFIG[Game.CONFIG_DIR_CHARTS] + NationalCapabilitiesChart.NAME))
        {
            load = stream.ReadToEnd();
        }
        NationalCapabilitiesChart chart = (NationalCapabilitiesChart)Game.DeserializeObject(load, new XmlSerializer(typeof(NationalCapabilitiesChart)));
        // This must run after deserialization, because the index is built from the deserialized
        // entries list.
        chart.SetEntriesByNationality();
        vM.Log("NationalCapabilitiesChart loaded");

        return chart;
    }

    // --- private ---

    private void SetEntriesByNationality()
    {
        this.entriesByNationality = new Dictionary<string, NationalCapabilitiesChartEntry>();
        foreach (NationalCapabilitiesChartEntry entry in this.entries)
        {
            // Each entry builds its own class and type lookups before it is indexed, so lookups
            // reached through this dictionary find them ready.
            entry.RegisterEntriesByClazzAndType();
            // Add throws ArgumentException on a repeated nationality, so each nationality may
            // appear only once in the chart file.
            this.entriesByNationality.Add(entry.nationality, entry);
        }
    }
}
