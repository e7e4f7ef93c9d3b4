using UnityEngine;
using UnityEngine.UI;

// The console's input: a typed command line (index actor action isLogged doSendOverNetwork isShownInLog params...)
// is executed when Return is pressed.
public class ConsoleInputNew : MonoBehaviour, InputInterface
{
    private InputManager iM;
    private InputField inputField;

    void Awake()
    {
        inputField = transform.Find("Input Layout/Console Input").GetComponent<InputField>();
    }

    public void SetInputManager(InputManager iM_)
    {
        iM = iM_;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return) && inputField.text != string.Empty)
        {
            Command c = new Command(inputField.text.Trim().Split(' '));
            inputField.text = string.Empty;
            if (c.hasParsingError)
            {
                iM.ww2t.game.vM.Log("Could not parse command", Game.LOG_TYPE_ERROR);
            }
            else
            {
                iM.ExecuteCommand(c);
            }
        }
    }

    // Keys pressed over the map are the map's: the console lets go of the keyboard (the stand-in has no keyboard
    // focus to release).
    public void Deactivate()
    {
    }

    public void OnPointerEnter(string item)
    {
    }

    public void OnPointerExit(string item)
    {
    }
}
