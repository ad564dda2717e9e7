// Stand-in of the project's AR camera rig (ARManager and PlaceObjectsOnPlane on the AR Foundation session objects), written for this project.
// There is no AR device here: the AR camera switch keeps its state, and a touch places the marker on the floor plane (y = 0),
// as AR Foundation's raycast against a detected plane would.
using UnityEngine;

public class ARManager : MonoBehaviour
{
    [Header("AR Session")]
    public PlaceObjectsOnPlane PlaceObjectsOnPlane;

    [Header("AR Camera")]
    public bool ArCameraEnabled = true;

    public void DisableArCamera()
    {
        ArCameraEnabled = false;
    }

    public void EnableArCamera()
    {
        ArCameraEnabled = true;
    }
}

public class PlaceObjectsOnPlane : MonoBehaviour
{
    public bool markerPlaced;

    void Update()
    {
        if (markerPlaced || Input.touchCount == 0 || Input.GetTouch(0).phase != TouchPhase.Began || Camera.main == null)
            return;
        Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
        if (ray.direction.y >= 0f)
            return;
        transform.position = ray.origin + ray.direction * (-ray.origin.y / ray.direction.y);
        markerPlaced = true;
    }
}
