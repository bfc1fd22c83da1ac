/*
 * Builds a 512x512 Alpha8 texture in which each mip level holds one flat value, then publishes it
 * to all shaders as _FILTER_WIDTH_TEX and keeps it alive across level loads.
 */
using UnityEngine;

public class CreateFilterWidthTexture {
	
	/**
	 * 
	 * You need to call this in an object's Start() so that it only happens ONCE!
	 * 
	 * */
	public static Texture2D CreateTexture(){
		int mipLevels = 10;
		// Subtraction binds tighter than the shift, so this is 1 << 9 = 512, giving ten mips from
		// 512 down to 1.
		int largestMipSize = 1 << mipLevels -1;
		Texture2D filterTex = new Texture2D(largestMipSize, largestMipSize, TextureFormat.Alpha8, true);
		
		int i;
		for(i = 0; i < mipLevels; i++){
			Color[] c = filterTex.GetPixels(i);
			int reverseLevel = mipLevels - 1 - i;
			float value = 16.0f * reverseLevel / 255.0f;
			GeneratedPlugin.DebugLog("setting level " + i + " " + value);
			for(int j = 0; j < c.Length; j++){
				c[j] = new Color(value, value, value, value);
			}
			filterTex.SetPixels(c, i);
		}
		filterTex.filterMode = FilterMode.Trilinear;
		filterTex.Apply(false);
		
		for(i = 0; i < mipLevels; i++){
			Color[] c = filterTex.GetPixels(i);
			GeneratedPlugin.DebugLog("level " + i + " " + c[0]);
		}
		Object.DontDestroyOnLoad(filterTex);
		
		Shader.SetGlobalTexture("_FILTER_WIDTH_TEX", filterTex);
		return filterTex;
	}
}
