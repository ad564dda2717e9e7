/*
 * Moves the main camera along its view axis when the user pinches with two fingers. The step is
 * scaled by the genome scale and the player speed from GenomeManager, and nothing happens while
 * the player's LockMode is set.
 */
using UnityEngine;

public class CameraMovement_GV : MonoBehaviour
{
    public float movementSpeed = 0.01f;

    public float zoomOutMin = 1;
    public float zoomOutMax = 8;

    public GenomeManager_GV GenomeManager;
    public GameObject Player;
    public Camera camera;

    Vector3 touchStart;
    public float ScaleFactor = 0.01f;

    //Touch Positions
    [Header("Touch Positions")]
    public Vector2 touchZeroPos;
    public Vector2 touchOnePos;

    [Header("Touch Positions2")]
    public float difference;
    public float MoveIncrement;




    void Update()
    {
        // Player_GV sets this flag through LockMovementUI or LockMovement_Btn, so locking movement
        // also stops pinch zoom.
        if(GenomeManager.Player.LockMode)
        {
            return;
        }

        // pinch to zoom.
        if (Input.touchCount == 2)
        {
            // get current touch positions
            Touch tZero = Input.GetTouch(0);
            Touch tOne = Input.GetTouch(1);
            // get touch position from the previous frame
            Vector2 tZeroPrevious = tZero.position - tZero.deltaPosition;
            Vector2 tOnePrevious = tOne.position - tOne.deltaPosition;

            // These fields hold the previous-frame positions, not the current ones, and exist only
            // for inspection.
            touchZeroPos = tZeroPrevious;
            touchOnePos = tOnePrevious;


            float oldTouchDistance = Vector2.Distance(tZeroPrevious, tOnePrevious);
            float currentTouchDistance = Vector2.Distance(tZero.position, tOne.position);

            // get offset value
            difference = currentTouchDistance - oldTouchDistance;

            // Spreading the fingers gives a positive difference and pinching gives a negative one.
            // For example, a 20 px spread with GenomeScale 1, ScaleFactor 0.01 and Speed 1 gives
            // 0.2 units forward.
            MoveIncrement = difference * GenomeManager.ModelVisuals.GenomeScale * (ScaleFactor * GenomeManager.Player.Speed);

            zoom(MoveIncrement);
        }
    }


    void zoom(float increment)
    {
        // Translate defaults to the camera's own space, so forward is its viewing direction and a
        // negative increment backs away.
        Camera.main.transform.Translate(Vector3.forward * increment);
    }
}
