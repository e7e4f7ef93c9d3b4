/*
 * Input hook for the setup phase. It only keeps a reference to its view and ignores both the input
 * manager and pointer events.
 */
using UnityEngine;

public class SetupPhaseInput : MonoBehaviour, InputInterface {
  private SetupPhaseView setupPhaseView;

  public SetupPhaseInput() { }

  public void SetInputManager(InputManager iM_) { }

  public void OnPointerEnter(string item) { }
  public void OnPointerExit(string item) { }

  public void SetView(SetupPhaseView setupPhaseView_) {
    setupPhaseView = setupPhaseView_;
  }
}
