using UnityEngine;

/// <summary>
/// Just shows the attenuation curve for a 3D audio source for debug purposes. Attach it to a gameObject with the audio source 
/// you want to test.
/// </summary>

[AddComponentMenu("Audio/Show Attenuation Falloff")]
public class ShowAttenuationFalloff : MonoBehaviour
{
    public bool showAttenuation = true;

	void  OnDrawGizmos (){
		if (showAttenuation)
        {
			Gizmos.color = Color.gray;
			// Gray sphere: inside minDistance the source plays at full volume.
			Gizmos.DrawWireSphere (this.gameObject.transform.position, this.audio.minDistance);
			Gizmos.color = Color.yellow;
            // Yellow sphere: beyond maxDistance the volume stops falling off.
            Gizmos.DrawWireSphere(this.gameObject.transform.position, this.audio.maxDistance);
		}
	}
}
