using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// A base button used for anything in the environment.
/// </summary>
public class GeneButton_GV : MonoBehaviour
{
	public GameObject textObj;
	public GameObject geneVisuals;

	public void Toggle()
	{
		geneVisuals.GetComponent<GV_GeneVisuals>().Toggle();
		// The label flips only when it reads exactly "on" or "off"; any other text is left
		// unchanged.
		if(textObj.GetComponent<Text>().text == "on")
        {
			textObj.GetComponent<Text>().text = "off";
        }
		else if(textObj.GetComponent<Text>().text == "off")
        {
			textObj.GetComponent<Text>().text = "on";
        }
	}
}
