/*
 * Switches the rotate, move and interact control objects on and off for the two lock modes.
 */
using UnityEngine;

public class MobileControler : MonoBehaviour
{
    public GameObject ControllerRotate;
    public GameObject ControllerMove;
    public GameObject ControllerInteracte;




    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    public void ToggleControllers(bool rotate, bool move, bool interact)
    {
        ControllerRotate.SetActive(rotate);
        ControllerMove.SetActive(move);
        ControllerInteracte.SetActive(interact);
    }

    /// <summary>
    /// In mobile mode, locking leaves only interaction active, and unlocking restores rotate and
    /// move while hiding interaction.
    /// </summary>
    public void ToggleLockMode_Mobile(bool b)
    {
        if (b)
        {
            ToggleControllers(false, false, true);
        }
        else
        {
            ToggleControllers(true, true, false);
        }
    }

    /// <summary>
    /// In AR mode, unlocking hides all three controllers instead of showing rotate and move.
    /// </summary>
    public void ToggleLockMode_Ar(bool b)
    {
        if (b)
        {
            ToggleControllers(false, false, true);
        }
        else
        {
            ToggleControllers(false, false, false);
        }
    }

}
