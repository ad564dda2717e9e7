using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Events;

//https://answers.unity.com/questions/1323005/how-to-hyperlinks-or-button-events-in-textmeshpro.html

[RequireComponent(typeof(TMP_Text))]
public class LinkOpener : MonoBehaviour, IPointerClickHandler 
{
    /// <summary>
    /// A null camera matches a Screen Space Overlay canvas. The call returns -1 when no link is
    /// under the pointer.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        TMP_Text textMeshPro = GetComponent<TMP_Text>();
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(textMeshPro, eventData.position, null);
        if (linkIndex != -1)
        { // was a link clicked?
            // The ID is the value given in the text's link tag.
            TMP_LinkInfo linkInfo = textMeshPro.textInfo.linkInfo[linkIndex];
 
            // open the link id as a url, which is the metadata we added in the text field
            Application.OpenURL(linkInfo.GetLinkID());
        }
    }
}
