/*
 * Lets the object be dragged with the mouse by its 2D collider and eases it back to where the drag
 * began on release; a second press during a drag is ignored.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent (typeof(BoxCollider2D))]
public class Drag : MonoBehaviour
{
    private Vector3 offset;
    private Vector3 originPosition;
    private bool draggingMode = false;

    void OnMouseDown() {
        if (draggingMode)
            return;

        draggingMode = true;
        transform.DOKill(true);

        originPosition = transform.position;

        Vector3 screenPoint = Input.mousePosition;
        // The offset keeps the grabbed point under the cursor, so the object does not jump onto
        // it.
        offset = transform.position - Camera.main.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
    }

    void OnMouseDrag() {
        Vector3 screenPoint = Input.mousePosition;
        Vector3 newScreenPoint = new Vector3(screenPoint.x, screenPoint.y, 0);
        Vector3 curPosition = Camera.main.ScreenToWorldPoint(newScreenPoint) + offset;

        transform.position = curPosition;
    }

    void OnMouseUp() {
        transform.DOMove(originPosition, 0.2f);

        draggingMode = false;
    }
}
