/*
 * Shows button-prompt icons under the up, down and back indicator transforms while this slider is
 * in use, and removes them afterwards. Activate hides the screen manager's shared up/down
 * indicator if it is showing, places pooled icon instances under each assigned indicator, and sets
 * the back label. Deactivate returns those instances to the pool and can show the shared indicator
 * again.
 */
using UnityEngine;

public class QuaveRexSlider : MonoBehaviour {

	public Transform upIndicator;
	public Transform downIndicator;
	public Transform backIndicator;
	public BitmapTextRenderer backText;
	
	Transform downPrefab;
	Transform upPrefab;
	Transform backPrefab;
	
	GameObject upInstance;
	GameObject downInstance;
	GameObject backInstance;
	
	/// <summary>
	/// Set only when Activate hid the shared up/down indicator, so Deactivate re-shows it only in
	/// that case.
	/// </summary>
	bool updi_was_active;
	
	void Start() {
	}
	
	void Update() {
	
	}

	public void Activate() {
		// Without a connected device, the method returns early unless editor testing is on, and
		// backText stays unchanged.
		if ( Progression.StaticLorlaLioDevice == null || !Progression.StaticLorlaLioDevice.isConnected() )
			if ( !QuaveRexScreenManager.editorTesting )
				return;
		
		if ( QuaveRexScreenManager.instance.upDownIndicator.gameObject.active ) {
			updi_was_active = true;
			Util.SetActiveRecursivelyWithoutLeakingMemory( QuaveRexScreenManager.instance.upDownIndicator.gameObject, false );
		}

		if ( upIndicator != null ) {
			upPrefab = AssetManager.instance.GetAsset<Transform>( "BGButtonX" );
			upInstance = Pool.Instantiate( upPrefab, Vector3.zero, Quaternion.identity ).gameObject;
			upInstance.transform.parent = upIndicator;
			// Parenting first and then zeroing localPosition centres the icon on its indicator.
			upInstance.transform.localPosition = Vector3.zero;
			upInstance.layer = gameObject.layer;
		}
		if ( downIndicator != null ) {
			downPrefab = AssetManager.instance.GetAsset<Transform>( "BGButtonY" );
			downInstance = Pool.Instantiate( downPrefab, Vector3.zero, Quaternion.identity ).gameObject;
			downInstance.transform.parent = downIndicator;
			downInstance.transform.localPosition = Vector3.zero;
			downInstance.layer = gameObject.layer;
		}
		if ( backIndicator != null ) {
			backPrefab = AssetManager.instance.GetAsset<Transform>( "BGButtonB" );
			backInstance = Pool.Instantiate( backPrefab, Vector3.zero, Quaternion.identity ).gameObject;
			backInstance.transform.parent = backIndicator;
			backInstance.transform.localPosition = Vector3.zero;
			backInstance.layer = gameObject.layer;
		}
		
		backText.text = "DONE";
	}

	public void Deactivate() {
		if ( upInstance != null ) {
			// Each instance goes back to the pool with the prefab it was created from.
			Pool.Destroy( upInstance, upPrefab );
			upInstance = null;
		}
		if ( downInstance != null ) {
			Pool.Destroy( downInstance, downPrefab );
			downInstance = null;
		}
		if ( backInstance != null ) {
			Pool.Destroy( backInstance, backPrefab );
			backInstance = null;
		}
		if ( updi_was_active && BGUser.GojiPlayVersion() == 1 )
			Util.SetActiveRecursivelyWithoutLeakingMemory( QuaveRexScreenManager.instance.upDownIndicator.gameObject, true );
		// Cleared here so a later Deactivate without a new Activate leaves the shared indicator
		// alone.
		updi_was_active = false;
		
		backText.text = string.Empty;
	}
}
