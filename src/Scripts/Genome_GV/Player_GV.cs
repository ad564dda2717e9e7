/*
 * Owns the player rig for one of four modes, Screen, Vr, Mobile and Ar, chosen by string. Setup
 * copies that mode's object, camera, controller and interaction references into the current slots
 * and activates the current object. CenterUser, SetUserPosition and GetPosition switch on the same
 * Mode string to move or read either this transform or the mode's camera. In Screen mode, speed
 * and lock changes are forwarded to ControllerScreen_GV. MovePlayer glides the rig toward a target
 * over 1.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player_GV : MonoBehaviour
{
    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;

    [Header("Mode")]
    public string Mode = "Screen";
    public float WorldScale = 1f;

    [Header("Speed")]
    public float Speed = 1f;

    [Header("Experience Reference (Current)")]
    public GameObject CurrentObj;
    public GameObject Camera;
    public GameObject Controller;
    public GameObject Interaction;

    [Header("Screen Mode Settings")]
    public GameObject ScreenObj;
    public GameObject ScreenCam;
    public GameObject ScreenController;
    public GameObject ScreenInteraction;

    [Header("VR Mode Settings")]
    public GameObject VrObj;
    public GameObject VrCam;
    public GameObject VrController;
    public GameObject VrInteraction;

    [Header("Mobile Mode Settings")]
    public GameObject MobileObj;
    public GameObject MobileCam;
    public GameObject MobileController;
    public GameObject MobileInteraction;

    [Header("AR Mode Settings")]
    public GameObject ArObj;
    public GameObject ArCam;
    public GameObject ArController;
    public GameObject ArInteraction;

    [Header("Debug Mode")]
    public bool Debug = false;

    //Public variables;
    public Interaction_GV InteractionManager;

    /// <summary>
    /// CameraMovement_GV also reads Speed for pinch zoom. Only Screen mode forwards the value to a
    /// controller.
    /// </summary>
    public void SetUserSpeed(float speed)
    {
        Speed = speed;

        switch (Mode)
        {
            case "Screen":
                ScreenController.GetComponent<ControllerScreen_GV>().SetUserSpeed(speed);
                break;
            case "Vr":
                break;
            case "Mobile":
                break;
            case "Ar":
                break;
        }
    }



    /// <summary>
    /// True while MoveToPosition_enum runs; MovePlayer_enum waits on it.
    /// </summary>
    public bool MovingPlayer = false;

    //Enable key interactivity
    public bool LockMode = false;

    public void LockMovement()
    {


    }


    //Awake
    void Awake()
    {
        
    }

    // Start is called before the first frame update
    void Start()
    {
        DebugModeCheck();

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void CenterUser2()
    {
    }

    void DebugModeCheck()
    {
        if (Debug)
        {

        }
        else
        {
            
        }
    }

    //Setup Functions
    public void Setup(string mode)
    {
        Mode = mode;

        // Order matters here: SetupPlayerMode fills CurrentObj, which EnablePlayer then activates.
        // An unknown mode leaves CurrentObj as it was.
        SetupPlayerMode();
        EnablePlayer();
    }

    public void SetWorldScale()
    {
        WorldScale = GenomeManager.GetGenomeScale();

        // Pushes the genome scale into the screen controller, which also resets its base speed to
        // that scale.
        ScreenController.GetComponent<ControllerScreen_GV>().Setup();
    }

    void SetupPlayerMode()
    {
        switch (Mode)
        {
            case "Screen":
                CurrentObj = ScreenObj;
                Camera = ScreenCam;
                Controller = ScreenController;
                Interaction = ScreenInteraction;
                break;
            case "Vr":
                CurrentObj = VrObj;
                Camera = VrCam;
                Controller = VrController;
                Interaction = VrInteraction;
                break;
            case "Mobile":
                CurrentObj = MobileObj;
                Camera = MobileCam;
                Controller = MobileController;
                Interaction = MobileInteraction;
                break;
            case "Ar":
                CurrentObj = ArObj;
                Camera = ArCam;
                Controller = ArController;
                Interaction = ArInteraction;
                break;
        }
    }

    void EnablePlayer()
    {
        CurrentObj.SetActive(true);
    }

    public IEnumerator CenterUser_enum()
    {
        yield return new WaitForSeconds(0.1f);

        CenterUser();
    }

    public void CenterUser()
    {
        Vector3 center;

        // Renderer.bounds is a world-space box, so its center is the middle of the model as drawn.
        Bounds bounds = GenomeManager.ModelVisuals.CurrentModel.GetComponent<Renderer>().bounds;
        center = bounds.center;

        switch (Mode)
        {
            case "Screen":
                // Screen mode moves the whole rig, Mobile and Ar move only the camera, and Vr does
                // nothing.
                this.transform.position = center;

                print("Center Position" + center);
                break;
            case "Vr":
                break;
            case "Mobile":
                Camera.transform.position = center;
                break;
            case "Ar":
                Camera.transform.position = center;
                break;
        }
    }

    public void SetUserPosition(Vector3 position)
    {
        LogSystem.Instance.Log("<b>[Player_GV][SetUserPosition]: </b> " + position + " //Position");

        switch (Mode)
        {
            case "Screen":
                this.transform.position = position;
                break;
            case "Vr":
                break;
            case "Mobile":
                Camera.transform.position = position;
                break;
            case "Ar":
                Camera.transform.position = position;
                break;
        }
    }

    public void MoveToPosition(GameObject obj, Vector3 position, float timeToMove)
    {
        StartCoroutine(MoveToPosition_enum(this.gameObject, position, timeToMove));
    }

    IEnumerator MoveToPosition_enum(GameObject obj, Vector3 position, float timeToMove)
    {
        MovingPlayer = true;

        Vector3 currentPos = obj.transform.position;
        var t = 0f;
        while (t < 1)
        {
            // t advances by a fraction of timeToMove each frame, and Lerp clamps it, so the last
            // step lands exactly on the target. At 60 fps a 1.5 s move takes about 90 frames. A
            // timeToMove of 0 makes t infinite, so the rig jumps in one frame.
            t += Time.deltaTime / timeToMove;
            obj.transform.position = Vector3.Lerp(currentPos, position, t);
            yield return null;
        }

        MovingPlayer = false;
    }

    public void MovePlayer(Vector3 targetPosition)
    {
        StartCoroutine(MovePlayer_enum(targetPosition));
    }

    public IEnumerator MovePlayer_enum(Vector3 targetPosition)
    {
        yield return null;

        //Set new position 
        float a = 0.97f;

        //Offset
        Vector3 offset = new Vector3(0.2f, 0.2f, 0.2f);

        Vector3 playerPos = GenomeManager.Player.gameObject.transform.position;
        // Aims 97% of the way to the target after subtracting 0.2 on each axis. From the origin
        // toward (10, 0, 0), this gives (9.506, -0.194, -0.194).
        Vector3 targetPos = playerPos + a * ((targetPosition - playerPos) - offset);

        // Disables the rig's child named Controller so that key input cannot move the player
        // during the glide.
        CurrentObj.transform.Find("Controller").gameObject.SetActive(false);

        MoveToPosition(GenomeManager.Player.gameObject, targetPos, 1.5f);
        // MoveToPosition sets MovingPlayer before its first yield, so this wait cannot pass before
        // the move starts.
        yield return new WaitWhile(() => MovingPlayer);

        CurrentObj.transform.Find("Controller").gameObject.SetActive(true);
    }

    public Vector3 GetPosition()
    {
        // Vr mode and any unmatched mode fall back to this transform's position.
        Vector3 tempPosition = this.transform.position;

        //Get User Focus point position;

        if(Mode == "Screen")
        {
            tempPosition = this.transform.position;
        }
        else if(Mode == "Mobile")
        {
            tempPosition = MobileCam.transform.position;
        }
        else if (Mode == "Ar")
        {
            tempPosition = ArCam.transform.position;
        }

        return tempPosition;

    }


    /// <summary>
    /// ControllerScreen_GV calls this after changing its own lock, so this method only updates the
    /// flag and the UI.
    /// </summary>
    public void LockMovementUI(bool b)
    {
        LockMode = b;

        GenomeManager.MenuSystem.LockMovementUI(b);
    }

    public void LockMovement_Btn(bool b)
    {
        LockMode = b;

        GenomeManager.MenuSystem.LockMovementUI(b);

        if (Mode == "Screen")
        {
            ScreenController.GetComponent<ControllerScreen_GV>().SetLockMode(b);
        }
        else if(Mode == "Mobile")
        {
            if (b)
            {
                // In Mobile mode, locking shows the Interaction object and unlocking hides it.
                Interaction.SetActive(true);
            }
            else
            {
                Interaction.SetActive(false);
            }
        }


    }
}
