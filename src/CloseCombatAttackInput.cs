/*
 * Forwards clicks in the Close Combat attack view. The inspect buttons open the close combat
 * inspection of the scenario's attacker or defender, and a row's button sends SwitchCCAttackMode
 * with the row index for the GUI side.
 */
using UnityEngine;

public class CloseCombatAttackInput : MonoBehaviour, InputInterface
{
    private InputManager iM;
    private CloseCombatAttackView closeCombatAttackView;

    public void SetInputManager(InputManager iM_)
    {
        iM = iM_;
    }

    public void OnPointerEnter(string item) { }
    public void OnPointerExit(string item) { }

    /// <summary>
    /// This must be set before the inspect handlers run, because they use it without a null check.
    /// </summary>
    public void SetView(CloseCombatAttackView closeCombatAttackView_)
    {
        closeCombatAttackView = closeCombatAttackView_;
    }

    public void InspectAttacker()
    {
        closeCombatAttackView.InspectCloseCombat(iM.ww2t.guiActor, iM.ww2t.scenario.attacker);
    }

    public void InspectDefender()
    {
        closeCombatAttackView.InspectCloseCombat(iM.ww2t.guiActor, iM.ww2t.scenario.defender);
    }

    // the row's "Attack" / "Don't attack" button
    public void AttackButtonClicked(int ix)
    {
        iM.ww2t.Do(iM.ww2t.guiActor, "SwitchCCAttackMode", new object[] { ix.ToString() });
    }
}
