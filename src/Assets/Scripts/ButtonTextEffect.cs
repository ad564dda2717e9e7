/*
 * Swaps a UI text's color as the pointer enters and leaves this object, using the two inspector
 * colors for the hovered and resting states.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonTextEffect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    public Text label;
    public Color hoverOn_color;
    public Color hoverOff_color;


    public void OnPointerEnter(PointerEventData eventData) {
        label.color = hoverOn_color;
	}

	public void OnPointerExit(PointerEventData eventData) {
        label.color = hoverOff_color;
	}
}
