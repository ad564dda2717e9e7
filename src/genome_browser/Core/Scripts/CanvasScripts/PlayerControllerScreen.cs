/*
 * Keyboard-and-mouse fly camera for screen mode. Each frame it reloads the speed from the "Player
 * Speed" preference and toggles the lock on the lock key. While unlocked, it turns the player from
 * mouse motion and moves it with the arrow or WASD keys.
 */
using UnityEngine;

public class PlayerControllerScreen : MonoBehaviour {
    //Manager References
    [Header("Manager References")]
    public GameObject player;

    //player settings
    [Header("Settings / Camera Movement")]
    public KeyCode lockCameraKeyCode = KeyCode.Space;
    public string speedBoostKeyCode = "left shift";
    public float mainSpeed = 100.0f; //regular speed
    public float shiftAdd = 2f;
    public float maxShift = 500.0f;

    //bool to lock camera
    public bool lockedMode = false;

    //player settings
    [Header("Settings / Camera Rotation")]
    public float speedH = 4.0f; //sets rotation speed of the horizontal axis
    public float speedV = 4.0f; //sets rotation speed of the vertical axis
    public float yaw = 0.0f; //angle of the Y axis of the camera
    public float pitch = 0.0f; //angle of the X axis of the camera

    void Start() {
    }
    void Update() {
        SetPlayerSpeed();
        SetLockMode();
        if (!lockedMode) {
            SetCameraRotation();
        }

        if (!lockedMode) {
            Vector3 p = GetMovementDirection();

            if (Input.GetKey(speedBoostKeyCode)) {
                // Holding the boost key multiplies the speed by 5, so speed 100 at 0.016 s per
                // frame moves 8 units instead of 1.6.
                p *= mainSpeed * 5;
            } else {
                p *= mainSpeed;
            }

            p *= Time.deltaTime;
            player.transform.Translate(p);
        }
    }

    void SetPlayerSpeed() {
        // PlayerPrefs.GetInt returns 0 when the key is missing, and the player then does not move.
        mainSpeed = PlayerPrefs.GetInt("Player Speed");
    }

    void SetLockMode() {
        if (Input.GetKeyDown(lockCameraKeyCode)) {
            ToggleLockMode();
            GenomeManager.Instance.GV_MainMenu.SetLockScreenIcon(lockedMode);
        }
    }

    public void ToggleLockMode() {
        lockedMode = !lockedMode;
    }

    void SetCameraRotation() {
        // Yaw and pitch add up mouse deltas with no limit and replace the player's whole rotation,
        // with roll fixed at 0.
        yaw += speedH * Input.GetAxis("Mouse X");
        pitch -= speedV * Input.GetAxis("Mouse Y");
        player.transform.eulerAngles = new Vector3(pitch, yaw, 0.0f);
    }

    private Vector3 GetMovementDirection() {
        // Opposite keys cancel, and diagonals are not normalised, so W plus D gives a length of
        // about 1.41.
        Vector3 p;
        p = new Vector3();

        if (Input.GetKey("up") || Input.GetKey("w")) {
            p += Vector3.forward;
        }

        if (Input.GetKey("down") || Input.GetKey("s")) {
            p += Vector3.back;
        }

        if (Input.GetKey("left") || Input.GetKey("a")) {
            p += Vector3.left;
        }

        if (Input.GetKey("right") || Input.GetKey("d")) {
            p += Vector3.right;
        }

        return p;
    }

}
