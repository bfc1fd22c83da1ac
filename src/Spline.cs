/*
 * Keeps spline nodes in the transform's local space so they follow the object when it moves:
 * setters convert world positions in, and the Nodes and InterpolatedPoints getters return
 * world-space copies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Spline : MonoBehaviour
{
    public enum SplineType
    {
        Linear,
        CatmullRom,
        Bezier,
    }

    [SerializeField]
    private List<Vector3> nodes = new List<Vector3>();

    [SerializeField]
    private Vector3[] interpolatedPoints;
    public Vector3[] InterpolatedPoints {
        get {
            if (interpolatedPoints != null)
            {
                var rtn = new Vector3[interpolatedPoints.Length];
                for (int ii = 0; ii < rtn.Length; ++ii)
                {
                    rtn[ii] = transform.TransformPoint(interpolatedPoints[ii]);
                }
                return rtn;
            }
            return null;
        }
        // The setter stores points unconverted, so the getter treats them as local coordinates.
        set { this.interpolatedPoints = value; }
    }

    public SplineType Type;
    public int NumSlices;
    public bool Loop;

    public Vector3[] Nodes
    {
        get
        {
            Vector3[] vectors = new Vector3[nodes.Count];
            for (int i = 0; i < vectors.Length; i++)
            {
                vectors[i] = transform.TransformPoint(nodes[i]);
            }
            return vectors;
        }
    }

    public void AddNode(Vector3 node)
    {
        nodes.Add(transform.InverseTransformPoint(node));
    }

    public void ClearNodes()
    {
        nodes.Clear();
    }

    /// <summary>
    /// An index outside the list throws ArgumentOutOfRangeException, as with RemoveNodeAtIndex.
    /// </summary>
    public void UpdateNode(int index, Vector3 newPosition)
    {
        nodes[index] = transform.InverseTransformPoint(newPosition);
    }

    public void RemoveNodeAtIndex(int index)
    {
        nodes.RemoveAt(index);
    }

    void OnDrawGizmos()
    {
        // Unity looks up the icon file by name in the project's Gizmos folder.
        Gizmos.DrawIcon(transform.position, "SplineIcon.tif");
    }
}
