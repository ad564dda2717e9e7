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


    public void ToggleControllers(bool b1, bool b2, bool b3)
    {
        ControllerRotate.SetActive(b1);
        ControllerMove.SetActive(b2);
        ControllerInteracte.SetActive(b3);
    }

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
