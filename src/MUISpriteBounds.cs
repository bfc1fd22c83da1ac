using UnityEngine;
[ExecuteInEditMode()]
[RequireComponent(typeof(BoxCollider))]
public class MUISpriteBounds : MonoBehaviour {
	[HideInInspector]public MUIImage muiimage=null;

	[HideInInspector]public BoxCollider boxCollider;
	public Transform overideImageObject=null;

	public float colliderScaleX=1.0f;
	public float colliderScaleY=1.0f;
	Vector3 oldSize=Vector3.zero;

	public void Start () {
		// The image comes from overideImageObject when it has a MUIImage, otherwise from the first
		// MUIImage on this object or its children.
		if (overideImageObject != null) {
			muiimage = (MUIImage)(overideImageObject.gameObject.GetComponent (typeof(MUIImage)));
			if (muiimage != null) {
				Debug.Log ("image w,h: " + muiimage.width + "," + muiimage.height);
			}
		}
		if (muiimage == null) {
			muiimage = (MUIImage)GetComponentInChildren (typeof(MUIImage));
			if (muiimage != null) {
				Debug.Log (muiimage.name+" w,h: " + muiimage.width + "," + muiimage.height);
			}
			if (muiimage == null) {
				GeneratedPlugin.DebugLogError("There should be a MUIImage!");
			}
		}

		if (boxCollider == null) {
			boxCollider = (BoxCollider)GetComponent (typeof(BoxCollider));
			if (boxCollider == null) {
				GeneratedPlugin.DebugLogError("There should be a BoxCollider!");
			}
		}
		// The collider is hidden from the Inspector while this component sizes it.
		boxCollider.hideFlags = HideFlags.HideInInspector;
		boxCollider.enabled = true;
	}
	public void Update () {
		// The collider matches the image size times the scale factors, with zero depth; a 200 by
		// 100 image with colliderScaleX 0.5 gives 100 by 100 by 0.
		Vector3 s=new Vector3 (muiimage.width * colliderScaleX, muiimage.height * colliderScaleY, 0.0f);
		// oldSize starts at zero, so the first non-zero size is always applied.
		if (s != oldSize) {
			boxCollider.size = s;
			oldSize=s;
		}
	}
	public void OnDestroy(){
		if (boxCollider != null) {
			// Makes the collider visible in the Inspector again once this component no longer
			// manages it.
			boxCollider.hideFlags = HideFlags.None;
		}
	}
}
