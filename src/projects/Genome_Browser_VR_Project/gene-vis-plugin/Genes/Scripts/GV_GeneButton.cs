/*
 * Passes a UI press to GV_GeneVisuals.Toggle, then flips its own label between lowercase on and
 * off; any other label text is left unchanged.
 */
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;

public class GV_GeneButton : MonoBehaviour
{
    public GameObject textObj;

    public GameObject geneVisuals;
    
    public void Toggle() {
        geneVisuals.GetComponent<GV_GeneVisuals>().Toggle();
        if (textObj.GetComponent<Text>().text == "on")
        {
            textObj.GetComponent<Text>().text = "off";
        }
        else if (textObj.GetComponent<Text>().text == "off")
        {
            textObj.GetComponent<Text>().text = "on";
        }
    }
}
