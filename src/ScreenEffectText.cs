/*
 * Drives the animations of an on-screen text effect: on, good-off and bad-off clips on its own
 * Animation, bling clips on named objects, and scale clips that are frozen and scrubbed to a
 * chosen point. Bling and scale objects are paired with their clip names by index in parallel
 * arrays, and every lookup goes by the object's name. Step-scaled objects remember their current
 * step in scalePositions, so IncreaseStepScale can advance one step at a time. Completion checks
 * return true whenever there is nothing to wait for.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("FX/Screen Effect Text")]
public class ScreenEffectText : MonoBehaviour
{
	public string onAnim;
	public string offBadAnim;
	public string offGoodAnim;
	public Transform[] scaleObjects;
	public string[] scaleAnims;
	public Transform[] blingObjects;
	public string[] blingAnims;
	
	/// <summary>
	/// Last step index set for each object name; an entry appears only after a matching object with
	/// a valid clip has been found.
	/// </summary>
	private Dictionary<string,int> scalePositions = new Dictionary<string, int>();
	private bool isInitialized;

	public void Start ()
	{
		Initialize();
	}

	/// <summary>
	/// Guarded by isInitialized so it runs once, whether first reached from Start or from a scale
	/// method called before Start.
	/// </summary>
	private void Initialize ()
	{
		if (isInitialized)
			return;
		isInitialized = true;

		GetBitmapTextRenderersRecursive(transform);
	}

	private void GetBitmapTextRenderersRecursive(Transform p)
	{
	}

	/// <summary>
	/// Counts the clip as complete when anything needed to play it is missing (transform, name,
	/// Animation component or clip), when it is not playing, or when its time has passed its
	/// length.
	/// </summary>
	private bool IsAnimComplete(Transform t, string anim)
	{
		if (t == null)
			return true;
		if (string.IsNullOrEmpty(anim))
			return true;
		if (t.animation == null)
			return true;
		if (t.animation[anim] == null)
			return true;
		if (!t.animation.IsPlaying(anim))
			return true;
		if (t.animation[anim].time > t.animation[anim].length)
			return true;
		return false;
	}

	public bool IsOnAnimComplete ()
	{
		return IsAnimComplete(transform,onAnim);
	}

	public bool IsOffGoodAnimComplete ()
	{
		return IsAnimComplete(transform,offGoodAnim);
	}

	public bool IsOffBadAnimComplete ()
	{
		return IsAnimComplete(transform,offBadAnim);
	}

	public bool IsBlingAnimComplete (string objName)
	{
		Transform blingObject = null;
		string blingAnim = string.Empty;
		GetBlingInfoByName(objName, out blingObject, out blingAnim);
		return IsAnimComplete(blingObject,blingAnim);
	}

	public void PlayOnAnim ()
	{
		if (onAnim != null && animation != null && animation[onAnim] != null)
			animation.Play(onAnim);
	}

	public void PlayOffBadAnim ()
	{
		if (offBadAnim != null && animation != null && animation[offBadAnim] != null)
			animation.Play(offBadAnim);
	}

	public void PlayOffGoodAnim ()
	{
		if (offGoodAnim != null && animation != null && animation[offGoodAnim] != null)
			animation.Play(offGoodAnim);
	}

	/// <summary>
	/// Uses the first bling object's name, so the clip played is that of the first entry bearing
	/// that name.
	/// </summary>
	public void PlayBlingAnim ()
	{
		if (blingObjects == null)
		    return;
        if (blingObjects.Length <= 0)
            return;
        if (blingObjects[0] == null)
            return;
        PlayBlingAnim(blingObjects[0].name);
	}

	public void PlayBlingAnim (string objName)
	{
		Transform blingObject = null;
		string blingAnim = string.Empty;
		GetBlingInfoByName(objName, out blingObject, out blingAnim);

		if (blingObject == null)
			return;
		if (string.IsNullOrEmpty(blingAnim))
			return;
		if (blingObject.animation == null)
			return;
		if (blingObject.animation[blingAnim] == null)
			return;
		
		blingObject.animation.Play(blingAnim);
	}

	/// <summary>
	/// Outputs stay null and empty unless both arrays are non-empty and of equal length; with
	/// duplicate names, the first non-null match wins.
	/// </summary>
	private void GetBlingInfoByName (string objName, out Transform blingObject, out string blingAnim)
	{
		blingObject = null;
		blingAnim = string.Empty;
		if (blingObjects == null) return;
        if (blingObjects.Length <= 0) return;
        if (blingAnims == null) return;
        if (blingAnims.Length <= 0) return;
        if (blingAnims.Length != blingObjects.Length) return;
		
		for (int i = 0; i < blingObjects.Length; i++)
		{
			if (blingObjects[i] == null) continue;
			if (blingObjects[i].name != objName) continue;
			blingObject = blingObjects[i];
			blingAnim = blingAnims[i];
			return;
		}
	}

	public void ResetPctScale (string objName)
	{
		PlayPctScaleAnim(objName, 0);
	}

	/// <summary>
	/// Clamped to 0..1 here, whereas PlayPctScaleAnim passes pct through unchanged.
	/// </summary>
	public void SetPctScale (string objName, float pct)
	{
		PlayPctScaleAnim(objName, Mathf.Clamp01(pct));
	}
	
	/// <summary>
	/// Plays each matching clip, sets its speed to zero to freeze it, then seeks to pct of its
	/// length; a 2 second clip with pct 0.25 rests at 0.5 seconds.
	/// </summary>
	public void PlayPctScaleAnim (string objName, float pct)
	{
		Initialize();
		
		if (scaleObjects == null) return;
        if (scaleObjects.Length <= 0) return;
        if (scaleAnims == null) return;
        if (scaleAnims.Length <= 0) return;
        if (scaleAnims.Length != scaleObjects.Length) return;

		for (int i = 0; i < scaleObjects.Length; i++)
		{
			if (scaleObjects[i] == null) continue;
			if (scaleObjects[i].name != objName) continue;
			if (scaleObjects[i].animation == null) continue;
			if (scaleObjects[i].animation[scaleAnims[i]] == null) continue;
			scaleObjects[i].animation.Play(scaleAnims[i]);
			scaleObjects[i].animation[scaleAnims[i]].speed = 0f;
			scaleObjects[i].animation[scaleAnims[i]].time = scaleObjects[i].animation[scaleAnims[i]].length * pct;
		}
	}

	public void ResetStepScale (string objName)
	{
		PlayStepScaleAnim(objName, 0);
	}

	/// <summary>
	/// Advances one step from the recorded position, or starts at step 0 for a name not yet in
	/// scalePositions.
	/// </summary>
	public void IncreaseStepScale (string objName)
	{
		if (scalePositions.ContainsKey(objName))
		{
			PlayStepScaleAnim(objName, scalePositions[objName] + 1);
		}
		else
		{
			PlayStepScaleAnim(objName, 0);
		}
	}

	/// <summary>
	/// The step index is used directly as the clip time in seconds, so step 3 freezes the clip at 3
	/// seconds.
	/// </summary>
	private void PlayStepScaleAnim (string objName, int idx)
	{
		Initialize();

		if (scaleObjects == null) return;
        if (scaleObjects.Length <= 0) return;
        if (scaleAnims == null) return;
        if (scaleAnims.Length <= 0) return;
        if (scaleAnims.Length != scaleObjects.Length) return;
		
		bool recorded = scalePositions.ContainsKey(objName);
		for (int i = 0; i < scaleObjects.Length; i++)
		{
			if (scaleObjects[i] == null) continue;
			if (scaleObjects[i].name != objName) continue;
			if (scaleObjects[i].animation == null) continue;
			if (scaleObjects[i].animation[scaleAnims[i]] == null) continue;
			// The clips of all objects with the name are played and frozen only the first time the
			// name is recorded. Later calls just move the time.
			if (recorded)
			{
				scalePositions[objName] = idx;
			}
			else
			{
				scalePositions[objName] = idx;
				scaleObjects[i].animation.Play(scaleAnims[i]);
				scaleObjects[i].animation[scaleAnims[i]].speed = 0f;
			}
			scaleObjects[i].animation[scaleAnims[i]].time = idx;
			
		}
	}

	public void SetText (string text)
	{
		SetText("Text",text);
	}

	public void SetText (string name, string text)
	{
	}

	public void SetColor (Color color)
	{
		SetColor("Text",color);
	}
	
	public void SetColor (string name, Color color)
	{
	}

}
