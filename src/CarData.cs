/*
 * Holds the two bounding box sizes for a collidable car.
 */
using UnityEngine;

public class CarData : CollidableObject
{
    public Vector3 dimensions, closeDimensions;
}
