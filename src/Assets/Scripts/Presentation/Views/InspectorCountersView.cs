/*
 * Shows a panel beside an inspected stack that lists its counters as clickable cells, or a
 * property sheet or an event report for one counter. Awake finds the child transforms, builds the
 * collections and parks the panel in Off mode. InspectCounterStack switches to Counters mode and
 * calls GatherStack, the first time only after a coroutine has sized a sprite mask and measured a
 * cell. GatherStack sorts the visible counters with AddCounter's key and lays them out in rows and
 * columns, keeping a two-way map between cells and counter IDs. Selection and button clicks use
 * that map. SetMode always tears down what the previous mode built before it sets up the next one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InspectorCountersView : AbstractView {
	
	//these are assigned via editor
	public GameObject counterRowPrefab;
	public GameObject counterColPrefab;
	public GameObject counterColFlagPrefab;
	public GameObject counterHexDivider;
	public GameObject propertyPrefab;
	public GameObject propertyRowPrefab;
	public GameObject uiSpriteMaskPrefab;
	public GameObject reportEventLinePrefab;
	
	/// <summary>
	/// Each index here is a property ID passed to AddProperty and also indexes propertyValues; both
	/// hold 39 entries, so the two must change together.
	/// </summary>
	private static string[] PROPERTY_NAMES = {"ID", "Type", "Coordinate", "Location", "Nationality", "MF (Lead/Road)", "MF spent", "IPC/PP/Lead=-MF", "Possessed by", "Is Broken", "Move Ended",
												"Lost inherent FP", "Is DM", "Must Rout", "Can Rout","Must CC", "Is Pinned", "PP", "Morale", "Is Wounded", "Leadership DRM", "Setup Turn/Area", "Exhausted (CX)",
												"Repair #", "Level", "DC Op. Placed", "In Melee", "Withdr Melee L#", "SW Usage #", "Breakdown #", "LOS to Unit#", "Spraying Fire", "Assault Fire", "Rate of Fire", "Fire Lane", "Class", "Labor man/ent/cle",
												"Wall Adv", "Acqu Targets"};

	
	private InputManager inputManager;
	#pragma warning disable
	protected InspectorCountersInput inspectorInput;
	/// <summary>
	/// Maps a (row, col) cell to the ID of the counter drawn there; the click handler on each cell
	/// reads it.
	/// </summary>
	public Dictionary<KeyPair, int> counterRowsColsToID;
	
	protected Transform countersPanel;
	protected Transform headlinePanel;
	protected Transform detailsPanel;
	protected Transform countersScrollRect;
	protected Transform countersScrollRectContent;
	
	protected List<Transform> uiCounterRows;
	private List<Transform> hexDividers;
	protected List<List<Image>> uiCounterCols;
	private List<Transform> uiPropertyRows;
	
	protected Dictionary<int, GameObject> counterSprites;
	/// <summary>
	/// Holds the flag that CreateCounterSprite returns by ref; AddCounterToUI turns it into extra
	/// row height.
	/// </summary>
	protected Dictionary<int, int> counterSpriteFlags;
	/// <summary>
	/// Keyed by the position-weighted sort key from AddCounter; the order GatherStack walks comes
	/// from the supplied comparer.
	/// </summary>
	protected SortedList<int, PlayerCounter> countersSorted;
	/// <summary>
	/// Reverse of counterRowsColsToID: element 0 is the row, element 1 the column.
	/// SetHighlightImage uses it to find a counter's cell.
	/// </summary>
	private Dictionary<int, List<int>> counterIDToRowsCols;
	/// <summary>
	/// Selection flag per counter ID; SetHighlightImage turns it into the cell's alpha (1 or 0).
	/// </summary>
	private Dictionary<int, bool> counterIsSelected;
	/// <summary>
	/// Property IDs in the order they were first filled; this order decides the order of the rows
	/// drawn.
	/// </summary>
	private List<int> displayedProperties;
	
	#pragma warning restore
	protected Scrollbar scrollbarCountersVertical;
	/// <summary>
	/// Measured once from the template cell in SetupSpriteMask; AddCounterToUI scales every sprite
	/// to it.
	/// </summary>
	private Vector2 uiCounterImageWorldSize;
	/// <summary>
	/// Stays null until the first SetupSpriteMask run; InspectCounterStack uses this to tell
	/// whether that setup has happened.
	/// </summary>
	protected Transform uiSpriteMask;
	protected RectTransform myRectTransform;
	protected Text headlineText;
	/// <summary>
	/// Must be set before Properties or Report mode is entered, because SetMode reads its id for
	/// the headline.
	/// </summary>
	protected PlayerCounter detailCounter;
	protected InspectorCountersViewMode mode;
	protected string uiSortingLayer;
	/// <summary>
	/// GatherStack starts unitRow at -1, so the first increment gives row 0.
	/// </summary>
	protected int unitCol, unitRow;
	private string[] propertyValues;
	
	private void Awake() 
	{
		uiSortingLayer = Game.SORTING_LAYER_UI;
		
		FindTransforms();
		displayedProperties = new List<int>();
		myRectTransform = GetComponent<RectTransform>();
		
		//reparent to canvas
		transform.SetParent(GameObject.Find("Canvas").transform, false);
		
		// Setup must come before SetMode, because SetMode may call ResetCounters or
		// ResetProperties on the collections Setup creates.
		Setup();
		SetMode(InspectorCountersViewMode.Off);
	}
	
	protected virtual void FindTransforms() 
	{
		
		// Transform.Find returns null for a missing path, so a renamed child fails here with a
		// NullReferenceException.
		scrollbarCountersVertical = transform.Find("Counter Background/Counter Divider/Scrollbar Counter Inspector Vertical").GetComponent<Scrollbar>();
		
		countersPanel = transform.Find("Counter Background").transform;
		headlinePanel = transform.Find("PanelHeadline").transform;
		detailsPanel = transform.Find("PanelDetails").transform;
		headlineText = headlinePanel.Find("Text").GetComponent<Text>();
		
		countersScrollRect = transform.Find("Counter Background/Counter Divider/Scroll Rect Counter Inspector").transform;
		countersScrollRectContent = transform.Find("Counter Background/Counter Divider/Scroll Rect Counter Inspector/Scroll Rect Content Counter Inspector").transform;
	}
	
	/// <summary>
	/// Must be called before any inspection: GatherStack reads vM, and AddUICounterCol passes
	/// inspectorInput on to every cell's handler.
	/// </summary>
	public void SetInspectorInput(InspectorCountersInput iI, ViewManager vM_) 
	{
		inspectorInput = iI;
		vM = vM_;
	}
	
	private void Setup() 
	{
		uiCounterRows = new List<Transform>();
		hexDividers = new List<Transform>();
		uiCounterCols = new List<List<Image>>();
		counterIDToRowsCols = new Dictionary<int, List<int>>();
		counterIsSelected = new Dictionary<int, bool>();
		
		counterSprites = new Dictionary<int, GameObject>();
		counterSpriteFlags = new Dictionary<int, int>();
		countersSorted = new SortedList<int, PlayerCounter>(new DuplicateKeyComparerHighToLow<int>());
		counterRowsColsToID = new Dictionary<KeyPair, int>();
		
		uiPropertyRows = new List<Transform>();
	}
	
	/// <summary>
	/// Sprites are destroyed on their own rather than only through their rows, because a sprite
	/// that was never placed in a cell has no row parent.
	/// </summary>
	protected virtual void ResetCounters() 
	{
		counterIDToRowsCols.Clear();
		counterIsSelected.Clear();
		counterRowsColsToID.Clear();
		
		foreach (KeyValuePair<int, GameObject> entry in counterSprites) 
		{
			Destroy(entry.Value);
		}
		
		foreach (Transform rowTransform in uiCounterRows) 
		{
			Destroy(rowTransform.gameObject);
		}
		
		foreach (Transform dividerTransform in hexDividers) 
		{
			Destroy(dividerTransform.gameObject);
		}
		
		hexDividers.Clear();
		uiCounterRows.Clear();
		uiCounterCols.Clear();
		counterSprites.Clear();
		counterSpriteFlags.Clear();
		countersSorted.Clear();
		// Sets the scrollbar back to 1 so the next list does not open at the old scroll offset.
		scrollbarCountersVertical.value = 1f;
	}
	
	private void ResetProperties() 
	{
		foreach (Transform prop in uiPropertyRows) 
		{
			Destroy(prop.gameObject);
		}
		
		uiPropertyRows.Clear();
		scrollbarCountersVertical.value = 1f;
	}
	
	protected IEnumerator SetupSpriteMask() 
	{
		//positioning is not immediate in unity and we need countersScrollRect to be positioned as we use its size
		yield return new WaitForEndOfFrame();
		
		// Example: if the scroll rect spans 4 x 3 world units and the mask sprite's bounds are 1 x
		// 1, the mask gets scale (4, 3, 1).
		RectTransform rT = countersScrollRect.GetComponent<RectTransform>();
		Vector2 worldSize = Game.GetRTWorldSize(rT);
		
		uiSpriteMask = Instantiate(uiSpriteMaskPrefab).transform;
		uiSpriteMask.GetComponent<SpriteRenderer>().sortingLayerName = uiSortingLayer;
		uiSpriteMask.localScale = new Vector3(worldSize.x / uiSpriteMask.GetComponent<Renderer>().bounds.size.x, worldSize.y / uiSpriteMask.GetComponent<Renderer>().bounds.size.y, 1);
		// Assigning parent keeps the world scale just set, so the mask keeps the rect's world
		// size. It is then centred on the rect.
		uiSpriteMask.parent = countersScrollRect;
		uiSpriteMask.localPosition = Vector3.zero;
		
		Transform inspectorViewCounterRowDummy = countersScrollRect.Find("Scroll Rect Content Counter Inspector/InspectorViewCounterRow").transform;
		Transform inspectorViewCounterDummy = countersScrollRect.Find("Scroll Rect Content Counter Inspector/InspectorViewCounterRow/InspectorViewCounter").transform;
		uiCounterImageWorldSize = Game.GetRTWorldSize(inspectorViewCounterDummy.GetComponent<RectTransform>()); 
		// The template row exists only so one cell's world size can be measured. It is destroyed
		// so it does not show as an empty row.
		Destroy(inspectorViewCounterRowDummy.gameObject);
		
		GatherStack();
	}
	
	/// <summary>
	/// The old mode is cleaned up first. Calling this with Counters while already in Counters
	/// therefore clears the list and rebuilds it.
	/// </summary>
	protected virtual void SetMode(InspectorCountersViewMode mode_) 
	{
		if (mode == InspectorCountersViewMode.Counters) 
		{
			ResetCounters();
		}
		else if (mode == InspectorCountersViewMode.Properties) 
		{
			ResetProperties();
		}
		else if (mode == InspectorCountersViewMode.Report) 
		{
			ResetProperties();
		}
		
		mode = mode_;
		
		if (mode == InspectorCountersViewMode.Off) 
		{
			// Off moves the panel to world x 500 instead of deactivating it.
			transform.position = new Vector3(500f, 0f, 0f);
		}
		else if (mode == InspectorCountersViewMode.Counters) 
		{
			headlineText.text = "Left CLICK to select, right CLICK for details";
			detailsPanel.gameObject.SetActive(false);
			countersPanel.gameObject.SetActive(true);
		}
		else if (mode == InspectorCountersViewMode.Properties) 
		{
			headlineText.text = "Properties of Counter # " + detailCounter.id;
			detailsPanel.gameObject.SetActive(true);
		}
		else if (mode == InspectorCountersViewMode.Report) 
		{
			headlineText.text = "Event report for Counter # " + detailCounter.id;
			detailsPanel.gameObject.SetActive(true);
		}
	}

	public virtual void UninspectCounterStack() 
	{
		SetMode (InspectorCountersViewMode.Off);
	}
	
	public virtual void InspectCounterStack() 
	{
		SetMode (InspectorCountersViewMode.Counters);
		// The first call sets up the mask and measures a cell through the coroutine, which then
		// calls GatherStack itself. Later calls gather at once.
		if (uiSpriteMask == null) 
		{
			StartCoroutine(SetupSpriteMask());
		}
		else 
		{
			GatherStack();
		}
	}
	
	protected virtual void GatherStack() 
	{
		// The panel is placed at the first counter of the stack, so stackCounters must not be
		// empty.
		vM.PositionUIAtWorldPos(vM.game.ww2t.inspection.stackCounters[0].GetWorldPosition(), myRectTransform);
		
		//collect the counter to display
		foreach (PlayerCounter counter in vM.game.ww2t.inspection.stackCounters) 
		{
			bool hideMe = false;
			// Counters the GUI actor owns are never hidden. An enemy unit is hidden when IsHidden
			// is true, and an enemy weapon when its possessor is hidden. An unpossessed enemy
			// weapon is shown.
			if (counter.owner != vM.game.ww2t.guiActor)
			{
				if (counter.Is(typeof(Unit)))
				{
					if (((Unit) counter).IsHidden())
					{
						hideMe = true;
					}
				}
				else if (counter.Is(typeof(Weapon)))
				{
					Weapon weapon = (Weapon) counter;
					if (weapon.isPossessed && weapon.isPossessedByInfantry.IsHidden())
					{
						hideMe = true;
					}
				}
			}
			
			if (!hideMe)
			{
				AddCounter(counter);
				
				// A counter the attacker selected shows as selected when the GUI actor is the
				// engine or the attacker. One the defender selected shows as selected only for the
				// defender.
				if ((vM.game.ww2t.selection.IsPlayerCounterSelected(vM.game.ww2t.scenario.attacker, counter) && ((vM.game.ww2t.guiActor == WW2T.ACTOR_ENGINE) || (vM.game.ww2t.guiActor == vM.game.ww2t.scenario.attacker)))
					|| (vM.game.ww2t.selection.IsPlayerCounterSelected(vM.game.ww2t.scenario.defender, counter) && (vM.game.ww2t.guiActor == vM.game.ww2t.scenario.defender)))
				{
					counterIsSelected[counter.id] = true;
				}
				else
				{
					counterIsSelected[counter.id] = false;
				}
			}
		}
		
		unitCol = -1;
		unitRow = -1;
		
		//we first add the unit rows so all units are on top of their weapons in spite of one 
		//being in a possessed state, once for each possessed state we need to remember the vertical index
		Dictionary<int, int> possessedWeaponsByUnitInDisplay = new Dictionary<int, int>();
		// Holds the last column used in each possessor's row: its first weapon goes to column 1,
		// the next to 2, and so on.
		Dictionary<int, int> handledUnitRowForPossessedWeapon = new Dictionary<int, int>();
		
		Hex hexComparer = null;
		// First pass: every unit and sniper gets its own row at column 0, with a divider each time
		// the hex changes. hexComparer carries over into the weapon pass, so a weapon in the same
		// hex as the last unit gets no new divider.
		foreach (KeyValuePair<int, PlayerCounter> pair in countersSorted) 
		{
			PlayerCounter pC = pair.Value;
			
			if (pC.Is(typeof(Unit)) || pC.Is(typeof(Sniper)))
			{
				if (pC.hex != hexComparer) 
				{
					AddDivider("Hex " + pC.hex.x + "," + pC.hex.y);
					hexComparer = pC.hex;
				}

				++unitRow;
				possessedWeaponsByUnitInDisplay.Add(pC.id, unitRow);
					
				unitCol = 0;
				AddCounterToUI(pC, unitRow, unitCol);
			}
		}
		
		//now we add all weapons that are not possessed by units and all possessed weapons not being displayed AT their examinee right now
		foreach (KeyValuePair<int, PlayerCounter> pair in countersSorted) 
		{
			PlayerCounter pC = pair.Value;

			if (pC.Is(typeof(Weapon))) 
			{
				Weapon w = (Weapon) pC;
				
				//possessed weapons display together with their possessing unit
				if (w.isPossessed && ((w.isPossessedByInfantry.location == w.location && !w.isPossessedByInfantry.IsConcealed())
						|| (w.isPossessedByInfantry.IsConcealed() && vM.game.ww2t.guiActor == w.owner))) //special rule: always show a concealed weapon's possessor with their weapons
				{
					Infantry i = w.isPossessedByInfantry;
					int x = 1;
					if (handledUnitRowForPossessedWeapon.ContainsKey(i.id)) 
					{
						x = handledUnitRowForPossessedWeapon[i.id];
						++x;
						handledUnitRowForPossessedWeapon[i.id] = x;
					}
					else 
					{
						handledUnitRowForPossessedWeapon.Add(i.id, x);
					}
					
					try
					{
						// If the possessor has no row in this list, the dictionary lookup throws.
						// The catch logs it, and the weapon gets no cell.
						AddCounterToUI(pC, possessedWeaponsByUnitInDisplay[i.id], x);
					}
					catch (Exception e)
					{
						Debug.Log("Exception 1!!! " + i + " " + w.id + " ");
						Debug.Log("Exception 2!!! " + i.id);
						Game.DefNull(e);
					}
					continue;
				}
				
				// Weapons that are not placed beside a possessor each take a row of their own at
				// column 0.
				if (w.hex != hexComparer) 
				{
					AddDivider("Hex " + w.hex.x + "," + w.hex.y);
					hexComparer = w.hex;
				}
				
				++unitRow;
				unitCol = 0;
				AddCounterToUI(pC, unitRow, unitCol);
			}
		}
	}
	
	/// <summary>
	/// Uses the detailCounter already set and does not change it. Values are collected by property
	/// ID first, then one row is drawn per ID that was filled.
	/// </summary>
	public void ShowCounterProperties() 
	{
		SetMode(InspectorCountersViewMode.Properties);
		
		displayedProperties.Clear();
		propertyValues = new string[] {string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
			string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
			string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
			string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty};
		AddProperty(0, detailCounter.id.ToString());
		bool hideMe = false;
		
		// Coordinate, location and level are filled before the concealment check, so they show
		// even for a hidden counter.
		if (detailCounter.hex != null) 
		{
			AddProperty(2, detailCounter.hex.x.ToString() + "," + detailCounter.hex.y.ToString());
			string locationType = detailCounter.location.type;
			// Capitalises the first letter, e.g. type "building" with id 12 gives "Building (12)".
			// The location type must not be empty.
			AddProperty(3, char.ToUpper(locationType[0]) + locationType.Substring(1) + " (" + detailCounter.location.id + ")");
			AddProperty(24, detailCounter.location.level.ToString());
		}
			
		AddProperty(4, detailCounter.nationality.ToString());
		
		if (detailCounter.Is(typeof(Unit))) 
		{
			Unit u = (Unit) detailCounter;
			if (vM.game.ww2t.guiActor != u.owner)
			{
				// For an enemy counter that is concealed or a Dummy, only ID, position,
				// nationality and a generic type are shown.
				hideMe = u.IsConcealed() || u.Is(typeof(Dummy));
			}
			
			AddProperty(1, (hideMe ? "Concealed Unit/SW" : detailCounter.GetType().ToString()));

			if (!hideMe) 
			{
				AddProperty(22, u.isExhausted.ToString());
				
				AddProperty(16, u.isPinned.ToString());
				AddProperty(10, u.hasMoveEnded.ToString());
				AddProperty(6, u.mfSpent.ToString());
				
				AddProperty(13, u.mustRout.ToString());
				AddProperty(14, u.canRout.ToString());
				AddProperty(15, u.mustCC.ToString());
				AddProperty(26, u.isInMelee.ToString());
				AddProperty(27, u.isWithdrawingFromMelee.ToString() + " (" + u.withdrawToLocation.ToString() + ")");
				
				if (detailCounter.Is(typeof(Infantry))) 
				{
					Infantry detailInf = (Infantry)detailCounter;
					// Concatenating with string.Empty turns the bool into its text form.
					AddProperty(12, detailInf.isDesperationMorale + string.Empty);
					AddProperty(11, detailInf.hasLostInherentFirepower + string.Empty);
					AddProperty(9, detailInf.isBroken.ToString());
					
					float mmcBonus = 0;
					if (detailCounter.Is(typeof(MMC))) 
					{
						MMC detailMMC = (MMC) detailCounter;
						mmcBonus = detailMMC.ppLeaderBonusWouldBe;
						AddProperty(5, detailMMC.GetMFWithWouldBeBonuses().ToString());
						AddProperty(31, detailMMC.sprayingFire + string.Empty);
						AddProperty(32, detailMMC.assaultFire + string.Empty);
						AddProperty(35, detailMMC.clazz);
					}
					else 
					{
						AddProperty(5, detailInf.GetMFWithWouldBeBonuses().ToString());
					}
					
					// Example: IPC 3, pp 5, mmcBonus 1 and ppMalusWouldBe 2 give "3/5/1 = 1".
					AddProperty(7, detailInf.GetIPC() + "/" + detailInf.pp + "/" + mmcBonus + " = " + (detailInf.ppMalusWouldBe - mmcBonus));
					
					string moraleText = string.Empty;
					
					if (detailInf.Is(typeof(SMC))) 
					{
						SMC detailSMC = (SMC) detailInf;
						AddProperty(19, detailSMC.isWounded.ToString());
						if (detailSMC.isWounded) 
						{
							// For a wounded SMC the Morale row shows GetMorale() followed by the
							// stored morale in brackets, e.g. "6 (7)".
							moraleText = " (" + detailSMC.morale + ")";
						}
						
						if (detailSMC.Is(typeof(Leader))) 
						{
							Leader lDR = (Leader) detailSMC;
							AddProperty(20, lDR.GetLeadershipDRM().ToString());
						}
					}
					
					AddProperty(18, detailInf.GetMorale() + moraleText);
					AddProperty(28, detailInf.weaponsUsed.Count.ToString());
				}
				
				AddProperty(36, u.laborManhandling + "/" + u.laborEntrenchment + "/" + u.laborClearance);
				// The stored turn is shown plus one: turn 0 with area 2 displays as "1/2".
				AddProperty(21, (detailCounter.setupCondition.turn + 1) + "/" + detailCounter.setupCondition.setupAreaID);
				AddProperty(37, u.hasWA.ToString());
			}
		}
		
		else if (detailCounter.Is(typeof(Weapon))) 
		{
			Weapon detailWeapon = (Weapon) detailCounter;
			if (vM.game.ww2t.guiActor != detailWeapon.owner)
			{
				// An enemy weapon is hidden only when it is held by concealed infantry; otherwise
				// every detail is shown.
				hideMe = detailWeapon.isPossessed ? detailWeapon.isPossessedByInfantry.IsConcealed() : false;
			}
			
			AddProperty(1, (hideMe ? "Concealed Unit/Weapon" : detailCounter.GetType().ToString()));

			if (!hideMe) 
			{
				if (detailWeapon.isPossessed) 
				{
					AddProperty(8, detailWeapon.isPossessedBy.ToString());
				}
				else 
				{
					AddProperty(8, "-");
				}
				
				AddProperty(29, detailWeapon.breakdownNumber.ToString());
				AddProperty(23, detailWeapon.repairNumber.ToString());
				AddProperty(33, detailWeapon.rateOfFire.ToString());
				
				if (detailWeapon.Is(typeof(SupportWeapon))) 
				{
					SupportWeapon detailSW = (SupportWeapon) detailWeapon;
					AddProperty(17, detailSW.GetPP().ToString());
					AddProperty(31, detailSW.sprayingFire.ToString());
					// Established takes priority over Declared; "-" is shown when neither flag is
					// set.
					AddProperty(34, detailSW.hasFireLane ? "Established" : (detailSW.hasDeclaredFireLane ? "Declared" : "-"));
				
					if (detailSW.Is(typeof(DemolitionCharge))) 
					{
						DemolitionCharge detailDC = (DemolitionCharge) detailSW;
						string isSet = "No";
						// Operably placed wins over intended, so the status is "Yes", then "In
						// process", then "No".
						if (detailDC.isOperablyPlaced) 
						{
							isSet = "Yes";
						}
						else if (detailDC.isIntendedToPlace) 
						{
							isSet = "In process";
						}
						
						AddProperty(25, isSet);
					}
				}
				else if (detailWeapon.Is(typeof(Gun))) 
				{
					Gun detailGun = (Gun) detailWeapon;
					if (detailGun.HasAcquired()) 
					{
						Acquired acq = detailGun.GetAcquired();
						// An Area acquisition shows its hex; any other type shows the location ID.
						AddProperty(38, (acq.type == AcquiredType.Area ? "Hex " + acq.location.hex.x + "," + acq.location.hex.y : "Loc #" + acq.location.id));
					}
				}
				
				AddProperty(21, (detailCounter.setupCondition.turn + 1) + "/" + detailCounter.setupCondition.setupAreaID);
			}
		}
		
		//display the properties
		for (int i = 0; i < displayedProperties.Count; ++i) 
		{
			AddUIProperty(PROPERTY_NAMES[displayedProperties[i]], propertyValues[displayedProperties[i]]);
		}
	}
	
	public virtual void ShowCounterReportForPlayerCounter(int counterID) 
	{
		detailCounter = (PlayerCounter) vM.game.ww2t.scenario.GetCounterByID(counterID);
		ShowCounterReport();
	}
	
	private void ShowCounterReport() 
	{
		SetMode(InspectorCountersViewMode.Report);
		
		bool hideMe = false;
		
		if (detailCounter.Is(typeof(Unit))) 
		{
			Unit u = (Unit) detailCounter;
			// Because && binds before ||, every Dummy is hidden, even one the GUI actor owns.
			// Other units are hidden only when they are enemy and concealed.
			if (u.owner != vM.game.ww2t.guiActor && u.IsConcealed() || u.Is(typeof(Dummy))) 
			{
				hideMe = true;
			}
		}
		else if (detailCounter.Is(typeof(Weapon))) 
		{
			Weapon w = (Weapon) detailCounter;
			if (w.isPossessed && w.isPossessedByInfantry.owner != vM.game.ww2t.guiActor && w.isPossessedByInfantry.IsConcealed()) 
			{
				hideMe = true;
			}
		}
		
		if (hideMe) 
		{
			AddReportLine("No intelligence available for enemy concealed unit / support weapon");
		}
		else if (detailCounter.reportedEvents.Count == 0) 
		{
			AddReportLine("No events so far");
		}
		else 
		{
			foreach(string eventID in detailCounter.reportedEvents) 
			{
				AddReportLine(ReportEvent.GET_EVENT_STRING(eventID));
			}	
		}
	
	// Runs after the lines are built, in every case, hidden counters included.
	detailCounter.RefreshLastReportedEventID();
	}
	
	public void SelectCounter(PlayerCounter c, string actor) 
	{
		// Ignored unless the actor is the GUI actor and the counter is in the current list;
		// ContainsValue searches the list one entry at a time.
		if (actor == vM.game.ww2t.guiActor && countersSorted.ContainsValue(c)) 
		{
			counterIsSelected[c.id] = true;
			SetHighlightImage(c);
		}
	}
	
	public void DeselectCounter(PlayerCounter c, string actor) 
	{
		if (actor == vM.game.ww2t.guiActor && countersSorted.ContainsValue(c)) 
		{
			counterIsSelected[c.id] = false;
			SetHighlightImage(c);
		}
	}
	
	/// <summary>
	/// Position dominates the key, so counters group by hex and level before GetSorting. Example:
	/// level 1 at hex (3,5) adds 100000 + 3000000 + 500000000 = 503100000.
	/// </summary>
	protected virtual void AddCounter(PlayerCounter c) 
	{
		//strategical positioning (add the offset for level and hex col and row)
		int x = (c.location.level * 100000) + (c.hex.x) * (1000000) + (c.hex.y) * (100000000);
		countersSorted.Add(c.GetSorting() + x, c);
		
		int flag = 0;
		GameObject go = vM.spriteManager.CreateCounterSprite(Game.LAYER_MASK_UI, uiSortingLayer, c, Vector3.zero, vM.game.spriteMaterials[1], vM.game.spriteMaterials[4], true, ref flag, true, false, false, true);
		counterSprites.Add(c.id, go);
		counterSpriteFlags.Add(c.id, flag);
	}
	
	/// <summary>
	/// Only the sprite and the sort entry are removed; the cell maps keep their entries.
	/// </summary>
	protected virtual void RemoveCounter(PlayerCounter c) 
	{
		if (countersSorted.ContainsValue(c)) 
		{
			Destroy(counterSprites[c.id]);
			counterSprites.Remove(c.id);
			counterSpriteFlags.Remove(c.id);
			countersSorted.RemoveAt(countersSorted.IndexOfValue(c));
		}
	}

	/// <summary>
	/// Only the alpha changes, so the cell's own colour is kept: 1 when selected, 0 when not.
	/// </summary>
	protected virtual void SetHighlightImage(Counter c) 
	{
		Image image = uiCounterCols[counterIDToRowsCols[c.id][0]][counterIDToRowsCols[c.id][1]];
		Color col = image.color;
		
		if (counterIsSelected[c.id]) 
		{
			image.color = new Color(col.r, col.g, col.b, 1);
		}
		else 
		{
			image.color = new Color(col.r, col.g, col.b, 0);
		}
	}

	/// <summary>
	/// A new row is created only when row equals the current row count, so rows must be requested
	/// in order. The col argument must match the column AddUICounterCol just appended.
	/// </summary>
	protected void AddCounterToUI(PlayerCounter c, int row, int col) 
	{	
		if (uiCounterRows.Count == row) 
		{	
			AddUICounterRow();
		}
		
		AddUICounterCol(row);
		
		// The sprite is scaled to 85% of the measured cell size, then centred in the cell.
		Game.ScaleTransformToWorldSize(counterSprites[c.id].transform, uiCounterImageWorldSize, 0.85f);
		counterSprites[c.id].transform.parent = uiCounterCols[row][col].transform;
		counterSprites[c.id].transform.localPosition = Vector3.zero;
		// Dictionary.Add throws if the same cell is filled twice.
		counterRowsColsToID.Add(new KeyPair(row, col), c.id);
		
		List<int> tmp = new List<int>();
		tmp.Add(row);
		tmp.Add(col);
		counterIDToRowsCols[c.id] = tmp;
		
		SetHighlightImage(c);
		
		//expand the row for more possessed weapons
		float expandedFactor = 70f + (counterSpriteFlags[c.id] * 18f);
		LayoutElement le = uiCounterRows[row].GetComponent<LayoutElement>();
		if (le.preferredHeight < expandedFactor) 
		{
			le.preferredHeight = expandedFactor;
		}
	}
	
	private void AddUICounterRow() 
	{
		uiCounterRows.Add(Instantiate(counterRowPrefab).transform);
		uiCounterRows[uiCounterRows.Count - 1].SetParent(countersScrollRectContent, false);
		uiCounterCols.Add(new List<Image>());
	}
	
	protected virtual void AddUICounterCol(int row) 
	{
		// Each cell starts fully transparent, which is the unselected state.
		GameObject go = Instantiate(counterColPrefab);
		RectTransform newTransform = go.GetComponent<RectTransform>();
		newTransform.SetParent(uiCounterRows[row], false);

		Image img = go.GetComponent<Image>();
		//transparent default selection color
		Color col = img.color;
		img.color = new Color(col.r, col.g, col.b, 0f);
		int currentRow = row;
		// The column index is the count before the cell is appended, so it matches the cell's
		// position in uiCounterCols.
		int currentCol = uiCounterCols[row].Count;
		
		go.GetComponent<InspectorCountersViewButtonHandler>().Initialize(inspectorInput, currentRow, currentCol);
		
		uiCounterCols[row].Add(img);
	}
	
	/// <summary>
	/// Dividers sit among the rows in the scroll content but are kept out of uiCounterRows, so row
	/// indexes count counters only.
	/// </summary>
	protected void AddDivider(string text) 
	{
		Transform divider = Instantiate(counterHexDivider).transform;
		divider.GetComponentInChildren<Text>().text = text;
		hexDividers.Add(divider);
		divider.SetParent(countersScrollRectContent, false);
	}
	
	/// <summary>
	/// An addition equal to the whole current value is dropped; anything else is appended after ",
	/// ". Example: "A", then "B", gives "A, B", and adding "A, B" again changes nothing.
	/// </summary>
	private void AddProperty(int propertyID, string addition) 
	{
		if (propertyValues[propertyID] != addition) 
		{
			propertyValues[propertyID] += (propertyValues[propertyID] == string.Empty ? "" : ", ") + addition;
			if (!displayedProperties.Contains(propertyID)) 
			{
				displayedProperties.Add(propertyID);
			}
		}
	}
	
	
	private void AddUIProperty(string name, string value) 
	{
		Transform rowCol = Instantiate(propertyRowPrefab).transform;
		rowCol.SetParent(countersScrollRectContent, false);
		uiPropertyRows.Add(rowCol);
			
		Text txt = Instantiate(propertyPrefab).GetComponent<Text>();
		
		txt.text = name;
		txt.transform.SetParent(rowCol, false);	
		
		txt = Instantiate(propertyPrefab).GetComponent<Text>();
		txt.text = value;
		
		// A preferred width of -1 leaves the width unset, so the value cell's width comes from the
		// layout rather than from the prefab.
		txt.GetComponent<LayoutElement>().preferredWidth = -1;
		txt.transform.SetParent(rowCol, false);
	}
	
	/// <summary>
	/// Report lines go into uiPropertyRows so that ResetProperties removes them along with property
	/// rows.
	/// </summary>
	protected void AddReportLine(string text) 
	{
		Text tF = Instantiate(reportEventLinePrefab).GetComponent<Text>();
		tF.text = text;
		tF.transform.SetParent(countersScrollRectContent, false);
		uiPropertyRows.Add(tF.transform);
	}

    /// <summary>
    /// Both log overrides discard their input.
    /// </summary>
    public override void Log(String output)
    {
    }
    
    public override void Log(String output, Int32 logType)
    {
    }
    
}
