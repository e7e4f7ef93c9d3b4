/*
 * Accepts counters dropped onto one half of a row in the inspector. On the player's own side, it
 * sends AssignUnitToCCGroup with this row's index and the dropped unit's id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CloseCombatInspectorDropDragHandlerRow : MonoBehaviour, IEventSystemHandler, IDropHandler
{
    private CloseCombatAttackView closeCombatAttackView;
    private int ix;

    private WW2T ww2t;

    public void Initialize(WW2T ww2t_, CloseCombatAttackView closeCombatAttackView_, int ix_)
    {
        ww2t = ww2t_;

        closeCombatAttackView = closeCombatAttackView_;

        ix = ix_;
    }

    public virtual void OnDrop(PointerEventData pointerData)
    {
        if (closeCombatAttackView.viewingMySide == true)
        {
            CloseCombatInspectorDropDragHandlerCounter cCIDDHC = pointerData.pointerDrag.GetComponent<CloseCombatInspectorDropDragHandlerCounter>();

            if (cCIDDHC != null)
            {
                // The drag clone is removed and the counter's colour restored before the command
                // is sent.
                cCIDDHC.DestroyDragRepresentation();

                ww2t.Do(ww2t.guiActor, "AssignUnitToCCGroup", new object[] { ix.ToString(), cCIDDHC.unit.id.ToString() });
            }
        }
    }
}
