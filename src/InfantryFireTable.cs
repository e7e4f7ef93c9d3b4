using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Infantry Fire Table, loaded from its XML chart file. It registers itself on ww2t once
/// initialized.
/// </summary>
public class InfantryFireTable : AbstractFact
{
    public static string NAME = "InfantryFireTable";

    public List<float> firepowerColumns;    // FP of each column, ascending: 1, 2, 4, 6, 8, 12, 16, 20, 24, 30, 36
    public List<float> ordnanceCalibers;    // HE equivalency: smallest caliber (mm) firing on each column
    public int lowestFinalDR;               // final DR of the first row (and lower); the last row is for its DR and higher
    public List<string> rows;               // one row per final DR, a result per column: "2KIA K/2 1MC NMC PTC -"

    // --- constructor ---

    public InfantryFireTable()
    {
    }

    // --- AbstractFact ---

    public override void IsInitialized()
    {
        base.IsInitialized();
        this.ww2t.infantryFireTable = this;
        this.vM.Log("InfantryFireTable created");
    }

    // --- public ---

    public void UnloadChart()
    {
        this.vM.Log("InfantryFireTable unloaded");
    }

    // column of fp (1 = first column, 0 = less FP than the first column), shifted by columnShift columns
    public int GetFirepowerColumn(float fp, int columnShift)
    {
        // With the listed columns, fp 5 gives column 3 (FP 4). A shift of +1 gives 4 (FP 6). fp 50
        // gives 11, and any shift upward stays clamped at 11. A shift down to 0 means no attack.
        int column = 0;
        while (column < this.firepowerColumns.Count && fp >= this.firepowerColumns[column])
        {
            column++;
        }
        if (column == 0)
        {
            return 0;
        }
        return Math.Max(0, Math.Min(this.firepowerColumns.Count, column + columnShift));
    }

    // FP of the column of fp, shifted by columnShift columns (0 if below the first column)
    public float GetFirepower(float fp, int columnShift)
    {
        int column = this.GetFirepowerColumn(fp, columnShift);
        return column == 0 ? 0 : this.firepowerColumns[column - 1];
    }

    // FP of the HE equivalent of a caliber, shifted by columnShift columns (e.g. -1 for AP as HE against infantry)
    public float GetOrdnanceFirepower(float caliber, int columnShift)
    {
        // A caliber picks the column of the same index, so ordnanceCalibers must not have more
        // entries than firepowerColumns.
        int column = 0;
        while (column < this.ordnanceCalibers.Count && caliber >= this.ordnanceCalibers[column])
        {
            column++;
        }
        return column == 0 ? 0 : this.GetFirepower(this.firepowerColumns[column - 1], columnShift);
    }

    // result of an attack with fp at the final DR originalDR + drm, the column shifted by shiftColumn (-1 when cowering)
    public InfantryFireTableResult GetResult(float fp, float originalDR, float drm, int shiftColumn = 0)
    {
        int column = this.GetFirepowerColumn(fp, shiftColumn);
        if (column == 0)
        {
            return new InfantryFireTableResult(InfantryFireTableResult.NONE, 0, 0, drm);
        }
        // Floor copes with fractional DRMs, and out-of-range totals use the first or last row.
        // With a lowestFinalDR of 0, DR 7 with DRM -2 gives row 5.
        int row = Math.Max(0, Math.Min(this.rows.Count - 1, (int)Math.Floor(originalDR + drm) - this.lowestFinalDR));
        // Cells are split on spaces, so a cell must not contain one.
        string cell = this.rows[row].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[column - 1];

        string letters = string.Empty;
        string digits = string.Empty;
        // Letters and digits are collected separately, whatever their order. "2KIA" gives kia/2,
        // "K/2" gives k/2, and "-" gives none/0.
        foreach (char c in cell)
        {
            if (char.IsDigit(c))
            {
                digits += c;
            }
            else if (char.IsLetter(c))
            {
                letters += c;
            }
        }
        string result = letters == string.Empty ? InfantryFireTableResult.NONE : letters.ToLower();
        int number = digits == string.Empty ? 0 : int.Parse(digits);

        return new InfantryFireTableResult(result, number, this.firepowerColumns[column - 1], drm);
    }

    public static InfantryFireTable LoadChart(ViewManager vM)
    {
        vM.Log("Loading InfantryFireTable...");
        string load = "";
        // The file name is appended to the charts directory as it stands, with no separator or
        // extension added.
        using (StreamReader stream = new StreamReader(Game.CONFIG[Game.CONFIG_DIR_CHARTS] + InfantryFireTable.NAME))
        {
            load = stream.ReadToEnd();
        }
        InfantryFireTable infantryFireTable = (InfantryFireTable)Game.DeserializeObject(load, new XmlSerializer(typeof(InfantryFireTable)));
        vM.Log("InfantryFireTable loaded");

        return infantryFireTable;
    }
}
