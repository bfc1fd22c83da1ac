/*
 * Inspector data only: a terrain type, a pitch and a multiplier per trick kind, with no behaviour
 * of its own.
 */
using UnityEngine;

/// <summary>
/// Terrain type collider.
/// </summary>
[AddComponentMenu("Audio/Terrain Type Collider")]
public class TerrainTypeCollider : MonoBehaviour {

	public TerrainType terrainType;
	public float trickFromToMultiplier = 0.0f;
	public float trickOverMultiplier = 0.0f;
	public float terrainPitch = 1.0f;
	
	public float trickVertMultiplier = 1.0f;
	public float trickManualMultiplier = 1.0f;
	public float trickGrindMultiplier = 1.0f;
}
