// Stand-in for the Unity engine: mesh data held in memory, with bounds computed from the vertices.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Keeps mesh arrays in memory; bounds change only through RecalculateBounds or Clear, whereas
	/// Unity also recalculates them when triangles are assigned.
	/// </summary>
	public class Mesh : Object
	{
		// The arrays are copied in and out, as Unity does.
		Vector3[] verts = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		Color[] cols = new Color[0];
		int[] tris = new int[0];

		public Bounds bounds { get; set; }

		public Vector3[] vertices
		{
			get { return (Vector3[])verts.Clone(); }
			set { verts = (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])uvs.Clone(); }
			set { uvs = (Vector2[])value.Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])cols.Clone(); }
			set { cols = (Color[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])tris.Clone(); }
			set { tris = (int[])value.Clone(); }
		}

		public void Clear()
		{
			verts = new Vector3[0];
			uvs = new Vector2[0];
			cols = new Color[0];
			tris = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (verts.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 min = verts[0], max = verts[0];
			foreach (Vector3 v in verts)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}
	}
}
