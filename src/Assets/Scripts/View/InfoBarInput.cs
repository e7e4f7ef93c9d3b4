// The info bar's input: the info bar only shows the state of the game, it takes no commands.
public class InfoBarInput : InputInterface
{
    public void SetInputManager(InputManager iM_)
    {
    }

    public void OnPointerEnter(string item)
    {
    }

    public void OnPointerExit(string item)
    {
    }
}
