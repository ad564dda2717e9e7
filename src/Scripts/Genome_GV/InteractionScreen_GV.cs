using UnityEngine;

// The 2D mode's pointer: casts the ray from the mouse and hands what it hits on to the interaction manager
// (the model: hover and click; a checkpoint, whose collider is its child: hover and click)
public class InteractionScreen_GV : MonoBehaviour
{
    [Header("Manager References")]
    public Player_GV Player;

    // What the ray hit last frame
    GameObject HoverObj;

    void Update()
    {
        Interaction_GV interaction = Player.InteractionManager;
        Ray ray = Player.ScreenCam.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
        GameObject hitObj = Physics.Raycast(ray, out RaycastHit hit) ? hit.collider.gameObject : null;
        bool hoverInitial = hitObj != HoverObj;

        // The object left
        if (hoverInitial && HoverObj != null)
        {
            if (IsCheckpoint(HoverObj))
            {
                interaction.DisableHoverEffect_Checkpoint(HoverObj);
            }
            else
            {
                interaction.DisableHoverEffect();
            }
        }
        HoverObj = hitObj;

        if (hitObj == null)
        {
            return;
        }

        if (IsCheckpoint(hitObj))
        {
            interaction.RunHoverAction_Checkpoint(hitObj, hoverInitial);
            if (Input.GetMouseButtonDown(0))
            {
                interaction.RunClickAction_Checkpoint(hitObj);
            }
        }
        else if (hitObj.GetComponent<Model_GV>() != null)
        {
            interaction.RunHoverAction(hitObj, hit.point, hoverInitial);
            if (Input.GetMouseButtonDown(0))
            {
                interaction.RunClickAction(hitObj, hit.point);
            }
        }
    }

    bool IsCheckpoint(GameObject obj)
    {
        return obj.transform.parent != null && obj.transform.parent.GetComponent<DataPanel_CheckPoint_GV>() != null;
    }
}
