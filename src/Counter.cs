/*
 * Base class for pieces placed on the map. IsInitialized computes a base sorting value from the
 * concrete type and resolves the location from locationID, then puts the counter on that
 * location's hex. It then starts the animation if isAnimated is set and none is running. Drawing
 * order is the sorting value plus a per-hex offset, and screen position is the hex center plus a
 * per-type offset. Display changes go to the view manager by name. Remove flags the counter, stops
 * a running animation and refreshes it, without taking it off its hex.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[XmlInclude(typeof(PlayerCounter))]
[XmlInclude(typeof(MapCounter))]
public class Counter : AbstractFact
{
    public static int NONE = -1;

    /// <summary>
    /// Base sorting value per concrete type, keyed by the type's full name from ToString. For
    /// support weapons, guns, half squads, crews, squads and leaders, SetSorting adds a per-counter
    /// amount on top of this value. Foxhole and Trench share the value 10.
    /// </summary>
    static public Dictionary<string, int> SORTING_ORDER = new Dictionary<string, int>()
    {
        { typeof(SupportWeapon).ToString(), 13000 },
        { typeof(Gun).ToString(), 13500 },
        { typeof(Dummy).ToString(), 10500 },
        { typeof(HalfSquad).ToString(), 11500 },
        { typeof(Crew).ToString(), 11000 },
        { typeof(Squad).ToString(), 12000 },
        { typeof(Leader).ToString(), 14000 },
        { typeof(Sniper).ToString(), 4010 },
        { typeof(Acquired).ToString(), 13 },
        { typeof(ResidualFirepower).ToString(), 14 },
        { typeof(FireLaneResidualFirepower).ToString(), 15 },
        { typeof(SmokeGrenade).ToString(), 16 },
        { typeof(SmokeShell).ToString(), 17 },
        { typeof(SmokeDrifted).ToString(), 18 },
        { typeof(SetupArea).ToString(), 4000 },
        { typeof(Rubble).ToString(), 9 },
        { typeof(Foxhole).ToString(), 10 },
        { typeof(Trench).ToString(), 10 },
    };

    /// <summary>
    /// Offset from the hex center per type, read by GetPositionInHex. Any counter for which
    /// Is(PlayerCounter) holds uses the PlayerCounter entry. Any other type missing here makes the
    /// dictionary lookup throw KeyNotFoundException.
    /// </summary>
    static public Dictionary<string, Vector2> POSITION_IN_HEX = new Dictionary<string, Vector2>()
    {
        { typeof(PlayerCounter).ToString(), new Vector2( 0.195f,  0.15f ) },
        { typeof(ResidualFirepower).ToString(), new Vector2( -0.195f, -0.175f ) },
        { typeof(FireLaneResidualFirepower).ToString(), new Vector2( 0f, 0f ) },
        { typeof(SetupArea).ToString(), new Vector2( -0.195f, -0.175f ) },
        { typeof(SmokeGrenade).ToString(), new Vector2( 0.195f, -0.175f ) },
        { typeof(SmokeShell).ToString(), new Vector2( 0.195f, -0.175f ) },
        { typeof(SmokeDrifted).ToString(), new Vector2( 0.195f, -0.175f ) },
        { typeof(Rubble).ToString(), new Vector2( 0f, 0f) },
        { typeof(Acquired).ToString(), new Vector2( 0.195f, -0.175f ) },
        { typeof(Foxhole).ToString(), new Vector2( 0f, 0f) },
        { typeof(Trench).ToString(), new Vector2( 0f, 0f ) },
    };
    
    /// <summary>
    /// Step between stacked fire-lane residual firepower counters: each index in the location's
    /// list moves the counter 0.2 lower, so index 2 sits 0.4 below the hex center.
    /// </summary>
    static public Vector2 FIRE_LANE_RESIDUAL_FIREPOWER_SPACER = new Vector2(0f, -0.2f);

    public int id;
    public int locationID;
    /// <summary>
    /// Base order set by SetSorting during IsInitialized; GetSorting adds the hex's own offset to
    /// it.
    /// </summary>
    public int sorting;
    /// <summary>
    /// Not serialized; SetLocation rebuilds hex and location from locationID when IsInitialized
    /// runs.
    /// </summary>
    [XmlIgnore] public Hex hex;
    [XmlIgnore] public Location location;
    public bool isRemoved;

    /// <summary>
    /// When isAnimated is true, isAnimationRunning records whether StartAnimation has run. This
    /// keeps IsInitialized from starting the animation twice and makes Remove stop only a running
    /// one.
    /// </summary>
    protected SpriteAnimationDirector animationDirector;
	protected bool isAnimated;
	protected bool isAnimationRunning;

    // --- AbstractFact ---

    public override void IsInitialized()
    {
        base.IsInitialized();
        // Sorting is set before the counter is placed on its hex and refreshed.
        this.SetSorting();
        Location location = this.ww2t.map.GetLocationByID(this.locationID);
        // An unknown location id is only logged, and hex and location keep whatever values they
        // already had.
        if (location == null)
        {
            UnityEngine.Debug.Log("location ID " + this.locationID);
        }
        else
        {
            this.SetLocation(location);
        }
        
		if (isAnimated && !isAnimationRunning)
		{
			StartAnimation();
		}
    }

    public override void Remove()
    {
        this.isRemoved = true;
        if (isAnimated && isAnimationRunning)
		{
			this.StopAnimation();
		}
        this.vM.Display("RefreshCounter", new object[] { this });
    }

    // --- public ---

    public virtual void Refresh()
    {
        this.vM.Display("RefreshCounter", new object[] { this });
    }

    public virtual void Show()
    {
        this.vM.Display("ShowCounter", new object[] { this });
    }

    public virtual void HideDuringSetup()
    {
    }

    public virtual void UnHideDuringSetup()
    {
    }

    /// <summary>
    /// Moves the counter: it leaves the old hex if there is one, then joins the hex of location_
    /// and refreshes. locationID is kept in sync so that a save keeps the move. location_ and its
    /// hex must be non-null.
    /// </summary>
    public virtual void SetLocation(Location location_)
    {
        if (this.hex != null)
        {
            this.hex.RemoveCounter(this);
        }
        this.hex = location_.hex;        
        this.location = location_;
        this.locationID = this.location.id;
        this.hex.AddCounter(this);
        this.Refresh();
    }

    /// <summary>
    /// Requires hex to be set. For example, a PlayerCounter in a hex centered at (3, 2) is drawn at
    /// (3.195, 2.15).
    /// </summary>
    public virtual Vector2 GetPositionInHex()
    {
        Vector2 vector2;
        if (this.Is(typeof(PlayerCounter)))
        {
            vector2 = Counter.POSITION_IN_HEX[typeof(PlayerCounter).ToString()];
        }
        else if (this.Is(typeof(FireLaneResidualFirepower))) 
        {
            vector2 = Counter.POSITION_IN_HEX[typeof(FireLaneResidualFirepower).ToString()];
            vector2 +=  FIRE_LANE_RESIDUAL_FIREPOWER_SPACER * this.location.GetFireLaneResidualFirepowerIndex((FireLaneResidualFirepower)this);
        }
        else
        {
            vector2 = Counter.POSITION_IN_HEX[this.GetType().ToString()];
        }

        return new Vector2(hex.xCenter + vector2.x, hex.yCenter + vector2.y);
    }

    /// <summary>
    /// Without a hex only the base value counts. With a hex, a Dummy whose hex offset is 3 sorts at
    /// 10500 + 3 = 10503.
    /// </summary>
    public virtual int GetSorting()
    {
        int hexSorting = 0;
        if (hex != null) 
        {
            hexSorting = hex.GetCounterSorting(this);
        }
        return sorting + hexSorting;
    }

    // --- private ---

    private void SetSorting()
    {
        int sorting = 0;
        if (this.Is(typeof(SupportWeapon)))
        {
            sorting = Counter.SORTING_ORDER[typeof(SupportWeapon).ToString()];
            SupportWeapon supportWeapon = (SupportWeapon)this;
            // Adds the chart's sorting value for this nationality, type name and variant.
            sorting += this.ww2t.nationalCapabilitiesChart.GetSWCapability(supportWeapon.nationality, supportWeapon.GetType().ToString(), supportWeapon.variant).sorting;
        }
        else if (this.Is(typeof(Gun)))
        {
            sorting = Counter.SORTING_ORDER[typeof(Gun).ToString()];
            Gun gun = (Gun)this;
            // The caliber is floored and weighted by 5, plus the variant, which must be numeric
            // text or int.Parse throws. A 75.0 gun of variant "2" gives 13500 + 375 + 2 = 13877.
            sorting += Mathf.FloorToInt(gun.caliber) * 5 + int.Parse(gun.variant);
        }
        else if (this.Is(typeof(HalfSquad)))
        {
            sorting = Counter.SORTING_ORDER[typeof(HalfSquad).ToString()];
            HalfSquad halfSquad = (HalfSquad)this;
            sorting += this.ww2t.nationalCapabilitiesChart.GetMMCCapability(halfSquad.nationality, halfSquad.clazz, halfSquad.GetType().ToString(), halfSquad.variant).sorting;
        }
        else if (this.Is(typeof(Crew)))
        {
            sorting = Counter.SORTING_ORDER[typeof(Crew).ToString()];
            Crew crew = (Crew)this;
            sorting += this.ww2t.nationalCapabilitiesChart.GetMMCCapability(crew.nationality, crew.clazz, crew.GetType().ToString(), crew.variant).sorting;
        }
        else if (this.Is(typeof(Squad)))
        {
            sorting = Counter.SORTING_ORDER[typeof(Squad).ToString()];
            Squad squad = (Squad)this;
            sorting += this.ww2t.nationalCapabilitiesChart.GetMMCCapability(squad.nationality, squad.clazz, squad.GetType().ToString(), squad.variant).sorting;
        }
        else if (this.Is(typeof(Leader)))
        {
            sorting = Counter.SORTING_ORDER[typeof(Leader).ToString()];
            Leader leaderStack = (Leader)this;
            // Higher morale and a more negative leadership DRM both raise the value. Morale 8 with
            // leadershipDRM -1 gives 14000 + 300 + 40 + 2 = 14342.
            sorting += 300 + (leaderStack.morale - 6) * 20 - leaderStack.leadershipDRM * 2;
        }
        else if(this.Is(typeof(Dummy)))
        {
            sorting = Counter.SORTING_ORDER[typeof(Dummy).ToString()];
        }
        else if (this.Is(typeof(Sniper)))
        {
            sorting = Counter.SORTING_ORDER[typeof(Sniper).ToString()];
        }
        else if (this.Is(typeof(ResidualFirepower)))
        {
            sorting = Counter.SORTING_ORDER[typeof(ResidualFirepower).ToString()];
        }
        else if (this.Is(typeof(FireLaneResidualFirepower)))
        {
            sorting = Counter.SORTING_ORDER[typeof(FireLaneResidualFirepower).ToString()];
        }
        else if (this.Is(typeof(SmokeGrenade)))
        {
            sorting = Counter.SORTING_ORDER[typeof(SmokeGrenade).ToString()];
        }
        else if (this.Is(typeof(SmokeShell)))
        {
            sorting = Counter.SORTING_ORDER[typeof(SmokeShell).ToString()];
        }
        else if (this.Is(typeof(SmokeDrifted)))
        {
            sorting = Counter.SORTING_ORDER[typeof(SmokeDrifted).ToString()];
        }
        else if (this.Is(typeof(Rubble)))
        {
            sorting = Counter.SORTING_ORDER[typeof(Rubble).ToString()];
        }
        else if (this.Is(typeof(Acquired)))
        {
            sorting = Counter.SORTING_ORDER[typeof(Acquired).ToString()];
        }
        else if (this.Is(typeof(Foxhole)))
        {
            sorting = Counter.SORTING_ORDER[typeof(Foxhole).ToString()];
        }
        else if (this.Is(typeof(Trench)))
        {
            sorting = Counter.SORTING_ORDER[typeof(Trench).ToString()];
        }
        else if (this.Is(typeof(SetupArea)))
        {
            sorting = Counter.SORTING_ORDER[typeof(SetupArea).ToString()];
        }

        this.sorting = sorting;
    }

    protected virtual void StartAnimation() 
	{
		this.isAnimationRunning = true;
	}

    /// <summary>
    /// Requires animationDirector to be assigned.
    /// </summary>
    public virtual void StopAnimation()
	{
		this.isAnimationRunning = false;
		this.animationDirector.StopAnimation();
	}
}
