/*
 * Lets the mouse drag this object across the screen while keeping its distance from the main
 * camera.
 */
using UnityEngine;

public class GV_Draggable : MonoBehaviour
{

    private Vector3 screenPoint;
    private Vector3 offset;

    void OnMouseDown(){
      screenPoint = Camera.main.WorldToScreenPoint(transform.position);
      // The grab offset stops the object from jumping so that its centre sits under the cursor.
      offset = transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,screenPoint.z));

    }

    void OnMouseDrag() {
      Vector3 cursorPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
      Vector3 cursorPosition = Camera.main.ScreenToWorldPoint(cursorPoint) + offset;
      transform.position = cursorPosition;

    }
}
