/*
 * Writes alpha j*16/255 into mip j of each cubemap face for mips 0 to 7, and animates _SpecPower
 * on testMat from 0 to 1, repeating every second.
 */
using UnityEngine;

public class RuntimeCubemapCreator : MonoBehaviour {

	public Cubemap cubeToConvert;
	
	public Material testMat;
	
	float time;
	
	void Awake(){
		for(int i = 0; i < 6; i++){
			for(int j = 0; j < 8; j++){
				Color[] c = cubeToConvert.GetPixels((CubemapFace)i, j);
				
				for(int k = 0; k < c.Length; k++){
					c[k].a = j * 16.0f/255.0f;
				}
				cubeToConvert.SetPixels(c, (CubemapFace)i, j);
			}
		}
		cubeToConvert.Apply(false);
	}
	
	void Update(){
		time += Time.deltaTime;
		if(time > 1){
			time = 0;
		}
		testMat.SetFloat("_SpecPower", time);
	}
}
