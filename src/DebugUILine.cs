/*
 * Component with an empty gizmo hook and a shared four-corner Vector3 buffer.
 */
using UnityEngine;

public class DebugUILine : MonoBehaviour
{
    private static Vector3[] fourCorners = new Vector3[4];

    private void OnDrawGizmos()
    {
    }
}
