using UnityEngine;

//This is what the trace object will look like (based on raycast hits)
public class Probe {
	//This is where we store the game object that the probe has just hit.
	internal GameObject lastHit;
	
	//This is where the probe's last known 3D position is
	internal Vector3 lastPoint;
	
	//This is where the probe's last known normal (direction its pointing) is
	internal Vector3 lastNorm;
	
	//This is either TRUE or FALSE it'll tell if the probe hit anything or not
	internal bool lastShotHit;
	
	//This is the mask used to ignore other colliders
	private int mask;
	
	//This is where the raycast hit information is stored
	private RaycastHit hit;
	
	//This is the ray the probe is fired along
	private Ray ray;
	
	//This initializes the trace with a mask.
	public Probe(int layerMask) {
		// Layer bitmask passed to Physics.Raycast, so only colliders on those layers count in the
		// scene-wide test.
		mask = layerMask;
	}
	
	//This function allows us to fire the probe at something and checks with collision
	public bool Shoot(Vector3 start, Vector3 end) {
		//Initialize the ray
		ray.origin = start;
		// If start equals end, the direction is the zero vector and the distance below is 0.
		ray.direction = (end - start).normalized;
		
		//Get the distance between the objects
		float distance = (end - start).magnitude;
		
		//Fire the probe along the ray
		return Shoot(ray, distance);
	}
	
	//This function fires the probe along a ray, checking the last hit object first
	public bool Shoot(Ray r, float distance) {
		//Set the probe's ray to the new updated ray
		ray = r;
		// The previous object's collider is tried first. Collider.Raycast tests only that one
		// collider and ignores the mask.
		if(lastHit && lastHit.collider != null) {
			// On a hit here, lastHit stays the same object and the scene-wide raycast is skipped.
			if(lastHit.collider.Raycast(ray, out hit, distance)) {
				//Set lastShotHit equal to true (returning true)
				lastShotHit = true;
				
				//Set the last known point of the probe as a 3D world point
				lastPoint = hit.point;
	
				//Set the last known normal of the probe
				lastNorm = hit.normal;
				
				//Set the 'hit' to now be the gameObject that got hit
				lastHit = hit.collider.gameObject;
				return true;
			}
		}
		
		//Otherwise, if the last hit object wasn't hit again, we check to see if the normal raycast hits
		if(Physics.Raycast(ray, out hit, distance, mask)) {
			//Set lastShotHit equal to true (returning true)
			lastShotHit = true;
			
			//Set the last known point of the probe as a 3D world point
			lastPoint = hit.point;
			
			//Set the last known normal of the probe
			lastNorm = hit.normal;
			
			//Set the 'hit' to now be the gameObject that got hit
			lastHit = hit.collider.gameObject;
			return true;
		}
		
		//Set lastShotHit equal to false (returning false)
		lastShotHit = false;
		// On a miss, only lastShotHit is cleared; lastHit, lastPoint and lastNorm keep their
		// previous values.
		return false;
	}
}
