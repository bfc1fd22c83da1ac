/*
 * Spins about angle by speed each frame, unscaled by frame time.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public Vector3 angle;
    public float speed;

    void Update()
    {
        transform.RotateAround(angle, speed);
    }
}
