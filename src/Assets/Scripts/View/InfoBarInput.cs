// The info bar's input: the info bar only shows the state of the game, it takes no commands.
public class InfoBarInput : InputInterface
{
    private InputManager iM;

    public InfoBarInput()
    {
    }

    public void SetInputManager(InputManager iM_)
    {
        iM = iM_;
    }

    public void OnPointerEnter(string item)
    {
    }

    public void OnPointerExit(string item)
    {
    }
}
