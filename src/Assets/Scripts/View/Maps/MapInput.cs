/*
 * Turns pointer and keyboard input over the map into hover cursors, delayed inspections, selection
 * commands and camera movement. Each frame, Update does nothing if the pointer is over a UI
 * element or a dialog is open. Otherwise it raycasts at the first touch position, using layers
 * chosen by which counters are visible. It then updates the hex, side, vertex and counter cursors,
 * issues a selection on touch down, and finally scrolls or zooms the camera. SetInputManager,
 * SetMapAndView and SetGameInput must all run before the first Update, because Update reads all
 * three references.
 */
using UnityEngine;

public class MapInput : MonoBehaviour, InputInterface {
  private InputManager iM;
  private MapView mapView;

  private GameInput gameInput;

  /// <summary>
  /// One scroll step moves by this factor times the current zoom, so a step covers more world units
  /// when zoomed out. At zoom 100, one step moves 2.5 units.
  /// </summary>
  private static float SCROLL_SPEED = 0.025f;
  private static float ZOOM_SPEED = 2f;
  private static float ZOOM_SPEED_MOUSE = 4f;
  /// <summary>
  /// This is the upper bound given to Mathf.Clamp, and CAMERA_MAX_ZOOM is the lower bound. Together
  /// they keep the orthographic size used as zoom between 50 and 500. A larger size shows more of
  /// the map.
  /// </summary>
  private static float CAMERA_MIN_ZOOM = 500f;
  private static float CAMERA_MAX_ZOOM = 50f;

  /// <summary>
  /// Pending camera offset. A key press sets one axis, and releasing that key zeroes it. The whole
  /// offset is cleared on any frame where no key is held.
  /// </summary>
  private Vector3 cameraMove;
  /// <summary>
  /// Target orthographic size. It is first read from the camera in SetMapAndView, then compared
  /// with the camera's size to decide whether to zoom.
  /// </summary>
  private float cameraZoom;

  private Vector2 lastMouseDownPosition;
  private bool isMouseDown;

  /// <summary>
  /// Hover timers. The timer starts when an ID is first seen and must run past 0.3 seconds before
  /// anything is inspected. The value -1 means nothing is hovered, so the next hit starts a new
  /// timer.
  /// </summary>
  private float hoverOverStackLastTime;
  private int hoverOverStackCounterID;

  private float hoverOverHexLastTime;
  private int hoverOverHexID;

  /// <summary>
  /// Raycast layer masks. Terrain and the hex-side and hex-vertex colliders are always included.
  /// All counters, only moving counters, or no counters are added, depending on what the map view
  /// shows.
  /// </summary>
  private static int MASK_WITH_COUNTERS = 1 << Game.LAYER_MASK_MAP_TERRAIN | 1 << Game.LAYER_MASK_MAP_COLLIDER | 1 << Game.LAYER_MASK_PLAYER_COUNTER | 1 << Game.LAYER_MASK_PLAYER_COUNTER_MOVING;
  private static int MASK_WITHOUT_COUNTERS = 1 << Game.LAYER_MASK_MAP_TERRAIN | 1 << Game.LAYER_MASK_MAP_COLLIDER;
  private static int MASK_WITH_MOVING_COUNTERS_ONLY = 1 << Game.LAYER_MASK_MAP_TERRAIN | 1 << Game.LAYER_MASK_MAP_COLLIDER | 1 << Game.LAYER_MASK_PLAYER_COUNTER_MOVING;

  public void SetInputManager(InputManager iM_) {
		iM = iM_;
    // -1 marks nothing as hovered, so the first hover after setup starts a fresh timer.
    hoverOverStackCounterID = -1;
    hoverOverHexID = -1;
	}

  public void SetMapAndView(Map m, MapView mV) {
    mapView = mV;
    // Zoom starts from the camera's current size, so the first zoom key press changes the view
    // smoothly instead of jumping.
    cameraZoom = mapView.mapCamera.orthographicSize;
    cameraMove = Vector3.zero;
  }

  public void SetGameInput(GameInput gI) {
    gameInput = gI;
  }

  void Update() {
    if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) {
    }
    else if (iM.ww2t.ww2tmode != WW2TMode.Dialog) { // No dialog open...
        // A 2D raycast with zero direction tests the single point under the first touch position.
        // When counters are hidden, the mask leaves out their colliders, so the terrain under them
        // can be hit.
        RaycastHit2D hit = Physics2D.Raycast(mapView.mapCamera.ScreenToWorldPoint(gameInput.touchPosition[0]), Vector2.zero, 500f, mapView.areAllCountersVisible ? (mapView.areOnlyMovingCountersVisible ? MASK_WITH_MOVING_COUNTERS_ONLY : MASK_WITH_COUNTERS) : MASK_WITHOUT_COUNTERS);
        if (hit) {
          Hex hex = null;
          if (hit.transform.gameObject.layer == Game.LAYER_MASK_MAP_TERRAIN) {
            hex = hit.transform.GetComponent<TerrainLinecastIdentifier>().location.hex;

            mapView.SetHexCursorPosition(hex);
            // A hex is inspected only when all of these hold: it has been hovered for more than
            // 0.3 seconds, it is not already the inspected hex, and the acting side has no hex
            // selected (the engine counts as the attacker). This way, hovering never replaces a
            // hex the player has chosen.
            if (hex.id != hoverOverHexID) {
              hoverOverHexID = hex.id;
              hoverOverHexLastTime = Time.time;
            }
            else if (hex != iM.ww2t.inspection.mapHex && ((iM.ww2t.guiActor == WW2T.ACTOR_ENGINE || iM.ww2t.guiActor == iM.ww2t.scenario.attacker) ? !iM.ww2t.selection.IsAttackerHexSelected() : !iM.ww2t.selection.IsDefenderHexSelected()) && Time.time > hoverOverHexLastTime + 0.3f) {
              iM.ww2t.inspection.InspectHex(hex);
            }
          }
          else {
            hoverOverHexID = -1;
          }

          HexSide hexSide = null;
          HexVertex hexVertex = null;
          // A hit on a side or vertex collider uses that collider's hex, and replaces the plain
          // hex cursor with the matching side or vertex cursor.
          if (hit.transform.gameObject.layer == Game.LAYER_MASK_MAP_COLLIDER) {
            TerrainLinecastIdentifier identifier = hit.transform.GetComponent<TerrainLinecastIdentifier>();
            if (identifier.type == TerrainLinecastIdentifierType.HexVertex) {
              hexVertex = identifier.hexVertex;
              hex = hexVertex.hex;

              mapView.ShowHexVertexCursor(hexVertex);
              mapView.HideHexSideCursor();
            }
            else if (identifier.type == TerrainLinecastIdentifierType.HexSide) {
              hexSide = identifier.hexSide;
              hex = hexSide.hex;

              mapView.ShowHexSideCursor(hexSide);
              mapView.HideHexVertexCursor();
            }
            mapView.HideHexCursorPosition();
          }
          else {
            mapView.HideHexSideCursor();
            mapView.HideHexVertexCursor();
          }

          Counter counterH = null;
          // A hit on a counter uses the counter's hex. The stack is inspected after the same 0.3
          // second hover delay, but only for player counters and without checking the selection.
          if (hit.transform.gameObject.layer == Game.LAYER_MASK_PLAYER_COUNTER || hit.transform.gameObject.layer == Game.LAYER_MASK_PLAYER_COUNTER_MOVING) {
            int hoverOverCounterID = hit.transform.GetComponent<CounterRaycastIdentifier>().counterID;
            counterH = iM.ww2t.GetCounterByID(hoverOverCounterID);
            hex = counterH.hex;

            mapView.ShowCounterCursor(counterH);
            mapView.HideHexCursorPosition();

            if (counterH.Is(typeof(PlayerCounter))) {
              PlayerCounter counter = (PlayerCounter)counterH;
              if (hoverOverCounterID != hoverOverStackCounterID) {
                hoverOverStackCounterID = hoverOverCounterID;
                hoverOverStackLastTime = Time.time;
              }
              else if (Time.time > hoverOverStackLastTime + 0.3f) {
                iM.ww2t.inspection.InspectCounterStack(hex, counter.owner);
              }
            }
          }
          else {
            // On every frame where the hit is not a counter, the counter timer is reset and any
            // stack inspection is withdrawn.
            hoverOverStackCounterID = -1;
            mapView.HideCounterCursor();
            iM.ww2t.inspection.UninspectCounterStack();
          }

          // Only terrain, side and vertex hits lead to a selection; touching a counter selects
          // nothing here. Left Shift picks the Add form of each command. Side and vertex commands
          // pass their direction as its integer value.
          if (gameInput.isTouchDown[0]) {
            if (hit.transform.gameObject.layer == Game.LAYER_MASK_MAP_TERRAIN && hex != null) {
              if (Input.GetKey(KeyCode.LeftShift)) {
                iM.ww2t.Do(WW2T.SELECT_COMMAND_INDEX, iM.ww2t.guiActor, "SelectHexAdd", new object[] { hex.x.ToString(), hex.y.ToString() }, true, true, false);
              }
              else {
                iM.ww2t.Do(WW2T.SELECT_COMMAND_INDEX, iM.ww2t.guiActor, "SelectHex", new object[] { hex.x.ToString(), hex.y.ToString() }, true, true, false);
              }
            }
            else if (hit.transform.gameObject.layer == Game.LAYER_MASK_MAP_COLLIDER && hex != null) {
              if (hexSide != null) {
                if (Input.GetKey(KeyCode.LeftShift)) {
                  iM.ww2t.Do(WW2T.SELECT_COMMAND_INDEX, iM.ww2t.guiActor, "SelectHexSideAdd", new object[] { hex.x.ToString(), hex.y.ToString(), ((int)hexSide.direction).ToString() }, true, true, false);
                }
                else {
                  iM.ww2t.Do(WW2T.SELECT_COMMAND_INDEX, iM.ww2t.guiActor, "SelectHexSide", new object[] { hex.x.ToString(), hex.y.ToString(), ((int)hexSide.direction).ToString() }, true, true, false);
                }
              }
              else if (hexVertex != null) {
                if (Input.GetKey(KeyCode.LeftShift)) {
                  iM.ww2t.Do(WW2T.SELECT_COMMAND_INDEX, iM.ww2t.guiActor, "SelectHexVertexAdd", new object[] { hex.x.ToString(), hex.y.ToString(), ((int)hexVertex.direction).ToString() }, true, true, false);
                }
                else {
                  iM.ww2t.Do(WW2T.SELECT_COMMAND_INDEX, iM.ww2t.guiActor, "SelectHexVertex", new object[] { hex.x.ToString(), hex.y.ToString(), ((int)hexVertex.direction).ToString() }, true, true, false);
                }
              }
            }
          }
        }

        // Only one branch of this chain runs each frame. A key press, or the pointer resting
        // exactly on a screen edge, sets a scroll axis. Holding Y or Z lowers zoom by 2, and
        // holding X raises it by 2. Releasing a key zeroes its axis only if the axis still points
        // that way.
        if (Input.GetKeyDown(KeyCode.A) || gameInput.touchPosition[0].x == 0) {
          cameraMove = new Vector3(-SCROLL_SPEED * cameraZoom, cameraMove.y, cameraMove.z);
        }
        else if (Input.GetKeyDown(KeyCode.D) || gameInput.touchPosition[0].x == Screen.width) {
          cameraMove = new Vector3(SCROLL_SPEED * cameraZoom, cameraMove.y, cameraMove.z);
        }
        else if (Input.GetKeyDown(KeyCode.W) || gameInput.touchPosition[0].y == Screen.height) {
          cameraMove = new Vector3(cameraMove.x, SCROLL_SPEED * cameraZoom, cameraMove.z);
        }
        else if (Input.GetKeyDown(KeyCode.S) || gameInput.touchPosition[0].y == 0) {
          cameraMove = new Vector3(cameraMove.x, -SCROLL_SPEED * cameraZoom, cameraMove.z);
        }
        else if (Input.GetKey(KeyCode.Y) || Input.GetKey(KeyCode.Z)) {
          // Example: at zoom 51, Y gives 49, which is clamped to 50.
          cameraZoom = Mathf.Clamp(cameraZoom - ZOOM_SPEED, CAMERA_MAX_ZOOM, CAMERA_MIN_ZOOM);
        }
        else if (Input.GetKey(KeyCode.X)) {
          cameraZoom = Mathf.Clamp(cameraZoom + ZOOM_SPEED, CAMERA_MAX_ZOOM, CAMERA_MIN_ZOOM);
        }
        else if (Input.GetKeyUp(KeyCode.A)) {
          if (cameraMove.x < 0) {
            cameraMove.x = 0;
          }
        }
        else if (Input.GetKeyUp(KeyCode.D)) {
          if (cameraMove.x > 0) {
            cameraMove.x = 0;
          }
        }
        else if (Input.GetKeyUp(KeyCode.W)) {
          if (cameraMove.y > 0) {
            cameraMove.y = 0;
          }
        }
        else if (Input.GetKeyUp(KeyCode.S)) {
          if (cameraMove.y < 0) {
            cameraMove.y = 0;
          }
        }

        // While any key or mouse button is held, the console is deactivated, and in scenario mode
        // the chat is too. Any camera move also turns off following the opponent.
        if (Input.anyKey) {
          iM.consoleInput.Deactivate();
          if (iM.ww2t.ww2tmode == WW2TMode.Scenario) {
            iM.chatInput.Deactivate();
          }

          if (cameraMove != Vector3.zero) {
            mapView.WatchOpponentOff("Follow and watch opponent [F]");

            mapView.MoveCamera(cameraMove);
          }
          else if (gameInput.wasTouchDown[1]) { // Mouse Map Drag 
            mapView.WatchOpponentOff("Follow and watch opponent [F]");
            
            Vector2 mouseDelta = gameInput.touchPositionDelta[1];
            Vector2 difference = (Vector2)(mapView.mapCamera.ScreenToWorldPoint(mouseDelta) - mapView.mapCamera.ScreenToWorldPoint(Vector2.zero));
            mapView.MoveCamera(-difference);
          }

          // Keyboard zoom is applied only when the target differs from the camera's current size.
          if (cameraZoom != mapView.mapCamera.orthographicSize) {
            mapView.ZoomCameraKeyboard(cameraZoom);
          }
        }
        else {
          // With no key held, a wheel step changes zoom by 4, with the opposite sign of the
          // scroll, so scrolling up shrinks the size. With no wheel input, any pending edge-scroll
          // move is applied once instead.
          if (Input.mouseScrollDelta != Vector2.zero) {
            cameraZoom = Mathf.Clamp(cameraZoom + ZOOM_SPEED_MOUSE * Mathf.Sign(-Input.mouseScrollDelta.y), CAMERA_MAX_ZOOM, CAMERA_MIN_ZOOM);
            mapView.ZoomCameraMouseWheel(cameraZoom);
          }
          else if (cameraMove != Vector3.zero) {
            mapView.MoveCamera(cameraMove);
          }

          // Because the offset is cleared here, edge scrolling has to be set again every frame,
          // and a key-driven move stops once all keys are released.
          cameraMove = Vector3.zero;
        }
    }
  }

  public void OnPointerEnter(string item) { }
  public void OnPointerExit(string item) { }
}
