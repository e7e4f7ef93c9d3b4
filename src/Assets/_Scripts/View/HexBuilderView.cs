/*
 * Drives a map-editor inspector panel for one selected hex location: it lists the location
 * terrain's variants as clickable thumbnails, fills a type dropdown and rotation, scale and height
 * fields, and turns user edits into engine commands. SelectLocation fills the panel, and the Set*
 * handlers, wired to the UI controls, push changes back. Most edits either send a direct command
 * or remove the terrain and re-add it with its new settings. The lock flags mute the UI handlers
 * while the code writes control values itself. SetInspectorInput must run before variants are
 * listed, because listing and clicks use vM and inspectorInput.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Globalization;

public class HexBuilderView : AbstractView {
	public GameObject variantPrefab;
	public GameObject buttonPrefab;

	/// <summary>
	/// Thumbnail rows and their highlight images are added in step, so the same index addresses a
	/// row and its highlight.
	/// </summary>
	private InputManager inputManager;

	private HexBuilderInput inspectorInput;
	private Transform locationsContent;
	private List <Image> uiVariantCols;

	private List <Image> uiHighlightImages;

	/// <summary>
	/// Index into uiHighlightImages; it is set from terrain variant numbers, so those numbers must
	/// match the thumbnail positions.
	/// </summary>
	int selectedVariant;
	Location selectedLocation;

	Inspection inspection;

	private HexBuilderViewMode mode;

	// PanelInputs
	private Dropdown typeDropdown;
	private InputField rotationInput;
	private Slider rotationSlider;
	private InputField scaleInput;
	private Slider scaleSlider;
	private InputField heightInput;

	/// <summary>
	/// While a lock flag is set, the matching slider or dropdown handler returns without acting, so
	/// values written by code send no engine command.
	/// </summary>
	bool lockType;
	bool lockRotation;
	bool lockScale;
	/// <summary>
	/// True when rotation is in free degrees 0 to 360; false when it is in whole steps of 60
	/// degrees, 0 to 6 on the slider.
	/// </summary>
	bool rotateFreely;
	bool variantFreely;

	void Awake(){
		// The child paths must exist under this object; FindChild returns null otherwise and the
		// GetComponent chain throws.
		locationsContent = transform.FindChild("Locations Background").FindChild("Scroll Rect").FindChild("Scroll Rect Content Location Inspector").transform;

		typeDropdown = transform.FindChild("PanelInputs").FindChild("TypeDropdown").GetComponent<Dropdown>();
		rotationInput = transform.FindChild("PanelInputs").FindChild("RotationInput").GetComponent<InputField>();
		rotationSlider = transform.FindChild("PanelInputs").FindChild("RotationSlider").GetComponent<Slider>();
		scaleInput = transform.FindChild("PanelInputs").FindChild("ScaleInput").GetComponent<InputField>();
		scaleSlider = transform.FindChild("PanelInputs").FindChild("ScaleSlider").GetComponent<Slider>();
		heightInput = transform.FindChild("PanelInputs").FindChild("HeightInput").GetComponent<InputField>();

		// Docks the panel under the canvas's right column and puts it first among its siblings.
		transform.SetParent(GameObject.Find("Canvas/Layout/Center/Right").transform, false);
		transform.SetAsFirstSibling();



		// Must follow the control lookups above, since SetMode writes to every one of them.
		SetMode(HexBuilderViewMode.None);

		Setup();
	}

	/// <summary>
	/// Call this before any location is selected: variant listing reads vM and thumbnail clicks
	/// forward to inspectorInput.
	/// </summary>
	public void SetInspectorInput(HexBuilderInput iI, ViewManager vM_){
		inspectorInput = iI;
		vM = vM_;
	}

	/// <summary>
	/// None makes every panel control read-only; any other mode enables them all, and
	/// SelectLocation then turns scale and rotation back off where the terrain does not allow them.
	/// </summary>
	private void SetMode(HexBuilderViewMode mode_){
		mode = mode_;

		if(mode == HexBuilderViewMode.None){
			scaleInput.interactable = false;
			scaleSlider.interactable = false;
			rotationInput.interactable = false;
			rotationSlider.interactable = false;
			heightInput.interactable = false;
			typeDropdown.interactable = false;

		}else{
			scaleInput.interactable = true;
			scaleSlider.interactable = true;
			rotationInput.interactable = true;
			rotationSlider.interactable = true;
			heightInput.interactable = true;
			typeDropdown.interactable = true;

		}
	}

	private void Setup(){
		uiVariantCols = new List<Image>();
		uiHighlightImages = new List<Image>();
	}

	/// <summary>
	/// Destroys the thumbnail rows; the highlight images are children of those rows, so clearing
	/// that list only drops references.
	/// </summary>
	private void Reset(){
		foreach(Image i in uiVariantCols){
			Destroy(i.gameObject);
		}
		uiVariantCols.Clear();
		uiHighlightImages.Clear();
	}


	// MODEL COMMANDS


	public void DeselectLocation(Location l, string actor){
		// The panel is cleared and disabled only when this selection query returns null; otherwise
		// it keeps its current contents.
		if(vM.game.ww2t.selection.GetAttackerLocation() == null){
			Reset();
			SetMode(HexBuilderViewMode.None);
		}

	}

	public void SelectLocation(Location l, string actor){
		SetMode(HexBuilderViewMode.LocationSelected);

		Reset();

		// Locked while the slider values are written below, so the slider handlers do not echo the
		// loaded values back to the engine.
		lockRotation = true;
		lockScale = true;

		selectedLocation = l;

		// ListVariants fills uiHighlightImages, which HighlightSelectedVariant indexes, so it must
		// run first.
		ListVariants();
		selectedVariant = l.terrain.GetVariant();
		HighlightSelectedVariant();

		// The rotation mode sets the slider range, so it is chosen before the slider value is
		// written.
		DetermineRotationType();
		DetermineVariantType();

		ListTypes();

		rotationInput.text = l.terrain.rotation.ToString();
		// In step mode the stored degrees become steps, e.g. rotation 120 gives slider value 2.
		rotationSlider.value = (rotateFreely) ? l.terrain.rotation : l.terrain.rotation / 60f;
		scaleInput.text = l.terrain.scale.ToString();
		scaleSlider.value = l.terrain.scale;
		heightInput.text = l.height.ToString();

		if(l.terrain.IsScalable()){
			scaleInput.interactable = true;
			scaleSlider.interactable = true;
		}else{
			scaleInput.interactable = false;
			scaleSlider.interactable = false;
		}

		// Set when any location of the building sits on a hex with more than one center location;
		// rotation is then disabled like open ground and offboard terrain.
		bool largeSingleCenterBuilding = false;

		if(l.terrain.Is(typeof(Building))){
			Building b = (Building)l.terrain;
			foreach(Location ll in b.locations){
				if(ll.hex.GetLocationsByType(Location.TYPE_CENTER).Count > 1){
					largeSingleCenterBuilding = true;
					break;
				}
			}
		}

		if(l.terrain.Is(typeof(OpenGround)) || l.terrain.Is(typeof(Offboard)) || largeSingleCenterBuilding){
			rotationInput.interactable = false;
			rotationSlider.interactable = false;
		}else{
			rotationInput.interactable = true;
			rotationSlider.interactable = true;
		}

		lockRotation = false;
		lockScale = false;
	}

	/// <summary>
	/// Free rotation applies only to a plain Building, meaning type 0 and not a factory or
	/// rowhouse.
	/// </summary>
	private void DetermineRotationType(){
		rotateFreely = false;

		if(selectedLocation.terrain.Is(typeof(Building)) && !selectedLocation.terrain.Is(typeof(FactoryBuilding)) 
			&& !selectedLocation.terrain.Is(typeof(RowhouseBuilding))
			&& selectedLocation.terrain.GetMyType() == 0
        )
        {
			rotateFreely = true;
		}

		if(rotateFreely){
			rotationSlider.wholeNumbers = false;
			rotationSlider.maxValue = 0;
			rotationSlider.maxValue = 360;
		}else{
			rotationSlider.wholeNumbers = true;
			rotationSlider.maxValue = 0;
			rotationSlider.maxValue = 6;
		}
	}

	/// <summary>
	/// Orchards and type-0 buildings change variant in place; all other terrain is rebuilt when its
	/// variant changes.
	/// </summary>
	private void DetermineVariantType(){
		variantFreely = false;

		if(selectedLocation.terrain.Is(typeof(Orchard))) variantFreely = true;

		if(selectedLocation.terrain.Is(typeof(Building)) && selectedLocation.terrain.GetMyType() == 0) variantFreely = true;
	}

	private void HighlightSelectedVariant(){
		Image h = uiHighlightImages[selectedVariant];
		Color color = h.color;
		h.color = new Color(color.r, color.g, color.b, 1);
	}

	private void UnhighlightSelectedVariant(){
		Image h = uiHighlightImages[selectedVariant];
		Color color = h.color;
		h.color = new Color(color.r, color.g, color.b, 0);
	}

	private void ListVariants(){
		int[] variants = selectedLocation.terrain.GetVariants();
		foreach(int i in variants){
			AddTerrainVariantToUI(selectedLocation.terrain, i);
		}
		selectedVariant = selectedLocation.terrain.GetVariant();
	}

	private void ListTypes(){
		typeDropdown.options.Clear();
		foreach(string s in selectedLocation.terrain.GetTypeNames()){
			typeDropdown.options.Add(new Dropdown.OptionData(s));
		}
		lockType = true;
		typeDropdown.value = selectedLocation.terrain.GetMyType();
		lockType = false;
		typeDropdown.captionText.text = selectedLocation.terrain.GetTypeNames()[typeDropdown.value];
	}

	/// <summary>
	/// Each row's sprite is scaled so its width becomes 70 units. For example, bounds width 0.5
	/// with orthographic size 5 gives spriteSize 2.5 and a scale of 28.
	/// </summary>
	private void AddTerrainVariantToUI(Terrain2D terrain, int variantID){
		Image newRow = Instantiate(variantPrefab).GetComponent<Image>();
		newRow.transform.SetParent(locationsContent, false);
		uiVariantCols.Add(newRow);

		Image uiTerrain = newRow.transform.FindChild("Masked Panel/Terrain").GetComponent<Image>();

		Image uiHighlight = newRow.transform.FindChild("Highlight").GetComponent<Image>();
		uiHighlightImages.Add(uiHighlight);
		uiHighlight.color = new Color(uiHighlight.color.r, uiHighlight.color.g, uiHighlight.color.b, 0);

		uiTerrain.sprite = vM.spriteManager.GetTerrainSprite(terrain, variantID);

		Vector3 min = uiTerrain.sprite.bounds.min;

		float spriteSize = uiTerrain.sprite.bounds.size.x * vM.uiCamera.orthographicSize;
		float scale = 70f / spriteSize;

		uiTerrain.rectTransform.sizeDelta = new Vector2(spriteSize, spriteSize);
		uiTerrain.transform.localScale *= scale;

		// The pivot is placed where the sprite's origin lies within its bounds: min.x of -0.25
		// gives -(-0.25)*5/2.5 = 0.5, the horizontal center.
		uiTerrain.rectTransform.pivot = new Vector2((-min.x * vM.uiCamera.orthographicSize / spriteSize), (-min.y * vM.uiCamera.orthographicSize / spriteSize));
		uiHighlight.transform.localScale *= 1.1f;

		Button button = newRow.GetComponent<Button>();

		// Captured per row, so a click reports this row's list position, not a shared counter.
		int sr = uiVariantCols.Count-1;

		button.onClick.AddListener(() => {
			inspectorInput.Clicked(sr);
		});
	}

	/// <summary>
	/// Free variants swap the sprite in place and refresh the inspection; other variants rebuild
	/// the terrain through the engine.
	/// </summary>
	public void SetVariant(int variantID){
		if(variantFreely){
			// Remove highlight
			UnhighlightSelectedVariant();

			selectedVariant = variantID;
			// Add highlight
			HighlightSelectedVariant();


			selectedLocation.terrain.SetVariant(variantID);
			vM.Display("SetTerrainSprite", selectedLocation.terrain, vM.spriteManager.GetTerrainSprite(selectedLocation.terrain, variantID));
			vM.game.ww2t.inspection.Refresh();
		}else{
			selectedVariant = variantID;
			selectedLocation.terrain.SetVariant(variantID);
			RemoveAndAddTerrainAnew();
		}

	}

	/// <summary>
	/// Ignored while ListTypes sets the dropdown value, so loading a location does not rebuild its
	/// terrain.
	/// </summary>
	public void SetType(){
		if(!lockType){
			selectedLocation.terrain.SetType(typeDropdown.value);
			RemoveAndAddTerrainAnew();
		}
	}

	public void SetRotationSlider(){
		if(!lockRotation){
			// Mirrors the slider into the text box in degrees, e.g. step 3 shows 180.
			rotationInput.text = (rotateFreely) ? rotationSlider.value.ToString() : (rotationSlider.value * 60).ToString();
			RotateTerrain();
		}
	}

	/// <summary>
	/// Not guarded by lockRotation. Text is clamped to 0 to 360 and converted to steps in step
	/// mode: "200" gives floor(200/60) = 3, so 180 degrees. float.Parse throws on text that is not
	/// a number.
	/// </summary>
	public void SetRotationInput(){
		float r = Mathf.Clamp(float.Parse(rotationInput.text, CultureInfo.InvariantCulture), 0, 360);
		if(!rotateFreely) r = Mathf.FloorToInt(r/60);
		
		// Locked so that writing the slider does not rotate the terrain twice; RotateTerrain runs
		// once after.
		lockRotation = true;
		rotationSlider.value = r;
		lockRotation = false;
		RotateTerrain();
	}

	/// <summary>
	/// Free rotation sends a RotateTerrain command for the location; stepped rotation stores the
	/// degrees on the terrain and rebuilds it.
	/// </summary>
	private void RotateTerrain(){
		float rot = (rotateFreely) ? rotationSlider.value : rotationSlider.value * 60;

		if(rotateFreely){
			vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "RotateTerrain", selectedLocation.id.ToString(), rot.ToString());
		}else{
			selectedLocation.terrain.rotation = rot;
			RemoveAndAddTerrainAnew();
		}
	}

	/// <summary>
	/// Removes the terrain and re-adds it with an Add command for its type, built from the fields
	/// already on the terrain. The type checks run in order and the first match wins. A Building of
	/// no listed kind, or terrain of no listed type, is removed and not re-added.
	/// </summary>
	private void RemoveAndAddTerrainAnew(){
		vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "RemoveTerrain", null);
		// the terrain's location is gone with it: the terrain comes anew on the hex's remaining location
		string locationID = selectedLocation.hex.GetLocation().id.ToString();
		if(selectedLocation.terrain.Is(typeof(Building))){
			Building b = (Building)selectedLocation.terrain;
			// A variant past the end of the new type's list falls back to 0, e.g. variant 4 with
			// only 3 variants.
			if(b.GetVariants().Length <= b.GetVariant()){
				b.SetVariant(0);
			}
			if(b.Is(typeof(RowhouseBuilding))){				
				vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "AddRowhouseBuilding", locationID, b.sizeType.ToString(), b.variantType.ToString(), b.rotation.ToString(), b.scale.ToString());
				return;
			}
			if(b.Is(typeof(FactoryBuilding))){				
				vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "AddFactoryBuilding", locationID, b.sizeType.ToString(), b.variantType.ToString(), b.rotation.ToString(), b.scale.ToString());
				return;
			}
			if(b.Is(typeof(StoneBuilding))){				
				vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "AddStoneBuilding", locationID, b.sizeType.ToString(), b.variantType.ToString(), b.rotation.ToString(), b.scale.ToString());
				return;
			}
			if(b.Is(typeof(WoodenBuilding))){				
				vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "AddWoodBuilding", locationID, b.sizeType.ToString(), b.variantType.ToString(), b.rotation.ToString(), b.scale.ToString());
				return;
			}
			return;
		}
		if(selectedLocation.terrain.Is(typeof(Wood))){
			Wood w = (Wood)selectedLocation.terrain;
			vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "AddWood", locationID, w.connectionType.ToString(), w.rotation.ToString());
			return;
		}
		if(selectedLocation.terrain.Is(typeof(Grain))){
			Grain g = (Grain)selectedLocation.terrain;
			vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "AddGrain", locationID, g.connectionType.ToString(), g.rotation.ToString());
			return;
		}
		if(selectedLocation.terrain.Is(typeof(Orchard))){
			Orchard o = (Orchard)selectedLocation.terrain;
			vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "AddOrchard", locationID, o.rotation.ToString());
			return;
		}
		if(selectedLocation.terrain.Is(typeof(Hedge))){
			Hedge h = (Hedge)selectedLocation.terrain;
			vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "AddHedge", locationID, h.rotation.ToString());
			return;
		}
		if(selectedLocation.terrain.Is(typeof(Wall))){
			Wall w = (Wall)selectedLocation.terrain;
			vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "AddWall", locationID, w.rotation.ToString());
			return;
		}
		// Bridge is tested before Road, so a terrain matching both is re-added as a bridge.
		if(selectedLocation.terrain.Is(typeof(Bridge))){
			Bridge b = (Bridge)selectedLocation.terrain;
			vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "AddBridge", locationID, b.type.ToString(), b.junctionType.ToString(), b.rotation.ToString());
			return;
		}
		if(selectedLocation.terrain.Is(typeof(Road))){
			Road r = (Road)selectedLocation.terrain;
			vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "AddRoad", locationID, r.type.ToString(), r.junctionType.ToString(), r.rotation.ToString());
			return;
		}
		if(selectedLocation.terrain.Is(typeof(Gully))){
			Gully g = (Gully)selectedLocation.terrain;
			vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "AddGully", locationID, g.junctionType.ToString(), g.rotation.ToString());
			return;
		}
	}

	public void SetScaleSlider(){
		if(!lockScale){
			scaleInput.text = scaleSlider.value.ToString();
			vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "ScaleTerrain", selectedLocation.id.ToString(), scaleSlider.value.ToString());
		}
	}

	public void SetScaleInput(){
		if(!lockScale){
			// Clamped to 0.1 to 5 before the slider is set. The slider handler still runs, but its
			// ScaleTerrain command carries the same value.
			scaleSlider.value = Mathf.Clamp(float.Parse(scaleInput.text, CultureInfo.InvariantCulture), 0.1f, 5f);
			vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "ScaleTerrain", selectedLocation.id.ToString(), scaleSlider.value.ToString());
		}
	}

	public void SetHeightInput(){
		// Height is clamped to 0.5 to 5, e.g. "9" becomes 5, and sent as SetHeight for the
		// selected location.
		float value = Mathf.Clamp(float.Parse(heightInput.text, CultureInfo.InvariantCulture), 0.5f, 5f);
		vM.game.ww2t.Do(WW2T.ACTOR_ENGINE, "SetHeight", selectedLocation.id.ToString(), value.ToString());
	}


	// CONSOLE COMMANDS

	public override void Log(string output){
		
	}

	/// <summary>
	/// Console output is ignored by this view.
	/// </summary>
	public override void Log (string output, int logType)
	{
		
	}

}
