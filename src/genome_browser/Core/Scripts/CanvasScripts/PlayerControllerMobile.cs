/*
 * Drives the mobile camera each frame from on-screen controls. The joystick rotates the camera,
 * and two held buttons, tracked by UiButtonMobile, move it forward or back along its own axis.
 */
using UnityEngine;

public class PlayerControllerMobile : MonoBehaviour {
    //Manager References
    [Header("Manager References")]
    public GameObject cam;

    //player settings
    [Header("Settings / Camera Rotation")]
    public float rotationSpeed = 0.01f;

    //player settings
    [Header("Settings / Camera Movement")]
    public float movementSpeed = 100f;

    //Settings / Button References
    [Header("Settings / Button References")]
    public VariableJoystick joystickControl_btn;
    public GameObject moveForward_btn;
    public GameObject moveBackward_btn;

    void Update() {
        HandleCameraRotation();
        HandleCameraMovement();
    }

    void HandleCameraRotation() {
        cam.transform.LookAt(cam.transform);
        // Each frame the camera turns by the joystick value times rotationSpeed degrees; this
        // amount is not scaled by Time.deltaTime.
        cam.transform.Rotate(Vector3.up, joystickControl_btn.Horizontal * rotationSpeed);
        cam.transform.Rotate(Vector3.left, joystickControl_btn.Vertical * rotationSpeed);
    }

    public void HandleCameraMovement() {
        // Both buttons can be held at once, and the two moves then cancel out.
        if (moveForward_btn.GetComponent<UiButtonMobile>().buttonPressed) {
            HandleCameraMovementForward();
        }

        if (moveBackward_btn.GetComponent<UiButtonMobile>().buttonPressed) {
            HandleCameraMovementBackward();
        }
    }

    public void HandleCameraMovementForward() {
        Vector3 movementVector = Vector3.zero;
        movementVector += Vector3.forward;
        // The distance per frame is movementSpeed times deltaTime, so 100 x 0.02 s = 2 units,
        // applied in the camera's local space.
        movementVector *= movementSpeed;
        movementVector *= Time.deltaTime;
        cam.transform.Translate(movementVector);
    }

    public void HandleCameraMovementBackward() {
        Vector3 movementVector = Vector3.zero;
        movementVector += Vector3.back;
        movementVector *= movementSpeed;
        movementVector *= Time.deltaTime;
        cam.transform.Translate(movementVector);
    }

}
