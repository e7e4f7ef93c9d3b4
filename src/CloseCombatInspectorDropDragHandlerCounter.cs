/*
 * Lets the player drag a counter in the close combat inspector and drop it onto another counter.
 * While a drag is under way, a clone of the counter's sprite follows the mouse and the original is
 * greyed. Ending the drag destroys the clone and sets the original back to white. Dropping one
 * counter on another sends an AssignSMCToCCMMC command with the dragged unit's id first and the
 * target's id second. Dragging and dropping act only when the view shows the player's own side.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CloseCombatInspectorDropDragHandlerCounter : MonoBehaviour, IEventSystemHandler , IBeginDragHandler , IDragHandler, IDropHandler, IEndDragHandler
{
    private CloseCombatAttackView closeCombatAttackView;
    public Unit unit;

    private GameObject dragRepresentation;

    private ViewManager vM;

    public void Initialize(ViewManager vM_, CloseCombatAttackView closeCombatAttackView_, Unit unit_)
    {
        vM = vM_;

        closeCombatAttackView = closeCombatAttackView_;

        unit = unit_;
    }

    public virtual void OnBeginDrag(PointerEventData pointerData)
    {
        if (closeCombatAttackView.viewingMySide == true)
        {
            GameObject go = closeCombatAttackView.counterSprites[unit.id];

            dragRepresentation = Instantiate(go);

            go.GetComponent<SpriteRenderer>().color = Color.grey;

            // The clone has no parent, so setting its localScale to the original's lossyScale
            // keeps it the same size on screen.
            dragRepresentation.transform.localScale = go.transform.lossyScale;

            UpdatePosition();
        }
    }

    private void UpdatePosition()
    {
        Vector3 mousePos = vM.uiCamera.ScreenToWorldPoint(Input.mousePosition);
        // The clone keeps its own z, so only x and y follow the mouse.
        mousePos.z = dragRepresentation.transform.position.z;

        dragRepresentation.transform.position = mousePos;
    }

    public virtual void OnDrag(PointerEventData pointerData)
    {
        if (closeCombatAttackView.viewingMySide == true)
        {
            UpdatePosition();
        }
    }

    public virtual void OnEndDrag(PointerEventData pointerData)
    {
        DestroyDragRepresentation();
    }

    public void DestroyDragRepresentation()
    {
        Destroy(dragRepresentation);

        GameObject go = closeCombatAttackView.counterSprites[unit.id];

        go.GetComponent<SpriteRenderer>().color = Color.white;
    }

    public virtual void OnDrop(PointerEventData pointerData)
    {
        if (closeCombatAttackView.viewingMySide == true)
        {
            CloseCombatInspectorDropDragHandlerCounter cCIDDHC = pointerData.pointerDrag.GetComponent<CloseCombatInspectorDropDragHandlerCounter>();

            if (cCIDDHC != null)
            {
                vM.game.ww2t.Do(vM.game.ww2t.guiActor, "AssignSMCToCCMMC", new object[] { cCIDDHC.unit.id.ToString(), unit.id.ToString() });
            }
        }
    }
}
