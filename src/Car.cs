/*
 * Moves a steamroller along its track as a function of elapsed world time and can jump it to a
 * fixed gap behind the player. Other cars only draw their two bounding boxes as gizmos.
 */
using UnityEngine;
using System;

public class Car : MonoBehaviour
{
	internal float track;
	internal float speed;
	internal float acceleration;
	internal float startDistance;

	internal float steamrollerDist;

	public float rpdistance;
    public Vector3 dimensions, closeDimensions;

    public AudioClip horn;

	internal bool isSteamroller;

	/// <summary>
	/// Set by a teleport so that the same frame's Update skips repositioning; every Update clears
	/// it.
	/// </summary>
	private bool justTeleported = false;

	private float pauseTime = 3.0f;

	public float steamrollerBoostOffset = 10.0f;

	// Gets and sets in World
	internal float stopTime = -1;

	// Update is called once per frame
	void Update()
	{
		if (isSteamroller && World.instance != null && World.instance.player != null &&
		    !World.instance.player.crashed && !justTeleported)
		{
			SetPosition();
		}
		justTeleported = false;
	}
	
	public void SetPosition()
	{
		float t = World.instance.GetCurrentTime();
		t -= pauseTime;
		t = Math.Max(t, 0);
		// Distance grows once the pause ends; with pauseTime 3 at world time 5, t is 2, so speed
		// 10 and acceleration 1 add 20 + 4 to the base.
		rpdistance = steamrollerDist + startDistance + speed * t + acceleration * t * t;
		transform.position = World.instance.GetPosition(track, 0, rpdistance);
	}
	
	public void TeleportSteamrollerToPlayer()
	{
		if (isSteamroller && World.instance != null && World.instance.player != null)
		{
			float t = Math.Max(World.instance.GetCurrentTime() - pauseTime, 0);
			float mydist = startDistance + speed * t + acceleration * t * t;
			float desiredDistance = World.instance.player.rpdistance - steamrollerBoostOffset;
			// Stores the offset that makes SetPosition land exactly steamrollerBoostOffset behind
			// the player, e.g. 490 for a player at 500 with an offset of 10, and later frames keep
			// that offset.
			steamrollerDist = (desiredDistance - mydist);
			SetPosition();
			justTeleported = true;
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawWireCube(transform.position, dimensions);
		Gizmos.DrawWireCube(transform.position, closeDimensions);
	}
}
