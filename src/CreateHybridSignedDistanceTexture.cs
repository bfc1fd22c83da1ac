using UnityEngine;

public class CreateHybridSignedDistanceTexture : MonoBehaviour {

	public Texture2D signedDistanceTexture;
	
	public Texture2D normalMippedTexture;
	
	internal Texture2D controlTex;

	// Use this for initialization
	void Start () {
		//Make sure the 2 textures are the same width/height.
		if(signedDistanceTexture.width != normalMippedTexture.width){
			GeneratedPlugin.DebugLogError("width needs to be the same");
			this.enabled = false;
		}
		if(signedDistanceTexture.height != normalMippedTexture.height){
			GeneratedPlugin.DebugLogError("height needs to be the same");
			this.enabled = false;
		}
		if(!this.enabled){
			return;
		}
		
		//Copy the mip0 of the signedDistanceTexture to the normalMippedTexture@mip0.  This just makes the logic in GetHybridDF easier (mip 0 is always going to use the SDF where as a higher level might use the original texture.)
		normalMippedTexture.SetPixels(signedDistanceTexture.GetPixels(0), 0);
		normalMippedTexture.Apply(false);
		
		//Create the control texture to show where we want to use the SDF
		controlTex = new Texture2D(signedDistanceTexture.width, signedDistanceTexture.height, TextureFormat.Alpha8, true);
		Color c0 = new Color(1, 1, 1, 1);
		Color c1 = new Color(0, 0, 0, 0);
		Color[] c = null;
		// Mip 0 is fully opaque to select the SDF, and every other mip level is zero.
		for(int i = 0; i < controlTex.mipmapCount; i++){
			c = controlTex.GetPixels(i);
			for(int j = 0; j < c.Length; j++){
				if(i == 0){
					c[j] = c0;
				}else{
					c[j] = c1;
				}
			}
			controlTex.SetPixels(c, i);
		}
		// Apply(false) keeps the custom mip levels.
		controlTex.Apply(false);
		controlTex.filterMode = FilterMode.Trilinear;
		
		renderer.material.SetTexture("_MainTex", normalMippedTexture);
		renderer.material.SetTexture("_ControlTex", controlTex);
	}
	
	// Update is called once per frame
	void Update () {
		// Spins 1 degree per frame about Y, so the speed depends on frame rate.
		transform.Rotate(new Vector3(0, 1, 0));
	}
}
