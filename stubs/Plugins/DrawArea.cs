// Stand-in for the line-drawing plug-in's drawing area: maps canvas points linearly into a box.
using UnityEngine;

public class DrawArea
{
	public Vector3 min, max;
	public Vector2 canvasMin = new Vector2(0, 0), canvasMax = new Vector2(100, 100);

	public DrawArea(Vector3 min, Vector3 max)
	{
		this.min = min;
		this.max = max;
	}

	/// <summary>Canvas x and y in canvasMin..canvasMax map onto min..max; z (0..1) maps onto min.z..max.z.</summary>
	public virtual Vector3 Point(Vector3 p)
	{
		return new Vector3(min.x + (p.x - canvasMin.x) / (canvasMax.x - canvasMin.x) * (max.x - min.x),
			min.y + (p.y - canvasMin.y) / (canvasMax.y - canvasMin.y) * (max.y - min.y),
			min.z + p.z * (max.z - min.z));
	}
}
