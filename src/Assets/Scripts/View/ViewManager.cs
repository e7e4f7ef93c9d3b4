/*
 * Keeps the set of views and dispatches calls to them by method name through reflection. It also
 * opens and closes the game's dialogs and the log file playback panel. AddView indexes every
 * public method of a view under its name, and Display calls each method registered under a name,
 * with the same arguments. Each dialog Show method saves the game mode once, switches to dialog
 * mode, pushes its dialog on a stack and moves the canvas to the dialog sorting layer.
 * CancelDialog pops the newest dialog and restores the mode and layer only when the stack is
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using UnityEngine.UI;
using UnityEngine.Events;

public class ViewManager
{
    public Game game;

    public GameObject webService;

    public GameObject mapToolBar;
    /// <summary>
    /// Stack of open dialog objects, newest last; CancelDialog closes the last entry.
    /// </summary>
    private List<GameObject> dialogs;

    public SpriteManager spriteManager;
    public AspectRatioFitter aspectRatioFitter;
    public Camera mapCamera;
    public Camera uiCamera;

    public RectTransform canvasRect;

    public ChangeAmmoDialogView changeAmmoDialogView;

    public NameUnitDialogView nameUnitDialogView;

    public InspectorKIAView inspectKIADialogView;

    private List<View> views = new List<View>();
    /// <summary>
    /// Maps a method name to one dispatcher per registered view and method. Overloads and
    /// same-named methods of different views share one list, and inherited public methods such as
    /// ToString are indexed too.
    /// </summary>
    private Dictionary<string, List<ViewDispatcher>> methods = new Dictionary<string, List<ViewDispatcher>>();

    /// <summary>
    /// Game mode in effect before the first open dialog; Undetermined means none is saved, so
    /// nested dialogs keep the mode from before the outermost one.
    /// </summary>
    WW2TMode modeBeforeDialog;
    /// <summary>
    /// Receives the index of the clicked button, counting from 0 in the order of the button labels.
    /// </summary>
    public delegate void DialogCallbackDelegate(int id);

    MapView mapView2D;
    FileExplorerView fileExplorerView;
    CreateMatchView createMatchView;

    Canvas canvas;

    /// <summary>
    /// Looks up the UI camera, layout and canvas by scene path, so those objects must exist when
    /// the manager is built. The aspect ratio is set once from the screen, e.g. 1920 by 1080 gives
    /// about 1.78.
    /// </summary>
    public ViewManager(Game g)
    {
        game = g;
        uiCamera = GameObject.Find("/UICamera").GetComponent<Camera>();
        spriteManager = new SpriteManager(game);
        aspectRatioFitter = GameObject.Find("Canvas/Layout").GetComponent<AspectRatioFitter>();
        aspectRatioFitter.aspectRatio = ((float)Screen.width) / Screen.height;
        canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        canvasRect = canvas.GetComponent<RectTransform>();
        modeBeforeDialog = WW2TMode.Undetermined;
        dialogs = new List<GameObject>();
    }

    public void AddView (View v)
    {
        // Initialize runs before the view is registered, so the view can use the manager first.
        // Adding the same view twice registers its methods twice, and Display would then call them
        // twice.
        v.Initialize(this);
        views.Add(v);
        // GetMethods returns public methods only, including static and inherited ones, so only
        // those become reachable through Display.
        MethodInfo[] viewMethods = v.GetType().GetMethods();
        foreach (MethodInfo m in viewMethods)
        {
            List<ViewDispatcher> ll;
            if (methods.ContainsKey(m.Name))
            {
                ll = methods[m.Name];
            }
            else
            {
                ll = new List<ViewDispatcher>();
                methods.Add(m.Name, ll);
            }
            ll.Add(new ViewDispatcher(v, m));
        }
    }

    public void RemoveView (View v)
    {
        views.Remove(v);
        // Rebuilds each name's list without this view's dispatchers. The name stays as a key even
        // when its list becomes empty, so Display then calls nothing and logs nothing.
        MethodInfo[] viewMethods = v.GetType().GetMethods();
        foreach (MethodInfo m in viewMethods)
        {
            if (methods.ContainsKey(m.Name))
            {
                List<ViewDispatcher> ll = methods[m.Name];
                List<ViewDispatcher> ll2 = new List<ViewDispatcher>();
                foreach (ViewDispatcher v2 in ll)
                {
                    if (v2.GetViewInterface() != v)
                    {
                        ll2.Add(v2);
                    }
                }
                methods[m.Name] = ll2;
            }
        }
    }

    /// <summary>
    /// Forwards the text to every registered view, unlike Display, which only reaches views that
    /// define a given method.
    /// </summary>
    public void Log(string output)
    {
        foreach (View v in views)
        {
            v.Log(output);
        }
    }

    public void Log(string output, int logType)
    {
        foreach (View v in views)
        {
            v.Log(output, logType);
        }
    }

    /// <summary>
    /// Calls every method registered under this name with the same argument array, so the arguments
    /// must fit each of them; a null array suits parameterless methods. Only a name that no view
    /// ever registered reaches the KeyNotFoundException handler. Exceptions thrown inside a called
    /// method are not caught here.
    /// </summary>
    public void Display(string method, params object[] paras)
    {
        try
        {
            List<ViewDispatcher> ll = methods[method];
            foreach (ViewDispatcher v in ll)
            {
                v.Call(paras);
            }
        }
        catch (KeyNotFoundException knfe)
        {
            Debug.Log("View method " + method + " not defined by any view " + knfe);
        }
    }

    public MapView CreateMapView()
    {
        // The map view is registered before its camera is read and before ShowMapToolBar is sent,
        // so it receives that call. mapToolBar is not set in the constructor and must be assigned
        // before this runs.
        mapView2D = game.CreateMapView();
        this.AddView(mapView2D);
        mapCamera = mapView2D.mapCamera;
        mapToolBar.SetActive(true);
        Display("ShowMapToolBar", null);
        return mapView2D;
    }

    public void DestroyMapView()
    {
        // Unregisters the map view before handing it back to the game, so Display no longer
        // reaches it. The toolbar is hidden even when no map view existed.
        if (mapView2D != null)
        {
            RemoveView(mapView2D);
            game.DestroyMapView(mapView2D);
        }
        mapToolBar.SetActive(false);
    }

    /// <summary>
    /// Builds a text dialog with one button per label. delegates must hold at least as many entries
    /// as buttonLabels, since button i calls delegates[i] with i.
    /// </summary>
    public void ShowDialog(string title, string dialogText, string[] buttonLabels, DialogCallbackDelegate[] delegates, int fontSize = 25, TextAnchor alignment = TextAnchor.MiddleCenter)
    {
        // Only the first dialog of a stack saves the mode, so opening a second dialog does not
        // overwrite it with Dialog.
        if (game.ww2t.ww2tmode != WW2TMode.Dialog) {
            modeBeforeDialog = game.ww2t.ww2tmode;
        }
        game.ww2t.ww2tmode = WW2TMode.Dialog;
        GameObject dialog = game.CreateDialog();
        dialogs.Add(dialog);
        Text dialogHeadline = dialog.transform.Find("Panel/Dialog Headline/Text").GetComponent<Text>();
        Text dialogTextText = dialog.transform.Find("Panel/Vert Divider/Text").GetComponent<Text>();
        dialogTextText.fontSize = fontSize;
        dialogTextText.alignment = alignment;
        dialogHeadline.text = title;
        dialogTextText.text = dialogText;
        dialog.transform.SetParent(canvasRect.transform, false);

        Transform dialogVertDividerTransform = dialog.transform.Find("Panel/Vert Divider/Horiz Divider").transform;
        int id = 0;
        foreach (var b in buttonLabels)
        {
            GameObject button = game.CreateButton();
            Button buttonButton = button.GetComponent<Button>();
            button.transform.SetParent(dialogVertDividerTransform, false);
            button.GetComponentInChildren<Text>().text = b;
            // Each button needs its own copy of the index. If the lambda captured id itself, every
            // button would see its value after the loop, e.g. 2 for labels Yes and No.
            int localId = id;
            buttonButton.onClick.AddListener(() => 
                {
                    int i = localId;
                    delegates[i].Invoke(i);
                });
            ++id;
        }
        canvas.sortingLayerName = "DialogUI";
    }

    /// <summary>
    /// The id parameter is not read; it lets the method match DialogCallbackDelegate and serve as a
    /// button callback. Only the newest dialog is destroyed, and the mode and sorting layer come
    /// back only after the last dialog closes. With no dialogs open, it just restores them.
    /// </summary>
    public void CancelDialog(int id = 0)
    {
        if(dialogs.Count > 0)
        {            
            Object.Destroy(dialogs[dialogs.Count - 1]);
            dialogs.RemoveAt(dialogs.Count - 1);
        }
        if(dialogs.Count == 0)
        {
            SetWW2TMode();
            canvas.sortingLayerName = Game.SORTING_LAYER_UI;
        }
    }

    public void CancelFileExplorerDialog()
    {
        // The view is unregistered before its dialog is destroyed, so later Display calls no
        // longer reach it.
        this.RemoveView(fileExplorerView);
        this.CancelDialog(-1);
    }

    public void CancelCreateMatchDialog()
    {
        this.RemoveView(createMatchView);
        this.CancelDialog(-1);
    }

    /// <summary>
    /// References into the log file panel, refreshed each time ShowLogFileView builds a new one.
    /// </summary>
    GameObject logFileView;
    Text logFilePauseButtonText;
    Text logFileHeadlineText;
    Slider logFileSpeedSlider;
    Text logFileSpeedSliderText;

    /// <summary>
    /// Builds the playback panel for a log file. Unlike the dialogs, it is not pushed on the dialog
    /// stack and does not change the game mode or sorting layer.
    /// </summary>
    public void ShowLogFileView()
    {
        logFileView = game.CreateLogFileView();
        logFileHeadlineText = logFileView.transform.Find("Panel/PanelHeadline/Text").GetComponent<Text>();
        logFileHeadlineText.text = "Log file running...";
        Button pauseButton = logFileView.transform.Find("Panel/PanelButtons/ButtonPause").GetComponent<Button>();
        pauseButton.onClick.AddListener(PauseLog);
        logFilePauseButtonText = pauseButton.GetComponentInChildren<Text>();
        logFilePauseButtonText.text = "Pause";
        Button stopButton = logFileView.transform.Find("Panel/PanelButtons/ButtonStop").GetComponent<Button>();
        stopButton.onClick.AddListener(StopLog);
        logFileSpeedSlider = logFileView.transform.Find("Panel/PanelButtons/Slider").GetComponent<Slider>();
        // Clamps the read speed to 0.1 to 5 seconds and maps it to the slider's 0 to 1 range, the
        // inverse of the Lerp in SetLogFileReadSpeed; e.g. 2.55 gives (2.55-0.1)/4.9 = 0.5.
        logFileSpeedSlider.value = (Mathf.Max(Mathf.Min(game.ww2t.logFileReadSpead, 5), 0.1f)-0.1f)/4.9f;
        logFileSpeedSlider.onValueChanged.AddListener(SetLogFileReadSpeed);
        logFileSpeedSliderText = logFileView.transform.Find("Panel/PanelButtons/Text").GetComponent<Text>();
        logFileSpeedSliderText.text = "Read speed " + game.ww2t.logFileReadSpead + " sec";
        logFileView.transform.SetParent(canvasRect.transform, false);
    }
   

    /// <summary>
    /// Any mode other than Running, Stopped included, switches to Running.
    /// </summary>
    void PauseLog()
    {
        if (game.ww2t.logFileMode == LogFileMode.Running)
        {
            game.ww2t.logFileMode = LogFileMode.Paused;
            logFilePauseButtonText.text = "Continue";
            logFileHeadlineText.text = "Log file paused";
        }
        else
        {
            game.ww2t.logFileMode = LogFileMode.Running;
            logFilePauseButtonText.text = "Pause";
            logFileHeadlineText.text = "Log file running...";
        }
    }

    void StopLog()
    {
        // Stopping destroys the panel, so ShowLogFileView must be called again to get the controls
        // back.
        game.ww2t.logFileMode = LogFileMode.Stopped;
        RemoveLogFileView();
    }

    void SetLogFileReadSpeed(float v)
    {
        // Maps the slider's 0 to 1 value back to 0.1 to 5 seconds, e.g. 0.5 gives 0.1 + 0.5 * 4.9
        // = 2.55.
        game.ww2t.logFileReadSpead = Mathf.Lerp(0.1f, 5f, logFileSpeedSlider.value);
        logFileSpeedSliderText.text = "Read speed " + string.Format("{0:0.0}", game.ww2t.logFileReadSpead) + " sec";
    }

    void RemoveLogFileView()
    {
        Object.Destroy(logFileView);
    }

    public void ShowFileExplorer(string title, string fileExplorerViewMethod, string directory)
    {
        if (game.ww2t.ww2tmode != WW2TMode.Dialog) {
            modeBeforeDialog = game.ww2t.ww2tmode;
        }
        game.ww2t.ww2tmode = WW2TMode.Dialog;
        GameObject dialog = game.CreateFileExplorerDialog();
        dialogs.Add(dialog);
        Text dialogHeadline = dialog.transform.Find("Panel/Dialog Headline/Text").GetComponent<Text>();
        dialogHeadline.text = title;
        // View and input are linked both ways, and the input is registered with the game's input
        // manager before the view is added.
        fileExplorerView = dialog.GetComponentInChildren<FileExplorerView>();
        FileExplorerInput input = dialog.GetComponentInChildren<FileExplorerInput>();
        fileExplorerView.SetFileExplorerInput(input, this);
        input.SetFileExplorerView(fileExplorerView);
        game.iM.AddInput(input);
        AddView(fileExplorerView);
        dialog.transform.SetParent(canvasRect.transform, false);
        canvas.sortingLayerName = "DialogUI";
        // Must follow AddView, since Display only reaches registered views. The named method
        // receives the directory as its one argument.
        Display(fileExplorerViewMethod, new object[] {directory});
    }

    public void ShowCreateMatch(string title)
    {
        if (game.ww2t.ww2tmode != WW2TMode.Dialog)
        {
            modeBeforeDialog = game.ww2t.ww2tmode;
        }
        game.ww2t.ww2tmode = WW2TMode.Dialog;
        GameObject dialog = game.CreateCreateMatchDialog();
        dialogs.Add(dialog);
        Text dialogHeadline = dialog.transform.Find("Panel/Dialog Headline/Text").GetComponent<Text>();
        dialogHeadline.text = title;
        createMatchView = dialog.GetComponentInChildren<CreateMatchView>();
        CreateMatchInput input = dialog.GetComponentInChildren<CreateMatchInput>();
        createMatchView.SetCreateMatchInput(input, this);
        input.SetCreateMatchView(createMatchView);
        game.iM.AddInput(input);
        AddView(createMatchView);
        dialog.transform.SetParent(canvasRect.transform, false);
        canvas.sortingLayerName = "DialogUI";
        // Sent after AddView so the new create match view receives it; null means no arguments.
        Display("EnableCreateMatchMenu", null);
    }

    /// <summary>
    /// Same mode saving, stack and button handling as ShowDialog, but the dialog object is returned
    /// to the caller.
    /// </summary>
    public GameObject ShowNewMapDialog(string title, string[] buttonLabels, DialogCallbackDelegate[] delegates)
    {
        if (game.ww2t.ww2tmode != WW2TMode.Dialog)
        {
            modeBeforeDialog = game.ww2t.ww2tmode;
        }
        game.ww2t.ww2tmode = WW2TMode.Dialog;
        GameObject dialog = game.CreateNewMapDialog();
        dialogs.Add(dialog);
        Text dialogHeadline = dialog.transform.Find("Panel/Dialog Headline/Text").GetComponent<Text>();
        dialogHeadline.text = title;
        dialog.transform.SetParent(canvasRect.transform, false);

        Transform dialogVertDividerTransform = dialog.transform.Find("Panel/Vert Divider/Horiz Divider").transform;
        int id = 0;
        foreach (var b in buttonLabels)
        {
            GameObject button = game.CreateButton();
            Button buttonButton = button.GetComponent<Button>();
            button.transform.SetParent(dialogVertDividerTransform, false);
            button.GetComponentInChildren<Text>().text = b;
            int localId = id;
            buttonButton.onClick.AddListener(() =>
            {
                int i = localId;
                delegates[i].Invoke(i);
            });
            ++id;
        }
        canvas.sortingLayerName = "DialogUI";
        return dialog;
    }

    public GameObject ShowAmmoAndTargetTypeDialog(string title, string[] buttonLabels, DialogCallbackDelegate[] delegates)
    {
        if (game.ww2t.ww2tmode != WW2TMode.Dialog)
        {
            modeBeforeDialog = game.ww2t.ww2tmode;
        }
        game.ww2t.ww2tmode = WW2TMode.Dialog;
        GameObject dialog = game.CreateChangeAmmoDialog();
        dialogs.Add(dialog);
        Text dialogHeadline = dialog.transform.Find("Panel/Dialog Headline/Text").GetComponent<Text>();
        dialogHeadline.text = title;
        // The field is replaced on each call, so only the newest ammo dialog view is reachable
        // through it.
        changeAmmoDialogView = dialog.GetComponentInChildren<ChangeAmmoDialogView>();
        AddView(changeAmmoDialogView);
        dialog.transform.SetParent(canvasRect.transform, false);

        Transform dialogVertDividerTransform = dialog.transform.Find("Panel/Vert Divider/Horiz Divider").transform;
        int id = 0;
        foreach (var b in buttonLabels)
        {
            GameObject button = game.CreateButton();
            Button buttonButton = button.GetComponent<Button>();
            button.transform.SetParent(dialogVertDividerTransform, false);
            button.GetComponentInChildren<Text>().text = b;
            int localId = id;
            buttonButton.onClick.AddListener(() =>
            {
                int i = localId;
                delegates[i].Invoke(i);
            });
            ++id;
        }
        canvas.sortingLayerName = "DialogUI";
        return dialog;
    }

    public GameObject ShowNameUnitDialog(string title, string[] buttonLabels, DialogCallbackDelegate[] delegates)
    {
        if (game.ww2t.ww2tmode != WW2TMode.Dialog)
        {
            modeBeforeDialog = game.ww2t.ww2tmode;
        }
        game.ww2t.ww2tmode = WW2TMode.Dialog;
        GameObject dialog = game.CreateNameUnitDialog();
        dialogs.Add(dialog);
        Text dialogHeadline = dialog.transform.Find("Panel/Dialog Headline/Text").GetComponent<Text>();
        dialogHeadline.text = title;
        nameUnitDialogView = dialog.GetComponentInChildren<NameUnitDialogView>();
        AddView(nameUnitDialogView);
        dialog.transform.SetParent(canvasRect.transform, false);

        Transform dialogVertDividerTransform = dialog.transform.Find("Panel/Vert Divider/Horiz Divider").transform;
        int id = 0;
        foreach (var b in buttonLabels)
        {
            GameObject button = game.CreateButton();
            Button buttonButton = button.GetComponent<Button>();
            button.transform.SetParent(dialogVertDividerTransform, false);
            button.GetComponentInChildren<Text>().text = b;
            int localId = id;
            buttonButton.onClick.AddListener(() =>
            {
                int i = localId;
                delegates[i].Invoke(i);
            });
            ++id;
        }
        canvas.sortingLayerName = "DialogUI";
        return dialog;
    }

    /// <summary>
    /// Clears the inspected stack before the view is unregistered and its dialog destroyed.
    /// </summary>
    public void CancelKIAInspectorDialog(int id)
    {
        inspectKIADialogView.UninspectCounterStack();
        this.RemoveView(inspectKIADialogView);
        this.CancelDialog(-1);
    }

    public GameObject ShowKIAInspectorDialog(string title, string[] buttonLabels, DialogCallbackDelegate[] delegates)
    {
        if (game.ww2t.ww2tmode != WW2TMode.Dialog)
        {
            modeBeforeDialog = game.ww2t.ww2tmode;
        }
        game.ww2t.ww2tmode = WW2TMode.Dialog;
        GameObject dialog = game.CreateKIAInspector();
        dialogs.Add(dialog);
        // This prefab's headline path has no space in DialogHeadline, unlike the other dialogs.
        Text dialogHeadline = dialog.transform.Find("Panel/DialogHeadline/Text").GetComponent<Text>();
        dialogHeadline.text = title;
        inspectKIADialogView = dialog.GetComponentInChildren<InspectorKIAView>();
        InspectorKIAInput input = dialog.GetComponentInChildren<InspectorKIAInput>();
        inspectKIADialogView.SetInspectorInput(input, this);
        input.SetInputManager(game.iM);
        input.SetInspectorView(inspectKIADialogView);
        AddView(inspectKIADialogView);
        dialog.transform.SetParent(canvasRect.transform, false);

        Transform dialogVertDividerTransform = dialog.transform.Find("Panel/Vert Divider/Horiz Divider").transform;
        int id = 0;
        foreach (var b in buttonLabels)
        {
            GameObject button = game.CreateButton();
            Button buttonButton = button.GetComponent<Button>();
            button.transform.SetParent(dialogVertDividerTransform, false);
            button.GetComponentInChildren<Text>().text = b;
            int localId = id;
            buttonButton.onClick.AddListener(() => 
                {
                    int i = localId;
                    delegates[i].Invoke(i);
                });
            ++id;
        }
        canvas.sortingLayerName = "DialogUI";
        return dialog;
    }

    /// <summary>
    /// Resetting to Undetermined lets the next dialog save whatever mode is current at that time.
    /// </summary>
    void SetWW2TMode()
    {
        if (modeBeforeDialog != WW2TMode.Undetermined)
        {
            game.ww2t.ww2tmode = modeBeforeDialog;
            modeBeforeDialog = WW2TMode.Undetermined;
        }
    }

    /// <summary>
    /// Places a UI rect over a world point on the map using mapCamera, which CreateMapView sets.
    /// The pivot follows the point's viewport position so the rect extends away from the nearer
    /// edges. The right third uses the right pivot, the middle third the centre and the left third
    /// the left. In the upper half the rect hangs down from its top; in the lower half it rises
    /// from its bottom.
    /// </summary>
    public void PositionUIAtWorldPos(Vector2 worldPos, RectTransform rectTransform)
    {
        Vector2 viewportPos = mapCamera.WorldToViewportPoint(worldPos);

        if (viewportPos.x > 0.7f)
        {
            rectTransform.pivot = new Vector2(1f, rectTransform.pivot.y);
        }
        else if (viewportPos.x > 0.3f)
        {
            rectTransform.pivot = new Vector2(0.5f, rectTransform.pivot.y);
        }
        else
        {
            rectTransform.pivot = new Vector2(0f, rectTransform.pivot.y);
        }
        if (viewportPos.y > 0.5f)
        {
            rectTransform.pivot = new Vector2(rectTransform.pivot.x, 1f);
        }
        else
        {
            rectTransform.pivot = new Vector2(rectTransform.pivot.x, 0f);
        }
        // Converts to canvas units measured from the top-left corner, with y going negative
        // downward. For example, viewport (0.8, 0.25) on a 1000 by 600 canvas gives pivot (1, 0)
        // and position (800, -450). This matches the world point when the rect is anchored at the
        // canvas top-left.
        viewportPos = new Vector2(viewportPos.x * canvasRect.sizeDelta.x, - ((1 - viewportPos.y) * canvasRect.sizeDelta.y));
        rectTransform.anchoredPosition = viewportPos;
    }

}
