/*
 * Shows every killed unit and destroyed weapon of the scenario as a counter grid, split into an
 * attacker block and a defender block whose dividers carry the KIA and casualty victory point
 * totals. InspectKIA resets the totals and then either starts the sprite mask coroutine or calls
 * GatherStack. GatherStack sends each counter through AddCounter into one of two sorted lists and
 * lays both lists out row by row. Start has to run first, because it creates the sorted lists that
 * ResetCounters and AddCounter use.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InspectorKIAView : InspectorCountersView {
	/// <summary>
	/// Keyed by GetSorting's category number, and many counters share a key, so the comparer must
	/// let Add accept repeated keys.
	/// </summary>
	private SortedList<int, PlayerCounter> countersSortedAttacker;
	private SortedList<int, PlayerCounter> countersSortedDefender;
	private int manCountAttacker;
	private int manCountDefender;
	private int cvpAttacker;
	private int cvpDefender;
	
	public void SetInspectorInput(InspectorKIAInput iI, ViewManager vM_) {
		inspectorInput = iI;
		vM = vM_;
	}
	
	/// <summary>
	/// Resolves the panels from fixed child paths of this object, so renaming a node in the prefab
	/// makes Find return null here.
	/// </summary>
	protected override void FindTransforms() {
		countersPanel = transform.Find("Panel/Vert Divider/PanelVert/Background/Counter Background").transform;
		scrollbarCountersVertical = countersPanel.Find("Counter Divider/Scrollbar Counter Inspector Vertical").GetComponent<Scrollbar>();
		headlinePanel = transform.Find("Panel/DialogHeadline").transform;
		headlineText = headlinePanel.Find("Text").GetComponent<Text>();
		detailsPanel = transform.Find("Panel/Vert Divider/PanelVert/Background/PanelDetails").transform;
		countersScrollRect = countersPanel.Find("Counter Divider/Scroll Rect Counter Inspector").transform;
		countersScrollRectContent = countersScrollRect.Find("Scroll Rect Content Counter Inspector").transform;
	}
	
	/// <summary>
	/// Besides the base cleanup, empties both sorted lists so that a later GatherStack does not
	/// list the same counters twice.
	/// </summary>
	protected override void ResetCounters() {
		base.ResetCounters();
		countersSortedAttacker.Clear();
		countersSortedDefender.Clear();
	}
	
	/// <summary>
	/// The generic stack methods do nothing here, and the grid is filled only through InspectKIA.
	/// </summary>
	public override void UninspectCounterStack() {}
	public override void InspectCounterStack() {}
	
	// Separate method (even if it does the same), because this is actually executed from InspectorManager.
	// This way, the view method is generic.
	public void InspectKIACounterStack() {
		InspectKIA();
	}
	
	public override void ShowCounterReportForPlayerCounter(int counterID) {}
	public void ShowKIACounterReportForPlayerCounter(int counterID) {
		// Sets the counter whose event history ShowCounterReport lists.
		detailCounter = vM.game.ww2t.scenario.GetUnitKIAByID(counterID);
		ShowCounterReport();
	}
	
	public void ShowKIACounterProperties() {
		ShowCounterProperties();
	}
	
	public void ShowKIACounterReport() {
		ShowCounterReport();
	}
	
	private void Start() {
		countersSortedAttacker = new SortedList<int, PlayerCounter>(new DuplicateKeyComparerLowToHigh<int>());
		countersSortedDefender = new SortedList<int, PlayerCounter>(new DuplicateKeyComparerLowToHigh<int>());
		uiSortingLayer = Game.SORTING_LAYER_DIALOG_UI;
		InspectKIA();
	}
	
	public void InspectKIA() {
		SetMode(InspectorCountersViewMode.Counters);
		manCountAttacker = 0;
		manCountDefender = 0;
		cvpAttacker = 0;
		cvpDefender = 0;
		transform.position = Vector3.zero;
		// Without a sprite mask the coroutine is started instead; this method itself calls
		// GatherStack only when the mask already exists.
		if(uiSpriteMask==null) {
			StartCoroutine(SetupSpriteMask());
		}
		else {
			GatherStack();
		}
	}
	
	protected override void GatherStack() {
		foreach(Unit u in vM.game.ww2t.scenario.unitsKIA) {
			AddCounter(u);
		}
		foreach(Weapon w in vM.game.ww2t.scenario.weaponsDestroyed) {
			AddCounter(w);
		}
		
		// Sort Counters - please note that the comparer guarantees inverse
		// display, inside a "List" don't know if visually the bottommost 
		// counter is counters_order[0] or 
		// counters_order[count of counters - 1].
		unitCol = -1;
		// Both start at -1 so that the first category opens row 0. unitRow is not reset between
		// the two blocks, so the defender rows continue below the attacker rows.
		unitRow = -1;
		AddDivider("Scenario Attacker, KIA: " + manCountAttacker + ", Casualty Victory Points: " + cvpAttacker);
		AddAttackerCounters(countersSortedAttacker);
		AddDivider("Scenario Defender, KIA: " + manCountDefender + ", Casualty Victory Points: " + cvpDefender);
		// Despite its name, AddAttackerCounters also lays out the defender list.
		AddAttackerCounters(countersSortedDefender);
	}
	
	private void AddAttackerCounters(SortedList<int, PlayerCounter> counters) {
		// prevSort starts at 0, below every key GetSorting returns, so the first counter always
		// opens a divider and a new row. Each key change starts a new row at column -1, and each
		// counter takes the next column; for example, keys 10, 20, 20 give the cells (0,0), (1,0)
		// and (1,1).
		int prevSort = 0;
		foreach (KeyValuePair<int, PlayerCounter> kV in counters)
        {
            if(kV.Key!=prevSort) {
				if(kV.Key==10) {
					AddDivider("Leaders");
				}
				else if(kV.Key==20) {
					AddDivider("Squads, Crews");
				}
				else if(kV.Key==30) {
					AddDivider("Support Weapons");
				}
				else if(kV.Key==40) {
					AddDivider("Ordnance");
				}
				prevSort = kV.Key;
				unitRow++;
				unitCol = -1;
			}
			unitCol++;
			AddCounterToUI(kV.Value, unitRow, unitCol);
		}
	}

	/*
	 * Like InspectionView.AddCounter does, but no repositioning. 
	 * In addition, adds to KIA manpower count and calculates CVP's.
	 */
	protected override void AddCounter(PlayerCounter pC) {
		int sorting = GetSorting(pC);
		int manCount = GetManCount(pC);
		int cvpCount = GetCVPCount(pC);
		// Any owner other than the scenario attacker is counted for the defender.
		if(pC.owner == Scenario.SCENARIO_ATTACKER) {
			countersSortedAttacker.Add(sorting, pC);
			manCountAttacker += manCount;
			cvpAttacker += cvpCount;
		}
		else {
			countersSortedDefender.Add(sorting, pC);
			manCountDefender += manCount;
			cvpDefender += cvpCount;
		}
		// Add Sprites.
		int counterSpriteFlag = 0;
		GameObject counterSprite = vM.spriteManager.CreateCounterSprite(
			Game.LAYER_MASK_UI,
			uiSortingLayer,
			pC,
			Vector3.zero,
			vM.game.spriteMaterials[1],
			vM.game.spriteMaterials[4],
			false,
			ref counterSpriteFlag,
			true,
			false,
			false,
			true
		);
		// Both dictionaries are keyed by counter id, so a second counter with the same id makes
		// Add throw.
		counterSprites.Add(pC.id, counterSprite);
		counterSpriteFlags.Add(pC.id, counterSpriteFlag);
	}
	
	private int GetSorting(PlayerCounter pC) {
		// Leaders, and any counter that is not an MMC, support weapon or gun, keep the default of
		// 10. The checks run in this order, so the first matching type wins.
		int counterKeySort = 10;
		if(pC.Is(typeof(MMC))) {
			counterKeySort = 20;
		}
		else if(pC.Is(typeof(SupportWeapon))) {
			counterKeySort = 30;
		}
		else if(pC.Is(typeof(Gun))) {
			counterKeySort = 40;
		}
		return counterKeySort;
	}
	
	private int GetManCount(PlayerCounter pC) {
		int count = 0;
		if(pC.Is(typeof(Unit))) {
			// Non-units, such as destroyed weapons, add no men.
			count = (int)StackingLimit.DetermineStackingLimitUnitSize((Unit)pC);
		}
		return count;
	}
	
	private int GetCVPCount(PlayerCounter pC) {
		int count = 0;
		if(pC.Is(typeof(Unit))) {
			// Squads and crews are worth 2, and half squads are worth 1. Leaders are worth 1 plus
			// the size of a negative leadership DRM, so a DRM of -2 gives 3. Guns are worth 2, and
			// all other counters give 0.
			if(pC.Is(typeof(Squad)) || pC.Is(typeof(Crew))) {
				count = 2;
			}
			else if(pC.Is(typeof(HalfSquad))) {
				count = 1;
			}
			else if(pC.Is(typeof(Leader))) {
				count = 1;
				Leader l = (Leader)pC;
				if(l.leadershipDRM < 0) {
					count += -l.leadershipDRM;
				}
			}
		}
		else if(pC.Is(typeof(Gun))) {
			count = 2;
		}
		return count;
	}
	
	private void ShowCounterReport() {
		SetMode(InspectorCountersViewMode.Report);
		// A counter without events still gets one placeholder line.
		if(detailCounter.reportedEvents.Count==0) {
			AddReportLine("No events so far");
		}
		else {
			foreach(string r in detailCounter.reportedEvents) {
				AddReportLine(ReportEvent.GET_EVENT_STRING(r));
			}
		}
	}
	
	protected override void SetHighlightImage(Counter c) {
	}
	
	protected override void AddUICounterCol(int row) {
		GameObject g = Instantiate(counterColPrefab);
		RectTransform rT = g.GetComponent<RectTransform>();
		rT.SetParent(uiCounterRows[row], false);
		Image c = g.GetComponent<Image>();
		Color c0 = c.color;
		// Counters are inspected on click. Highlighting results
		// from an successful inspection.
		c.color = new Color(c0.r, c0.g, c0.b, 0);
		int r = row;
		// The column index is the count before the Add below, so it matches the new column's
		// position in its row; the button handler uses this row and column to look up the counter
		// ID.
		int co = uiCounterCols[row].Count;
		// Set row and column.
		g.GetComponent<InspectorKIAViewButtonHandler>().Initialize(
			(InspectorKIAInput)inspectorInput,
			r,
			co
		);
		uiCounterCols[row].Add(c);
	}
	
	protected override void RemoveCounter(PlayerCounter pC) {
		// The composite counter needs to be fully destroyed.
		Destroy(counterSprites[pC.id]);
		counterSprites.Remove(pC.id);
		counterSpriteFlags.Remove(pC.id);
		if(pC.owner == Scenario.SCENARIO_ATTACKER) {
			// The value is searched because keys repeat; a counter that is not in the list is
			// skipped.
			int index = countersSortedAttacker.IndexOfValue(pC);
			if(index >= 0) {
				countersSortedAttacker.RemoveAt(index);
			}
		}
		else {
			int index = countersSortedDefender.IndexOfValue(pC);
			if(index >= 0) {
				countersSortedDefender.RemoveAt(index);
			}
		}
		
		// Note that we don't actually remove an UI element from the row, because the stack's size
		// remains intact.
	}
}
