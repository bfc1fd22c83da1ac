/*
 * Handles coins and powerups that the world places, magnetizes and despawns through the
 * CollidableObject overrides. Once an item is hit, Update calls Hit, which scores coins and mega
 * diamonds and destroys them at once, or makes a powerup the player's current one with an expiry
 * time. A held powerup shrinks and blinks ever faster until it runs out, or expires early on a
 * crash or finish. Expire then clears it from the player and returns it to Pool. OnEnable clears
 * all state, because pooled objects are reused.
 */
using UnityEngine;

public class Collectable : CollidableObject
{
    public float radius, magnetRadius;
    public Bike.Powerup powerup;
    public float duration;
	public float volume = 1f;

    public AudioClip soundEffect;

	// Gets and sets in World
	internal float track, startDistance, acceleration;
	/// <summary>
	/// magnetHit is set from outside and makes Update pull the item toward the bike each frame.
	/// </summary>
	internal bool hit, collected, magnetHit, isStatic = false;
	/// <summary>
	/// A value of -1 marks an unset timer: time is when the magnet pull began, experationTime is
	/// when a held powerup runs out, blink is when it next hides, and blinkDuration is when it
	/// reappears.
	/// </summary>
	private float time = -1f;
	private float originalDistance;
	private float blink = -1f;
	private float blinkDuration = -1f;
	private float experationTime = -1f;
	private bool soundPlaying;

	private static Transform collectables = null;

	void Start()
	{
		// To decrease the amount of FindGameObject calls
		if (collectables == null)
			collectables = GameObject.Find("Collectables").transform;
	}

	// Update is called once per frame
	void Update()
    {
		if (magnetHit)
		{
            Lerp();
		}
		if (hit)
		{
			// No expiry yet means the hit has not been applied; coins are destroyed inside Hit, so
			// only powerups reach the later branches.
			if (experationTime < 0)
			{
				Hit();
			}
			// Prevent collecting it again
			else if (Time.time >= experationTime 
				|| World.instance.player.crashed || World.instance.player.finished)
            {
				Expire();
			}
			else
			{
				// Blink cycle: visible at quarter size for one eighth of the remaining time, then
				// hidden for the smaller of 0.5 s and 2.5 percent of it; with 8 s left that is 1 s
				// shown and 0.2 s hidden, and the intervals shrink toward expiry.
				if (blink < 0)
				{
					blink = Time.time + (experationTime - Time.time) * 0.125f;
					transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
				}
				else if (Time.time >= blink)
				{
					transform.localScale = new Vector3(0, 0, 0);
					if (blinkDuration < 0)
					{
						float halfSecondEnd = Time.time + 0.5f;
						float fractionEnd = Time.time + (experationTime - Time.time) * 0.025f;
						blinkDuration = halfSecondEnd < fractionEnd ? halfSecondEnd : fractionEnd;
					}
					if (Time.time >= blinkDuration)
					{
						blink = -1;
						blinkDuration = - 1;
					}
				}
			}
		}
	}

	void Expire()
	{
		// Clears the player only if this item is still its current powerup, so an item that
		// expires late cannot erase a newer one.
		if (World.instance.player.currentPowerup == this)
		{
			World.instance.player.powerup = Bike.Powerup.None;
			World.instance.player.currentPowerup = null;
		}
		hit = false;
		Pool.Destroy(gameObject);
    }

    internal void Hit()
	{
		Hit(true);
	}

	/// <summary>
	/// With update_analytics false the switch is skipped, and every kind, coins included, takes the
	/// activation steps at the end.
	/// </summary>
	internal void Hit(bool update_analytics)
	{
		hit = true;
		collected = true;
		
		// MUISounds plays the clip when present; otherwise a one-shot at the camera plays once per
		// spawn, guarded by soundPlaying.
		if(soundEffect != null)
		{
			if(MUISounds.instance != null)
			{
				MUISounds.instance.PlayUISound(soundEffect, volume);
			}
			else if(!soundPlaying)
			{
				soundPlaying = true;
				SoundManager.PlayOneShot(soundEffect, Camera.main.transform.position, volume, 1f);
			}
		}

		if (update_analytics)
		{
			switch (powerup)
			{
			case Bike.Powerup.None:
                {
					World.instance.player.coinCount++;
					World.instance.coinCount++;
					// DoublePoints doubles each coin in both the player's and the world's totals.
					if (World.instance.player.powerup == Bike.Powerup.DoublePoints)
					{
						World.instance.player.coinCount++;
						World.instance.coinCount++;
					}
					
                    Pool.Destroy(gameObject);
					return;
				}
            case Bike.Powerup.MegaDiamond:
                {
                    int id = 853639933;
                    int currentItemLevel = InventoryManager.instance.GetUpgradableItemLevel(id);

                    int value = 25;
                    // The value comes from the level table; a level past the end of
                    // MegaDiamondLevelValues keeps the default of 25, which DoublePoints also
                    // doubles.
                    if (currentItemLevel < World.instance.MegaDiamondLevelValues.Length)
                    {
                        value = World.instance.MegaDiamondLevelValues[currentItemLevel];
                    }

                    World.instance.player.coinCount += value;
                    World.instance.coinCount += value;

					if (World.instance.player.powerup == Bike.Powerup.DoublePoints)
					{
                        World.instance.player.coinCount += value;
                        World.instance.coinCount += value;
					}
					
					hit = false;
                    Pool.Destroy(gameObject);
                    return;
                }
			case Bike.Powerup.HeadStart:
				{
					// HeadStart takes over directly, without expiring the previous powerup,
					// counting it or playing the collect effect.
					World.instance.player.powerup = powerup;
					World.instance.player.currentPowerup = this;
					experationTime = Time.time + duration;
					transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
					return;
				}

			case Bike.Powerup.Magnet:
				{
					int id = 603094866;
					int currentItemLevel = InventoryManager.instance.GetUpgradableItemLevel(id);
					// A level past the end of the table keeps the duration set on the object.
					if (currentItemLevel < World.instance.MagnetLevelTimes.Length)
					{
						duration = World.instance.MagnetLevelTimes[currentItemLevel];
					}
					break;
				}

			case Bike.Powerup.DoublePoints:
				{
					int id = 277259413;
					int currentItemLevel = InventoryManager.instance.GetUpgradableItemLevel(id);
					if (currentItemLevel < World.instance.DoubleDiamondLevelTimes.Length)
					{
						duration = World.instance.DoubleDiamondLevelTimes[currentItemLevel];
					}
					break;
				}

			case Bike.Powerup.Invincibility:
				{
					int id = 1247171795;
					int currentItemLevel = InventoryManager.instance.GetUpgradableItemLevel(id);
					if (currentItemLevel < World.instance.InvincibilityLevelTimes.Length)
					{
						duration = World.instance.InvincibilityLevelTimes[currentItemLevel];
					}
					break;
				}
			}
		}

		// Expiring the old powerup first returns it to Pool and frees the player's slot, so only
		// one powerup is held at a time.
		if (World.instance.player.currentPowerup != null)
			World.instance.player.currentPowerup.Expire();

		World.instance.player.powerup = powerup;
		World.instance.player.currentPowerup = this;
		World.instance.player.powerupCount++;
		experationTime = Time.time + duration;
		transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
		World.instance.player.ActivateCollectableCollectFX();
	}

	void Lerp()
	{
		Vector3 bikePosition = World.instance.player.transform.position;

		// If it can be magnetized
		if (powerup == Bike.Powerup.None && !World.instance.player.crashed && !World.instance.player.finished)
		{
			// The first magnet frame records the start time and the starting distance that later
			// frames measure against.
			if (time < 0)
			{
				time = Time.time;
				originalDistance = Vector3.Distance(transform.position, bikePosition);
			}

			// Aims just ahead of the bike by one frame of rpspeed; the step grows with both the
			// remaining distance and the time since the pull began, so a far or lagging coin
			// catches up.
			float distance = Vector3.Distance(transform.position, bikePosition);
			transform.position = Vector3.MoveTowards(transform.position, 
               new Vector3(bikePosition.x , bikePosition.y, bikePosition.z + World.instance.player.rpspeed * Time.deltaTime), World.instance.player.rpspeed
                * Time.deltaTime * 0.7f + (distance + Time.time - time) * 0.1f);

			// Shrinks with the remaining distance, e.g. half size when half the starting distance
			// is left.
			float scale = distance / originalDistance;
			transform.localScale = new Vector3(scale, scale, scale);
		}

		// Didn't want to uglify it up but this keeps us from using the magnet
		if (powerup == Bike.Powerup.None || World.instance.player.powerup != Bike.Powerup.HeadStart)
		{
			float distance = Vector3.Distance(transform.position, bikePosition);

			// By operator precedence, a coin counts as hit once it is within radius, or once its z
			// falls behind the bike's while the player is riding; a magnetized powerup counts on
			// radius alone.
			if (distance <= radius || transform.position.z < bikePosition.z && powerup == Bike.Powerup.None
                && !World.instance.player.crashed && !World.instance.player.finished)
			{
				// Activates anything doesn't have a powerup.
				hit = true;
			}
		}
		// Distance in front of player
		float z = bikePosition.z - transform.position.z;
		// An unhit powerup whose z is more than 10 below the bike's is returned to the pool.
		if (z > 10 && !hit && powerup != Bike.Powerup.None)
		{
			Pool.Destroy(gameObject);
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(transform.position, radius);
		Gizmos.DrawWireSphere(transform.position, magnetRadius);
	}

	void OnEnable()
	{
		// Pool reuse reactivates the same object, so every flag and timer, and the scale left by
		// blinking or the magnet, are restored here.
		hit = false;
		collected = false;
		magnetHit = false;
		
		time = -1f;
		experationTime = -1f;
		blink = -1f;
		blinkDuration = -1f;
		soundPlaying = false;
        transform.localScale = Vector3.one;
	}

	public override void SetPosition(Vector3 position)
	{
		// Placement is ignored while magnetized so the world does not pull the item off its magnet
		// path; otherwise the item is lifted 1 unit.
		if (!magnetHit)
		{
			position.y++;
			transform.position = position;
		}
	}

	public override void Despawn()
	{
		// The world cannot despawn a magnetized item; it ends through Hit, or through the miss
		// check in Lerp for a powerup.
		if (!magnetHit)
		{
			soundPlaying = false;
			Pool.Destroy(gameObject);
		}
	}
}
