/*
 * Holds a position, scale and rotation as a ScriptableObject, and Clone makes a fresh instance
 * through CreateInstance and copies the three values into it.
 */
using UnityEngine;

[System.Serializable]
public class TSR : ScriptableObject
{
    public Vector3 Position;
    public Vector3 Scale;
    public Quaternion Rotation;

    public TSR()
    {
    }

    public TSR(Vector3 position, Vector3 scale, Quaternion rotation)
    {
        Position = position;
        Scale = scale;
        Rotation = rotation;
    }

    public TSR Clone()
    {
        TSR clone = ScriptableObject.CreateInstance<TSR>();
        clone.Position = Position;
        clone.Scale = Scale;
        clone.Rotation = Rotation;
        return clone;
    }
}
