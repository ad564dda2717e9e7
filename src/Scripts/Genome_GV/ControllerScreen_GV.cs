/*
 * Drives keyboard-and-mouse control of the screen player each frame. Mouse motion accumulates yaw
 * and pitch onto the player transform, and arrow or WASD keys translate it at a speed built from
 * SpeedMain, WorldScale, SpeedMultiplier and an optional boost. The lock key toggles LockMode,
 * which freezes both, and the new state is passed to Player_GV for the UI. Setup is called through
 * Player_GV.SetWorldScale and seeds both WorldScale and SpeedMain from the genome scale.
 */
using UnityEngine;

public class ControllerScreen_GV : MonoBehaviour
{
    [Header("Manager References")]
    public Player_GV Player;

    [Header("Lock mode")]
    public KeyCode LockMovementKeycode = KeyCode.Space;
    public bool LockMode = false;

    [Header("Speed settings")]
    public KeyCode SpeedBoostKeycode = KeyCode.LeftShift;
    public string SpeedBoostKeycode_txt = "left shift";
    public float SpeedMain = 100f;
    public float SpeedBoost = 5f;
    public float SpeedTotal = 100f;
    public float SpeedMultiplier = 0.5f;
    public float WorldScale = 1f;

    [Header("Rotation settings")]
    public float SpeedHorizontal = 4f;
    public float SpeedVertical = 4f;
    public float RotationX;
    public float RotationY;

    [Header("Boost enabled (Debug)")]
    public bool BoostEnabled;

    //Speed Section !! ==============================================
    public void SetUserSpeed(float speed)
    {
        SpeedMain = speed;
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // When Interaction_GV has interaction disabled, lock toggling, rotation and movement are
        // all skipped for the frame.
        if (!Player.GenomeManager.Interaction.EnableInteraction)
        {
            return;
        }

        // Toggling runs before the checks below, so a lock pressed this frame already stops
        // rotation and movement.
        SetLockMode();

        //Disable key actions
        if (!LockMode)
        {
            SetCameraRotation();
        }

        //Disable key actions
        if (!LockMode)
        {
            Vector3 direction = GetMovementDirection();

            // The boost key is read through its text name in SpeedBoostKeycode_txt.
            if (Input.GetKey(SpeedBoostKeycode_txt))
            {
                BoostEnabled = true;
                // With SpeedMain 100, WorldScale 1 and SpeedMultiplier 0.5, this gives 250 per
                // second when boosted and 50 when not.
                SpeedTotal = SpeedMain * SpeedBoost * WorldScale * SpeedMultiplier;

                direction *= SpeedTotal;
            }
            else
            {
                BoostEnabled = false;
                SpeedTotal = SpeedMain * WorldScale * SpeedMultiplier;

                direction *= SpeedTotal;
            }

            // Multiplying by deltaTime turns SpeedTotal into a per-second rate. Translate works in
            // the player's local space, so W follows the player's facing.
            direction *= Time.deltaTime;
            this.Player.transform.Translate(direction);
        }


    }

    public void Setup()
    {
        WorldScale = this.Player.GenomeManager.GetGenomeScale();

        //World Scale
        SpeedMain = WorldScale;
    }

    void SetLockMode()
    {
        if (Input.GetKeyDown(LockMovementKeycode))
        {
            SetLockMode(!LockMode);
            // Player_GV mirrors the new state in its own LockMode and in the menu UI.
            this.Player.LockMovementUI(LockMode);
        }
    }

    public void SetLockMode(bool b)
    {
        LockMode = b;
    }

    void SetPlayerSpeed(float speed = 100f)
    {
        SpeedMain = speed;
    }

    //Camera Rotate Section !! ==============================================
    void SetCameraRotation()
    {
        float tempCameraRotationX = Input.GetAxis("Mouse Y") * SpeedVertical;
        float tempCameraRotationY = Input.GetAxis("Mouse X") * SpeedHorizontal;

        // only change rotation if player is actually moving the rotation around
        if (tempCameraRotationX != 0f || tempCameraRotationY != 0f)
        {
            // Rotation is accumulated in these fields rather than read back from the transform. X
            // is negated so that moving the mouse up tilts the view up.
            RotationX += tempCameraRotationX;
            RotationY += tempCameraRotationY;

            this.Player.transform.localRotation = Quaternion.Euler(-RotationX, RotationY, 0f);

            LogSystem.Instance.Log("<b>[ControllerScreen_GV][SetCameraRotation]: </b>" + Player.transform.localRotation);
        }
    }




    Vector3 GetMovementDirection()
    {
        Vector3 direction;
        direction = new Vector3();

        // Keys add unit vectors without normalising. Opposite keys cancel to zero, and two
        // perpendicular keys give a length of about 1.41.
        if (Input.GetKey("up") || Input.GetKey("w"))
        {
            print("up : ");
            direction += Vector3.forward;
            LogSystem.Instance.Log("<b>[ControllerScreen_GV][GetMovementDirection]: </b> Keyboard Input UP");
        }

        if (Input.GetKey("down") || Input.GetKey("s"))
        {
            direction += Vector3.back;
            LogSystem.Instance.Log("<b>[ControllerScreen_GV][GetMovementDirection]: </b> Keyboard Input DOWN");
        }

        if (Input.GetKey("left") || Input.GetKey("a"))
        {
            direction += Vector3.left;
            LogSystem.Instance.Log("<b>[ControllerScreen_GV][GetMovementDirection]: </b> Keyboard Input LEFT");
        }

        if (Input.GetKey("right") || Input.GetKey("d"))
        {
            direction += Vector3.right;
            LogSystem.Instance.Log("<b>[ControllerScreen_GV][GetMovementDirection]: </b> Keyboard Input RIGHT");
        }

        return direction;
    }
}
