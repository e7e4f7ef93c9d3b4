using UnityEngine;
using UnityEngine.UI;

// The chat's input: a typed message is sent to the other player when Return is pressed.
public class ChatInput : MonoBehaviour, InputInterface
{
    private InputManager iM;
    private InputField inputField;

    void Awake()
    {
        inputField = transform.Find("Input Layout/Chat Input").GetComponent<InputField>();
    }

    public void SetInputManager(InputManager iM_)
    {
        iM = iM_;
    }

    public void SetChatView(ChatView chatView_)
    {
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return) && inputField.text.Trim() != string.Empty)
        {
            // spaces are the delimiter of a command line
            string message = inputField.text.Trim().Replace(' ', NameUnitRule.SPACE_REPLACEMENT_CHAR);
            inputField.text = string.Empty;
            iM.ww2t.Do(iM.ww2t.guiActor, "SendMessage", new object[] { message });
        }
    }

    // Keys pressed over the map are the map's: the chat lets go of the keyboard (the stand-in has no keyboard focus
    // to release).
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
