/*
 * Chat panel that can be folded down to its show/hide button. Awake finds its child parts, moves
 * itself under the canvas's left center area and starts hidden. DisplayChat adds colored lines to
 * a scrolling log capped at MAX_LOGLINES; lines of type LOG_TYPE_MESSAGE_OTHER are italic, play a
 * sound and flash the show/hide button, with no time limit while hidden or for about five seconds
 * while shown. Opening the panel stops the flashing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

public class ChatView : AbstractView
{
    public GameObject consoleViewLoglinePrefab;
    ConsoleViewMode mode;
    InputManager inputManager;
    RectTransform scrollRect;
    Scrollbar scrollbar;
    Text showHideButtonText;
    Transform logPanel;
    Transform inputPanel;
    Image showHideImage;

    List<Text> loglines;

    static int MAX_LOGLINES = 100;
    static float ENDLESS = -1f;

    /// <summary>
    /// Indexed by logType in DisplayChat, so logType must lie from 0 to 4.
    /// </summary>
    static Color[] colors = { Color.blue, Color.black, Color.red, Color.magenta, Color.green };

    public ChatView()
    {

    }

    void Awake()
    {
        scrollRect = transform.Find("Log Background/Scroll Rect Console Log/Scroll Rect Console Log Content").GetComponent<RectTransform>();
        scrollbar = transform.Find("Log Background/Scrollbar Console Log").GetComponent<Scrollbar>();
        logPanel = transform.Find("Log Background").transform;
        inputPanel = transform.Find("Input Layout").transform;
        transform.SetParent(GameObject.Find("Canvas/Layout/Center/Left").transform, false);
        showHideImage = transform.Find("Console ShowHide").GetComponent<Image>();
        showHideButtonText = transform.Find("Console ShowHide/Text").GetComponent<Text>();

        loglines = new List<Text>();

        transform.SetParent(GameObject.Find("Canvas/Layout/Center/Left").transform, false);

        SetMode(ConsoleViewMode.Hidden);
    }

    void OnGUI()
    {

    }


    public void SetChatInput(ChatInput cI, ViewManager vM_)
    {
        vM = vM_;
    }

    public override void Log(string output)
    {
    }

    public override void Log(string output, int logType)
    {
    }

    public void DisplayChat(string output, int logType)
    {

        Text textObj = (GameObject.Instantiate(consoleViewLoglinePrefab) as GameObject).GetComponent<Text>();

        textObj.text = output;
        textObj.color = colors[logType];
        if (logType == Game.LOG_TYPE_MESSAGE_OTHER)
        {
            textObj.fontStyle = FontStyle.Italic;
            vM.game.PlaySound(3);

            if (mode == ConsoleViewMode.Hidden)
            {
                StartCoroutine(AnimateHeader(ENDLESS));
            }
            else
            {
                StartCoroutine(AnimateHeader(5));
            }

        }


        textObj.GetComponent<RectTransform>().SetParent(scrollRect, false);
        loglines.Add(textObj);
        // With more than 100 lines the oldest is destroyed, keeping the newest 100.
        if (loglines.Count > MAX_LOGLINES)
        {
            GameObject.Destroy(loglines[0].gameObject);
            loglines.RemoveAt(0);
        }
        scrollbar.value = 0f;
    }

    /// <summary>
    /// Flashes the button between white and red: each 0.35-second cycle lerps the green and blue
    /// channels from 1 to 0 or back, sampled every 0.05 seconds, then waits one second before the
    /// direction flips. With duration 5, new cycles begin until five seconds have passed, so the
    /// flash can run a little longer; ENDLESS runs until stopped.
    /// </summary>
    IEnumerator AnimateHeader(float duration)
    {
        float start = Time.time;
        float colorStart = 1;
        float colorEnd = 0;
        float cycleDuration = 0.35f;

        while (duration == ENDLESS || Time.time < start + duration)
        {
            float cycleStart = Time.time;
            while (Time.time < cycleStart + cycleDuration)
            {
                float others = Mathf.Lerp(colorStart, colorEnd, (Time.time - cycleStart) / cycleDuration);
                showHideImage.color = new Color(1f, others, others);
                yield return new WaitForSeconds(0.05f);
            }

            if (colorStart == 0f)
            {
                colorStart = 1;
                colorEnd = 0;
            }
            else
            {
                colorStart = 0f;
                colorEnd = 1;
            }
            yield return new WaitForSeconds(1f);
        }
        // Restores white once a timed flash ends.
        showHideImage.color = Color.white;
    }

    public void ShowHide()
    {
        if (mode == ConsoleViewMode.Hidden)
        {
            SetMode(ConsoleViewMode.Visible);
            showHideImage.color = Color.white;
            // Stopping every coroutine ends any flash, including an endless one started while the
            // panel was hidden.
            StopAllCoroutines();
        }
        else
        {
            SetMode(ConsoleViewMode.Hidden);
        }
    }

    void SetMode(ConsoleViewMode mode_)
    {
        mode = mode_;
        if (mode == ConsoleViewMode.Hidden)
        {

            showHideButtonText.text = ("Show Chat");

            inputPanel.gameObject.SetActive(false);
            logPanel.gameObject.SetActive(false);
        }
        else
        {
            showHideButtonText.text = ("Hide Chat");
            inputPanel.gameObject.SetActive(true);
            logPanel.gameObject.SetActive(true);
        }
    }
}
