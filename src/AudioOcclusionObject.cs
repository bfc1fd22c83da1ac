using UnityEngine;

/// <summary>
/// Marks a sound emitter as occludable. While isOccluded is set, AmbOneShotManager plays its sounds
/// at volumePct of their volume through a low pass filter at lpfCutoff.
/// </summary>
[AddComponentMenu("Audio/Audio Occlusion Object")]
public class AudioOcclusionObject : MonoBehaviour
{
	public bool isOccluded = false;
	public float lpfCutoff = 22000f;
	public float volumePct = 1f;
}
