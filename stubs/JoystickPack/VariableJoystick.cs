// Stand-in of the Joystick Pack asset's VariableJoystick, written for this project.
// No finger drags it here, so its input stays where it is (zero) and the axes read it.
using UnityEngine;

public class VariableJoystick : MonoBehaviour
{
    [SerializeField] Vector2 input;

    public float Horizontal => input.x;

    public float Vertical => input.y;
}
