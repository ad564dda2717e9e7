/*
 * Turns a single-finger drag into orbit-style rotation: horizontal movement yaws this object, and
 * vertical movement pitches the camera within ±90 degrees. When NewMode is set, input is ignored
 * while the genome manager's interaction is disabled.
 */
using UnityEngine;

public class RotateCamera3 : MonoBehaviour
{
	public float rotSpeed = 0.5f;
    private float dir = -1;

    public Camera cam;
    private Touch initTouch = new Touch();
    private Vector3 origRot;
    private float rotX = 0f;
    private float rotY = 0f;
    public bool NewMode;

    public GenomeManager_GV GenomeManager;
    
    // Start is called before the first frame update
    void Start()
    {
        origRot = cam.transform.eulerAngles;
        rotX = origRot.x;
        rotY = origRot.y;
    }

    void FixedUpdate()
    {

        if (NewMode) {
            if (this.GenomeManager.Interaction.EnableInteraction == false) {
                return;
            }
        }


        if (Input.touchCount == 1)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    initTouch = touch;
                }

                else if (touch.phase == TouchPhase.Moved)
                {
                    float deltaX = Input.touches[0].deltaPosition.x;
                    float deltaY = Input.touches[0].deltaPosition.y;

                    //rotate object around y axis
                    Vector3 rot = transform.rotation.eulerAngles;
                    // At rotSpeed 0.5, a 10-pixel horizontal drag turns the object 5 degrees about
                    // the world up axis, and its pitch and roll are reset to 0.
                    rot.y += deltaX * rotSpeed;
                    transform.rotation = Quaternion.Euler(0f, rot.y, 0f);

                    //rotate camera around x axis
                    
                    Vector3 rot2 = cam.transform.rotation.eulerAngles;
                    rot2.x -= deltaY * rotSpeed;
                    // eulerAngles reports pitch from 0 to 360, so looking down is 0–90 and looking
                    // up is 270–360; each band is clamped separately, so 95 becomes 90 and 250
                    // becomes 270.
                    if (rot2.x < 180 && rot2.x > 0)
                        rot2.x = Mathf.Clamp(rot2.x, 0, 90);
                    else if (rot2.x < 360 && rot2.x > 180)
                        rot2.x = Mathf.Clamp(rot2.x, 270, 360);
                    // The camera takes the object's new yaw, so it stays aligned with the object
                    // as it turns.
                    cam.transform.rotation = Quaternion.Euler(rot2.x, rot.y, 0f);
                }

                else if (touch.phase == TouchPhase.Ended)
                {
                    initTouch = new Touch();
                }
            }
        }
    }
}
