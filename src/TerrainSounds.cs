/*
 * Holds the clips for one terrain type: single clips for rolling, grinds and slides, and arrays of
 * alternatives for impacts, power slides, falls and slaps.
 */
using UnityEngine;

/// <summary>
/// Terrain sounds.
/// </summary>
[AddComponentMenu("Audio/Terrain Sounds")]
public class TerrainSounds : MonoBehaviour {

	public TerrainType terrainType;

	public AudioClip roll;
	public AudioClip boardGrind;
	public AudioClip boardSlide;
	public AudioClip tailSlide;
	public AudioClip[] turnSweetener;
	public AudioClip[] deckLand;
	public AudioClip[] powerSlide;
	public AudioClip[] powerSlideLong;
	public AudioClip[] boardBailDeck;
	public AudioClip[] boardBounce;
	public AudioClip[] bodyfallHeavy;
	public AudioClip[] bodyfallLight;
	public AudioClip[] handslap;
}
