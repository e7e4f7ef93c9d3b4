/// <summary>
/// Members an input handler offers: taking an InputManager, and pointer enter/exit per item.
/// </summary>
public interface InputInterface {
	void SetInputManager(InputManager iM_);

	void OnPointerEnter(string item);

	void OnPointerExit(string item);
}
