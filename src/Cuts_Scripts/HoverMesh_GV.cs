/*
 * Stores the base pair range and the hovered world point of one hover mesh: Setup and
 * SetInteractionPoint only copy their arguments into public fields, and HoverType is a plain label
 * string.
 */
using UnityEngine;

public class HoverMesh_GV : MonoBehaviour
{
    [Header("Hover Type (Hover / SearchPosition)")]
    public string HoverType = "Hover";

    [Header("Base pair start / end")]
    public int BasePair_StartPosition;
    public int BasePair_EndPosition;

    [Header("Point of the model that was hovered")]
    public Vector3 InteractionPoint;

    public void Setup(int bpStart, int bpEnd)
    {
        BasePair_StartPosition = bpStart;
        BasePair_EndPosition = bpEnd;
    }

    public void SetInteractionPoint(Vector3 position)
    {
        InteractionPoint = position;
    }
}
