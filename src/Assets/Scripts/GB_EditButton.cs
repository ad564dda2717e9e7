/*
 * Shows the assigned editButton object while the pointer hovers over this UI element and hides it
 * when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GB_EditButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
  public GameObject editButton;

  public void OnPointerEnter(PointerEventData eventData)
	{
		editButton.SetActive(true);
	}

	 public void OnPointerExit(PointerEventData eventData)
	{
		editButton.SetActive(false);
	}
}
