/*
 * Transform helpers that project position, rotation and forward direction onto the horizontal
 * plane.
 */
using UnityEngine;
using UnityEngine.UI;

public static class Extensions
{
    // Horizontal
    public static Vector3 PosXZ(this Transform trans)
    {
        return new Vector3(trans.position.x, 0f, trans.position.z);
    }

    // Rotation
    public static Quaternion RotationXY(this Transform trans)
    {
        // Keeps pitch and yaw but drops roll.
        return Quaternion.Euler(trans.eulerAngles.x, trans.eulerAngles.y, 0f);
    }

    // Direction
    public static Vector3 ForwardXZ(this Transform trans)
    {
        // The flattened vector is not renormalised, so its length shrinks as the transform pitches
        // up or down.
        return new Vector3(trans.forward.x, 0f, trans.forward.z);
    }
}
