using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Serves as the UI for location inspections, e.g. when the player is in location inspection mode and now selects a hex,
// the locations of the hex are presented in this view and added to the scroll rect.

public class InspectorHexView : AbstractView {
	
	/// <summary>
	/// Columns follow this array's order; a location whose type is not listed here never gets a
	/// column.
	/// </summary>
	public GameObject locationPrefab;
	public GameObject propertyPrefab;
	public GameObject propertyRowPrefab;
	public GameObject buttonPrefab;
	// Maps the UI's current location columns to the actual location id.
	public Dictionary<int, int> locationColsToID;
	
	private static string[] LOCATION_ORDER = new string[]{ Location.TYPE_CENTER, Location.TYPE_EXTERNAL, Location.TYPE_BASE };
	// 18 properties, see "InspectProperties"
	private static string[] PROPERTY_NAMES = new string[]{ "Coordinate", "Stairwell up", "Stairwell down", "...", "Hex Sides\n(N,NE...cw)", "Location Type", "Location ID", "Terrain", "Loc Level", "Loc Height", "Terrain ID", "In Control", "Setup Area", "TEM", "Obstacle Height", "Hindrance", "Entrenchment", "Acqu by Gun(s)" };

	private InputManager inputManager;
	private InspectorHexInput inspectorInput;
	private Transform locationsContent;
	private Transform propertiesContent;
	// The list of object representing a property table row.
	private List<Transform> uiPropertyRows;
	// All UI columns in the ScrollRect.
	private List<Image> uiLocationCols;
	// One highlight image per column.
	private List<Image> uiHighlightImages;
	// The property IDs to display, in order of their first appearance.
	private List<int> displayedProperties;
	/// <summary>
	/// Indexed by property ID like PROPERTY_NAMES, so both need the same 18 entries and every ID
	/// passed to AddProperty must be 0 to 17. Rebuilt on each InspectProperties.
	/// </summary>
	private string[] propertyValues;
	// Maps from LocationID to its selection state.
	private Dictionary<int, bool> locationIsSelected;
	// Maps from LocationID to its highlight UIImageID.
	private Dictionary<int, int> locationIDToImageID;
	private Transform propertiesSection;
	private Text showHidePropertiesButtonText;
	private InspectorHexViewMode mode;
	// The current inspection object from the InspectorManager.
	private Inspection inspection;
	
	public const string HEX_VIEW_BUTTON_SHOW_SETUP_AREA = "showSA";
	public const string HEX_VIEW_BUTTON_SELECT_SETUP_AREA = "selectSA";
	
	private void Awake() {
		locationsContent = transform.Find("Locations Background/Scroll Rect/Scroll Rect Content Location Inspector").transform;
		propertiesContent = transform.Find("Properties Background/Hex Inspector Properties/Scroll Rect Hex Inspector Properties").transform;
		propertiesSection = transform.Find("Properties Background").transform;
		showHidePropertiesButtonText = transform.Find("Hex Inspector ShowHide Properties/Text").GetComponent<Text>();
		displayedProperties = new List<int>();
		// With worldPositionStays false the prefab keeps its local layout. As first sibling the
		// view is drawn beneath the panel's later siblings.
		transform.SetParent(GameObject.Find("Canvas/Layout/Center/Left").transform, false);
		transform.SetAsFirstSibling();
		// SetMode uses the button text and properties section found above, so it must follow those
		// lookups.
		SetMode(InspectorHexViewMode.PropertiesOff);
		// Creates the collections that Reset clears, so InspectHex cannot run before Awake.
		Setup();
	}

	/// <summary>
	/// vM is used by every inspection step, so this must be called before InspectHex.
	/// inspectorInput is read only when a column is clicked.
	/// </summary>
	public void SetInspectorInput(InspectorHexInput iI, ViewManager vM_) {
		inspectorInput = iI;
		vM = vM_;
	}
	
	public void ShowProperties() {
		if(mode==InspectorHexViewMode.PropertiesOn) {
			SetMode(InspectorHexViewMode.PropertiesOff);
		}
		else {
			SetMode(InspectorHexViewMode.PropertiesOn);
		}
	}
	
	private void SetMode(InspectorHexViewMode mode_) {
		mode = mode_;
		if(mode==InspectorHexViewMode.PropertiesOn) {
			showHidePropertiesButtonText.text = "Hide Properties";
			propertiesSection.gameObject.SetActive(true);
		}
		else {
			showHidePropertiesButtonText.text = "Show Properties";
			propertiesSection.gameObject.SetActive(false);
		}
	}
	
	private void Setup() {
		locationColsToID = new Dictionary<int, int>();
		uiLocationCols = new List<Image>();
		uiHighlightImages = new List<Image>();
		locationIsSelected = new Dictionary<int, bool>();
		locationIDToImageID = new Dictionary<int, int>();
		uiPropertyRows = new List<Transform>();
	}

	/// <summary>
	/// Highlights are children of the columns, so destroying the columns removes them and their
	/// list is only cleared.
	/// </summary>
	private void Reset() {	
		foreach(Image i in uiLocationCols) {
			Destroy(i.gameObject);
		}
		uiLocationCols.Clear();
		uiHighlightImages.Clear();
		locationIDToImageID.Clear();
		locationColsToID.Clear();
		locationIsSelected.Clear();
		ResetProperties();
	}
	
	/// <summary>
	/// Setup area rows are also kept in uiPropertyRows, so they are removed here too, along with
	/// their buttons.
	/// </summary>
	private void ResetProperties() {
		foreach(Transform t in uiPropertyRows) {
			Destroy(t.gameObject);
		}
		uiPropertyRows.Clear();
	}
	
	/*
	 * Gets an inspection object from InspectorManager and opens up the menu showing
	 * locations etc.
	 */
	public void InspectHex(Inspection inspection_) {
		// Reset comes first because the dictionaries are filled with Add, which would throw on a
		// location ID left from the previous hex.
		Reset();
		inspection = inspection_;
		InspectLocations();
		InspectProperties();
		// Setup area rows are added after the property rows, so they appear below them.
		InspectSetupAreas();
	}
	
	/*
	 * Does not fire off "Select Actor" event, because ActorLocationView will already
	 * do just that when it catches an "On Location Selected" event.
	 */
	public void SelectLocation(Location l, string actor) {
		// Only the GUI actor's changes to a location of the inspected hex are shown. Any other
		// location has no entry in locationIDToImageID, and SetLocationSelection would throw on
		// it.
		if(actor==vM.game.ww2t.guiActor&&vM.game.ww2t.inspection.mapHex!=null&&
		   vM.game.ww2t.inspection.mapHex.locations.Contains(l)) {
			locationIsSelected[l.id] = true;
			SetLocationSelection(l);
			// Properties and setup areas come from the selected locations, so both are rebuilt on
			// every change. ResetProperties must run first or the rows would double.
			ResetProperties();
			InspectProperties();
			InspectSetupAreas();
		}
	}
	
	/*
	 * Does not fire off "Eselect Actor" event, because ActorLocationView will already
	 * do just that when it catches an "On Location Selected" event.
	 */
	public void DeselectLocation(Location l, string actor) {
		if(actor==vM.game.ww2t.guiActor&&vM.game.ww2t.inspection.mapHex!=null&&
		vM.game.ww2t.inspection.mapHex.locations.Contains(l)) {
			locationIsSelected[l.id] = false;
			// Set its UIImage.
			SetLocationSelection(l);
			ResetProperties();
			InspectProperties();
			InspectSetupAreas();
		}
	}
	
	/*
	 * Hides/Displays the active images.
	 */
	private void SetLocationSelection(Location l) {
		// Needs AddLocationToUI and a locationIsSelected entry for l first. Only alpha changes, so
		// the prefab's tint is kept: 1 shows the highlight, 0 hides it.
		Image image = uiHighlightImages[locationIDToImageID[l.id]];
		Color colorA = image.color;
		if(locationIsSelected[l.id]) {
			image.color = new Color(colorA.r, colorA.g, colorA.b, 1);
		}
		else {
			image.color = new Color(colorA.r, colorA.g, colorA.b, 0);
		}
	}

	private void SetSetupAreaSelection(SetupArea sA) {
		
	}
	
	/*
	 * Adds all displayable locations to region inspector.
	 */
	private void InspectLocations() {
		// The outer loop over LOCATION_ORDER places center columns first, then external, then
		// base, whatever order mapHex.locations has.
		foreach(string locationType in LOCATION_ORDER) {
			if(inspection.mapHex!=null) {
				// The order of locations is crucial. 1st location = center, then any external
				// and finally base locations.
				foreach(Location l in inspection.mapHex.locations) {
					if(l.type==locationType) {
						// Must run before SetLocationSelection, which looks up the image index
						// stored here.
						AddLocationToUI(l);
						// Set highlight state according to selection state.
						List<Location> selectedLocations = vM.game.ww2t.selection.GetLocations(vM.game.ww2t.guiActor);
						if(selectedLocations.Contains(l)) {
							locationIsSelected[l.id] = true;
						}
						else {
							// Add throws on an ID seen twice. Reset has emptied the map for each
							// new hex.
							locationIsSelected.Add(l.id, false);
						}
						SetLocationSelection(l);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Builds one column per location and records its index in both ID maps.
	/// </summary>
	private void AddLocationToUI(Location l) {
		// Add basic ActorLocation Column.
		GameObject g = Instantiate(locationPrefab);
		Image column = g.GetComponent<Image>();
		column.transform.SetParent(locationsContent, false);
		uiLocationCols.Add(column);
		// Add icons, etc.
		Image img = column.transform.FindChild("Masked Panel/Terrain").GetComponent<Image>();
		Image imgHighlight = column.transform.FindChild("Highlight").GetComponent<Image>();
		uiHighlightImages.Add(imgHighlight);
		img.sprite = vM.spriteManager.GetTerrainSprite(l.terrain);
		if(l.terrain.Is(typeof(Building))) {
		}
		
		// Get sprite size in world coordinates.
		Vector3 pivot = img.sprite.bounds.min;
		// Width 2 with orthographicSize 5 gives 10. With terrain scale 0.5, the modified value is
		// 10 / 0.5 / 70 ≈ 0.286, so the local scale is 3.5, i.e. 70 * scale / width. A scale of 0
		// makes the local scale 0.
		float originalWidthHeight = img.sprite.bounds.size.x * vM.uiCamera.orthographicSize;
		// Take terrain scale into account. ("70f" is a magic number.)
		float modifiedWidthHeight = originalWidthHeight / l.terrain.scale / 70f;
		// Set a default UI position and size.
		img.rectTransform.sizeDelta = new Vector2(originalWidthHeight, originalWidthHeight);
		// Adjust scale s.t. 
		img.transform.localScale = new Vector3(1/modifiedWidthHeight, 1/modifiedWidthHeight, 1);
		// Adjust sprite position within Mask by using the sprite's start point
		// relation to its main point.
		img.rectTransform.pivot =
			new Vector2(-pivot.x * vM.uiCamera.orthographicSize / originalWidthHeight,
			            -pivot.y * vM.uiCamera.orthographicSize / originalWidthHeight);
		// The highlight img should be slightly larger, so that they overlap.
		imgHighlight.transform.localScale *= 1.1f;
		
		// Highlights, clicks, etc.
		Button b = column.GetComponent<Button>();
		
		// This is tricky, so we need a "int i" inside a closure. The closure is "captured" by "AddListener", but not if the closure just uses
		// "uiLocationCols.Count - 1" in place of "i".
		int i = uiLocationCols.Count - 1;
		// i is this column's index, since the column was just appended. The same i keys
		// locationColsToID and locationIDToImageID, and it indexes uiHighlightImages, which grows
		// in step. A location ID seen twice makes those Adds throw.
		b.onClick.AddListener(() => {
			inspectorInput.Clicked(i);
		});
		
		// Breaks the connection between the UI column and location (which we can get from the actual id).
		locationColsToID.Add(i, l.id);
		
		// In "SelectLocation()" and "DeselectLocation()", a location will be highlighted.
		// In order to easier map location IDs to the UI images, save the mapping from id to UIImageID.
		locationIDToImageID.Add(l.id, i);
	}
	
	/*
	 * For each interesting property in the selected hex, this method will check all of its locations
	 * and gather data from the 
	 */
	private void InspectProperties() {
		if(inspection.mapHex!=null) {
			displayedProperties.Clear();
			
			// Reset the list.
			propertyValues = new string[]{ string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
			
			// Gather general data about the hex. Data might be obtainable from different locations,
			// so the hand-over "property" and "value" args to "AddProperty" are checked there for
			// duplicates.
			Hex hex = inspection.mapHex;
			// Coordinate reads as "x,y", e.g. "3,7".
			AddProperty(0, hex.x + "," + hex.y);
			
			// Get obstacle height.
			float obstacleHeight = hex.GetObstacleHeight();
			AddProperty(14, obstacleHeight.ToString());
			
			// Gather properties from all locations in the hex.
			// Normally we'd expect to run into 3 - 6 locations, but the process needs to be more
			// flexible for scenario maps.
			List<Location> locationsSelected = vM.game.ww2t.selection.GetLocations(vM.game.ww2t.guiActor);
			// Only the GUI actor's selected locations feed these rows. With none selected, only
			// hex-level rows appear.
			foreach(Location l in locationsSelected) {
				AddProperty(5, l.type);
				AddProperty(6, l.id.ToString());
				float tem = l.GetTEM();
				AddProperty(13, tem.ToString());
				float hindrance =
					l.GetInherentTerrainHindranceStrength(false, false, false) +
					l.GetOtherTerrainHindranceStrength(false);
				AddProperty(15, hindrance.ToString());
				AddProperty(11, l.GetControllingNation());
				string terrainString = l.terrain.GetType().ToString();
				// We need to mark rubble terrain as such.
				if(l.HasRubble()) {
					// Rubble keeps the underlying terrain type in the label.
					terrainString = "Rubble of " + terrainString;
				}
				AddProperty(7, terrainString);
				AddProperty(10, l.terrain.terrainID.ToString());
				AddProperty(8, l.level.ToString());
				AddProperty(9, l.height.ToString());
				if(l.HasStairwellUp()) {
					AddProperty(1, "Yes");
				}
				if(l.HasStairwellDown()) {
					AddProperty(2, "Yes");
				}
				if(l.HasEntrenchment()) {
					Entrenchment entrenchment = l.GetEntrenchment();
					// The value is the entrenchment type followed by occupancy for the GUI actor
					// and capacity, as "[1 of 2]".
					AddProperty(16, entrenchment.GetType() + " [" + entrenchment.GetOccupancy(vM.game.ww2t.guiActor) + " of " + entrenchment.capacity + "]");
				}
				if(l.HasAcquired()) {
					string guns = string.Empty;
					foreach(Acquired a in l.GetAcquireds()) {
						// Guns are joined as "#4 #9 ", with a trailing space.
						guns += "#" + a.gun.id + " ";
					}
					AddProperty(17, guns);
				}
			}
			
			// Hex Sides.
			string hexSideString = string.Empty;
			foreach(HexSide hs in hex.hexSides) {
				// One line per side in hex.hexSides order. Trim drops the last newline.
				hexSideString += hs.terrain.GetType().ToString() + " (" + hs.terrainID + ")\n";
			}
			
			AddProperty(4, hexSideString.Trim());

			// Create UI from list; possible redundancy check before adding properties guarantees
			// that properties appear only once.
			for(int i = 0; i < displayedProperties.Count; i++) {
				AddUIProperty(PROPERTY_NAMES[displayedProperties[i]], propertyValues[displayedProperties[i]]);
			}
		}
	}

	/*
	 * This is more complex than it first appears. Since the number of properties to display
	 * is variable, and each location property row is ultimately added to the UI only once for
	 * all locations, we have to first add each property from (potentially) all locations.
	 * Then we present a list of actually displayable properties, and a vector of the corresponding
	 * (cumulated) values.
	 * NB: A set cannot do this job, because it is unordered.
	 */
	private void AddProperty(int propertyID, string addition) {
		// Avoid redundancy.
		if(propertyValues[propertyID] != addition) {
			// List all values... side by side.
			if(propertyValues[propertyID]!=string.Empty) {
				// Only an addition equal to the whole current value is dropped. TEM values 1, 1,
				// 2, 1 thus give "1, 2, 1".
				propertyValues[propertyID] += ", ";
			}
			propertyValues[propertyID] += addition;
			// Rows follow each ID's first successful addition, not PROPERTY_NAMES order.
			// Coordinate comes first, obstacle height second.
			if(!displayedProperties.Contains(propertyID)) {
				displayedProperties.Add(propertyID);
			}
		}
	}
	
	private void AddUIProperty(string name, string value) {	
		Transform row = Instantiate(propertyRowPrefab).transform;
		row.SetParent(propertiesContent, false);
		// Tracked so ResetProperties can destroy it.
		uiPropertyRows.Add(row);
		// Two text cells per row, name then value. The parenting order sets their sibling order.
		Text propertyText = Instantiate(propertyPrefab).GetComponent<Text>();
		propertyText.text = name;
		propertyText.transform.SetParent(row, false);
		propertyText = Instantiate(propertyPrefab).GetComponent<Text>();
		propertyText.text = value;
		propertyText.transform.SetParent(row, false);
	}
	
	/*
	 * Adds UI to show and select buttons for all setup areas in the locations of the current hex.
	 */
	private void InspectSetupAreas() {
		if(inspection.mapHex!=null) {
			foreach(Location l in vM.game.ww2t.selection.GetLocations(vM.game.ww2t.guiActor)) {
				foreach(SetupArea sA in l.GetSetupAreas()) {
					// There is no duplicate check, so a setup area in two selected locations gets
					// two rows. The label uses PROPERTY_NAMES[12], e.g. "Setup Area #5".
					AddSetupAreaUIProperty(PROPERTY_NAMES[12] + " #" + sA.id, sA);
				}
			}
		}
	}
	
	private void AddSetupAreaUIProperty(string name, SetupArea sA) {
		Transform row = Instantiate(propertyRowPrefab).transform;
		row.SetParent(propertiesContent, false);
		uiPropertyRows.Add(row);
		Text propertyText = Instantiate(propertyPrefab).GetComponent<Text>();
		propertyText.text = name;
		propertyText.transform.SetParent(row, false);
		// A nested row prefab holds the two buttons beside the label.
		Transform buttons = Instantiate(propertyRowPrefab).transform;
		buttons.SetParent(row, false);

		Button b = Instantiate(buttonPrefab).GetComponent<Button>();
		b.GetComponent<Image>().sprite = vM.spriteManager.GetUISprite(SpriteManager.UI_SHOW);
		// Both buttons pass sA.id. They differ only in which input method they call.
		b.onClick.AddListener(() => {
			inspectorInput.ClickedSetupAreaShow(sA.id);
		});
		b.GetComponent<ButtonEventHandler>().Initialize(inspectorInput, sA.id.ToString());
		b.transform.SetParent(buttons, false);
		
		b = Instantiate(buttonPrefab).GetComponent<Button>();
		b.GetComponent<Image>().sprite = vM.spriteManager.GetUISprite(SpriteManager.UI_SELECT);
		// The "select" button.
		b.onClick.AddListener(() => {
			inspectorInput.ClickedSetupAreaSelect(sA.id);
		});
		b.GetComponent<ButtonEventHandler>().Initialize(inspectorInput, sA.id.ToString());
		b.transform.SetParent(buttons, false);
	}
	
	/// <summary>
	/// Log output sent to this view is discarded.
	/// </summary>
	public override void Log(string output) { }
	public override void Log(string output, int logType) { }
}
