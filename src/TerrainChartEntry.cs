/// <summary>
/// One terrain row, keyed by name. TerrainChart matches the name against the full type name of a
/// Terrain2D. TerrainChart reads the infantry movement cost, tem, obstacleLevel, isHindrance and
/// isConcealment. isConcealment is not a constructor parameter, so it stays false unless assigned
/// directly.
/// </summary>
public class TerrainChartEntry
{
    public string name;
    public float mfInfantry;
    public float mfCavalry;
    public float mfHorseDrawn;
    public float mpMotorcycle;
    public float mpArmoredCar;
    public float mpFullyTracked;
    public float mpHalftrack;
    public float mpTruck;
    public float tem;
    public float obstacleLevel;
    public bool isHindrance;
    public bool isConcealment;
    public bool isDepression;

    // constructors

    public TerrainChartEntry()
    {
    }

    public TerrainChartEntry(
        string name_,
        float mfInfantry_,
        float mfCavalry_,
        float mfHorseDrawn_,
        float mpMotorcycle_,
        float mpArmoredCar_,
        float mpFullyTracked_,
        float mpHalftrack_,
        float mpTruck_,
        float tem_,
        float obstacleLevel_,
        bool isHindrance_,
        bool isDepression_
        )
    {
        this.name = name_;
        this.mfInfantry = mfInfantry_;
        this.mfCavalry = mfCavalry_;
        this.mfHorseDrawn = mfHorseDrawn_;
        this.mpMotorcycle = mpMotorcycle_;
        this.mpArmoredCar = mpArmoredCar_;
        this.mpFullyTracked = mpFullyTracked_;
        this.mpHalftrack = mpHalftrack_;
        this.mpTruck = mpTruck_;
        this.tem = tem_;
        this.obstacleLevel = obstacleLevel_;
        this.isHindrance = isHindrance_;
        this.isDepression = isDepression_;
    }
}
