using UnityEngine;

//Create a new 3D drawing area
public class DrawArea3D : DrawArea {
	/// <summary>
	/// Maps a point already scaled into the min..max box into world space.
	/// </summary>
	public Matrix4x4 matrix;
	
	//Allow us to put in the maximum and minimum world positions and the world matrix
	public DrawArea3D(Vector3 min, Vector3 max, Matrix4x4 matrix) : base(min, max) {
		// Example: canvas x 0..100, p.x 25, min.x 2, max.x 6 gives 2 + 0.25 * 4 = 3 before the
		// matrix. p.z is not normalised.
		this.matrix = matrix;
	}
	
	//Return the world-space point
	public override Vector3 Point(Vector3 p) {
		//Convert the canvas position into a world space position
		return matrix.MultiplyPoint3x4(Vector3.Scale(new Vector3((p.x - this.canvasMin.x) / (this.canvasMax.x - this.canvasMin.x), (p.y - this.canvasMin.y) / (this.canvasMax.y - this.canvasMin.y), p.z), max - min) + min);
	}
}
