/*
 * Reports whether a UI element is held: buttonPressed is true from pointer down until pointer up.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UiButtonMobile : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public bool buttonPressed;
    public void OnPointerDown(PointerEventData eventData) {
        buttonPressed = true;
    }

    public void OnPointerUp(PointerEventData eventData) {
        buttonPressed = false;
    }
}
