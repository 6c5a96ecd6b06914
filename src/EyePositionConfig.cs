/*
 * Collects this object's direct children, in hierarchy order, as eye positions, and draws each one
 * as a small white sphere gizmo.
 */
using System.Collections.Generic;
using UnityEngine;

public class EyePositionConfig : MonoBehaviour
{
    [System.NonSerialized]
    public List<Transform> eyePositions;

    public void Config()
    {
        Transform myTransform = transform;
        eyePositions = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            eyePositions.Add(transform.GetChild(i));
        }
    }

    private void OnDrawGizmos()
    {
        // The list is not serialized, so it is rebuilt here whenever it is missing.
        if (eyePositions == null)
        {
            Config();
        }

        Gizmos.color = Color.white;
        foreach (Transform eye in eyePositions)
        {
            Gizmos.DrawSphere(eye.position, 0.1f);
        }
    }
}
