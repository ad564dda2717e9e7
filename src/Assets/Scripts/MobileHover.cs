/*
 * Shows, hides and places two hover markers and a move panel at the first touch's screen position.
 */
using UnityEngine;


public class MobileHover : MonoBehaviour
{
    public GameObject hoverOff;
    public GameObject hoverOn;

    public GameObject movePanel;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    /// <summary>
    /// Both hover markers are hidden first, yet hoverOn is still moved to the touch, so it starts
    /// at that spot when it is shown again.
    /// </summary>
    public void MovePanelOn()
    {
        print("MobileHover - MovePanelOn");
        HoverEffectDisabled();
        movePanel.SetActive(true);
        // Reading touch 0 needs a touch in progress; the same holds for every method here except
        // HoverEffectDisabled.
        Touch touch = Input.GetTouch(0);
        hoverOn.transform.position = new Vector3(touch.position.x, touch.position.y, 0f);
    }

    public void MovePanelOff()
    {
        print("MobileHover - MovePanelOff");
        HoverEffectDisabled();
        movePanel.SetActive(false);
        Touch touch = Input.GetTouch(0);
        hoverOn.transform.position = new Vector3(touch.position.x, touch.position.y, 0f);
    }

    public void HoverEffectOn()
    {
        print("MobileHover - HoverEffectOn");
        hoverOff.SetActive(false);
        hoverOn.SetActive(true);
        Touch touch = Input.GetTouch(0);
        hoverOn.transform.position = new Vector3(touch.position.x, touch.position.y, 0f);
    }

    public void HoverEffectOff()
    {
        print("MobileHover - HoverEffectOff");
        hoverOff.SetActive(true);
        hoverOn.SetActive(false);
        Touch touch = Input.GetTouch(0);
        // Only the marker being shown is moved here, with z set to 0 for the screen-space
        // position.
        hoverOff.transform.position = new Vector3(touch.position.x, touch.position.y, 0f);
    }

    public void HoverEffectDisabled()
    {
        print("MobileHover - HoverEffectDisabled");
        hoverOff.SetActive(false);
        hoverOn.SetActive(false);
    }

}
