using UnityEngine;


//a local asset which you can create from the UI System menu to store
[System.Serializable]
public class MUITextureAsset : ScriptableObject {

	[HideInInspector]
	public Texture2D texture;


	[HideInInspector]
	public bool isUsingAtlas;
	[HideInInspector]
	public MUIAtlasData atlasData;
	//all units are in pixels:
	public int scale9GridBorderLeft = 0;
	public int scale9GridBorderRight = 0;
	public int scale9GridBorderTop = 0;
	public int scale9GridBorderBottom = 0;
	public bool useOpaqueShader;
	public bool scale9GridHideCenter;
	
	public Rect GetTexCoord() {
		
		if (isUsingAtlas && atlasData != null) {
			// Atlas rects are looked up by this asset's own name, so renaming the asset breaks the
			// lookup.
			Rect texCoord = atlasData.GetTexCoord (name);

			//convert to bottom left origin:
			texCoord.y = texture.height - texCoord.y - texCoord.height;


			// Normalise to 0..1 UV space, e.g. a 64x32 region at (128, 0) on a 512x256 sheet with
			// top-left origin becomes y = 224, giving (0.25, 0.875, 0.125, 0.125).
			texCoord = new Rect(texCoord.x / texture.width, 
			                             texCoord.y / texture.height,
			                            texCoord.width / texture.width,
			                             texCoord.height/ texture.height);
			return texCoord;
		}
		// Without an atlas the whole texture is used.
		return new Rect(0, 0, 1, 1);
		
	}
	

}
