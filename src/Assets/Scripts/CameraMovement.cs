/*
 * Moves the player object along the camera's viewing direction while two fingers are on the
 * screen, driven by the first touch's drag and checked once per frame.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    public GameObject Player;
    public Camera camera;
    public float movementSpeed = 0.01f;

	void HandleMovement()
    {
        if (Input.touchCount == 2) {
            if (Input.GetTouch(0).phase == TouchPhase.Moved) {
                Vector2 touchDelta = Input.GetTouch(0).deltaPosition;
                print("touchDelta.y " + touchDelta.y);

                var originalPosition = this.Player.transform.position;
                // Both drag axes are scaled into one vector only to measure its length: a delta of
                // (30, 40) at speed 0.01 gives (0.3, 0, 0.4), with magnitude 0.5.
                var movingDirection = new Vector3(touchDelta.x * movementSpeed, 0, touchDelta.y * movementSpeed);

                var distance = movingDirection.magnitude;
                float directionFactor = 1;

                // Only the vertical drag sets the sign, so dragging up moves forward and down
                // moves back, while a sideways drag adds speed but never steers.
                if (touchDelta.y < 0) {
                    directionFactor = -1;
                }
                this.Player.transform.position += camera.transform.forward * directionFactor * distance * Time.deltaTime;
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        HandleMovement();
    }
}
