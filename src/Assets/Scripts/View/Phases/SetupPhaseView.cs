/*
 * Initialize finds the panel's text and hides the panel, so nothing shows until ShowSetupPhaseView
 * is called. Each UpdateSetupPhaseView call replaces the whole text with three lines. Input and
 * log output are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown during the Setup Phase: concealment, HIP and trench points left per side
/// </summary>
public class SetupPhaseView : MonoBehaviour, View {
  private Text pointsText;

  public void Initialize(ViewManager vM_) {
    pointsText = transform.Find("Panel/Text").GetComponent<Text>();
    gameObject.SetActive(false);
  }

  public void SetInput(SetupPhaseInput setupPhaseInput_, ViewManager vM_) {
  }

  public void ShowSetupPhaseView() {
    gameObject.SetActive(true);
  }

  public void HideSetupPhaseView() {
    gameObject.SetActive(false);
  }

  public void UpdateSetupPhaseView(int concealmentPointsAttacker, int hipPointsAttacker, int trenchPointsAttacker,
                                   int concealmentPointsDefender, int hipPointsDefender, int trenchPointsDefender) {
    // Example: attacker values 3, 1 and 0 give the line "Attacker: 3 / 1 / 0".
    pointsText.text = "Points left: Concealment / HIP / Trench\n"
      + "Attacker: " + concealmentPointsAttacker + " / " + hipPointsAttacker + " / " + trenchPointsAttacker + "\n"
      + "Defender: " + concealmentPointsDefender + " / " + hipPointsDefender + " / " + trenchPointsDefender;
  }

  public void Log(string output) {
  }

  public void Log(string output, int logType) {
  }
}
