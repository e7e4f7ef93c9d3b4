/*
 * Shows a capped, colour-coded scrolling log inside a collapsible console panel under the canvas's
 * left column. Awake looks up the child panels and reparents the view. Start then hides it, and
 * ShowHide toggles the state through SetMode, which keeps the button label and both panels in
 * step. Each Log call instantiates one line from the prefab and colours it by log type. Once the
 * cap is passed, the oldest line is dropped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConsoleViewNew : AbstractView {
    private ConsoleViewMode mode;

    private InputManager inputManager;

    private RectTransform scrollRect;
    private Scrollbar scrollbar;
    private Text showHideButtonText;
    private Transform logPanel;
    private Transform inputPanel;

    private List<Text> loglines;
    public GameObject consoloViewLoglinePrefab;
    /// <summary>
    /// Cap on kept lines: when the 101st line arrives, the oldest is destroyed and the count goes
    /// back to 100.
    /// </summary>
    static int MAX_LOGLINES = 100;
    static Color[] colors = new Color[] { Color.blue, Color.black, Color.red, Color.magenta, Color.green };

    // Use this for initialization
    void Awake() {
        // These child lookups run before the reparenting below, which passes false to SetParent so
        // the local layout values are kept rather than the world position.
        scrollRect = transform.Find("Log Background/Scroll Rect Console Log/Scroll Rect Console Log Content").GetComponent<RectTransform>();
        scrollbar = transform.Find("Log Background/Scrollbar Console Log").GetComponent<Scrollbar>();
        logPanel = transform.Find("Log Background").transform;
        inputPanel = transform.Find("Input Layout").transform;
        transform.SetParent(GameObject.Find("Canvas/Layout/Center/Left").transform, false);
        showHideButtonText = transform.Find("Console ShowHide/Text").GetComponent<Text>();
        loglines = new List<Text>();
    }

    void Start() {
        SetMode(ConsoleViewMode.Hidden);
    }

    void OnGUI() {
    }

    public void SetConsoleInput(ConsoleInputNew cI, ViewManager vM_) {
        vM = vM_;
    }

    public override void Log(string output, int logType) {
        Text txtLineUI = Instantiate(consoloViewLoglinePrefab).GetComponent<Text>();
        txtLineUI.text = output;
        // logType indexes colors directly, so it must lie in 0 to 4.
        txtLineUI.color = colors[logType];
        if (logType == Game.LOG_TYPE_INFO) txtLineUI.fontStyle = FontStyle.Italic;
        txtLineUI.GetComponent<RectTransform>().SetParent(scrollRect, false);
        loglines.Add(txtLineUI);
        if (loglines.Count > MAX_LOGLINES) {
            Destroy(loglines[0].gameObject);
            loglines.RemoveAt(0);
        }
        scrollbar.value = 0f;
    }

    public void ShowHide() {
        if (mode == ConsoleViewMode.Hidden) {
            SetMode(ConsoleViewMode.Visible);
        } else {
            SetMode(ConsoleViewMode.Hidden);
        }
    }

    public override void Log(string output) {
        // Lines logged without a type are treated as info, and Log also sets info lines in
        // italics.
        Log(output, Game.LOG_TYPE_INFO);
    }

    void SetMode(ConsoleViewMode mode_) {
        mode = mode_;
        if (mode == ConsoleViewMode.Hidden) {
            showHideButtonText.text = "Show Console";
            inputPanel.gameObject.SetActive(false);
            logPanel.gameObject.SetActive(false);
        } else {
            showHideButtonText.text = "Hide Console";
            inputPanel.gameObject.SetActive(true);
            logPanel.gameObject.SetActive(true);
        }
    }
}
