/*
 * On Awake, sets this object's renderer material to the configured render queue.
 */
using UnityEngine;

public class MaterialSorter : MonoBehaviour
{
	public int renderQueue = 3001;
	void Awake(){
		Renderer r = (Renderer)GetComponent(typeof(Renderer));
		r.material.renderQueue = renderQueue;

	}
}
