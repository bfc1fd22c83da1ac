/*
 * Holds only inspector data: a menu flag, music player objects and cue names. It has no methods.
 */
using UnityEngine;

public class PositionalMusicPlayer : MonoBehaviour {
	public bool isMenu = false;
	
	public GameObject [] musicPlayers;
	public string[] cue;
}
