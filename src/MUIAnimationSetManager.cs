/*
 * Manages sets of animation clips kept sorted by name and loads them into the legacy Animation
 * component. AnimationSetManager's Init runs from Awake, is guarded to run once, and adds every
 * clip of every listed set under its own name. AnimData is a chainable per-clip settings record.
 * AnimationSetWithData keeps a parallel list of it, which Cleanup pairs with the clips by name.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationSet : ScriptableObject {
	public List<AnimationClip> animationClips = new List<AnimationClip>();
	
	/// <summary>
	/// Duplicates are ignored, and each add re-sorts the list by clip name, so index order is
	/// alphabetical.
	/// </summary>
	public virtual void AddClip(AnimationClip clip) {
		if(!animationClips.Contains(clip)) {
			animationClips.Add(clip);
			animationClips.Sort(
				delegate (AnimationClip c1, AnimationClip c2) { 
					return c1.name.CompareTo(c2.name);
				}
			);
		}
	}
	
	public virtual void Cleanup() {
		// Stepping i back after RemoveAt stops the element that slid into slot i from being
		// skipped.
		for(int i=0;i<animationClips.Count;i++) {
			if(animationClips[i] == null) {
				animationClips.RemoveAt(i);
				i--;
			}
		}
	}
}

public class AnimationSetManager : MonoBehaviour {
	public List<AnimationSet> animationSets = new List<AnimationSet>();
	
	private bool isInitialized = false;
	
	/****************************
	 * MONOBEHAVIOUR FUNCTIONS  *
	 ***********************    *****************/
	
	void Awake() {
		Init();
	}
	
	/****************************
	 * PUBLIC FUNCTIONS		    *
	 ***********************    *****************/
	
	public void Init() {
		// A later call, for example after Awake, returns without adding the clips a second time.
		if(isInitialized) return;
		for(int i=0;i<animationSets.Count;i++) {
			LoadAnimationSet(animationSets[i]);
		}
		isInitialized = true;
	}
	
	public void LoadAnimationSet(AnimationSet animSet) {
		LoadAnimationSet(animation, animSet);
	}
	
	public static void LoadAnimationSet(Animation anim, AnimationSet animSet) {
		// The instance overload passes the GameObject's own Animation, so a GameObject without one
		// loads nothing.
		if(anim == null) return;
		for(int i=0;i<animSet.animationClips.Count;i++) {
			anim.AddClip(animSet.animationClips[i],animSet.animationClips[i].name);
		}
	}
}

[System.Serializable()]
public class AnimData {
	public string name = string.Empty;
	public string next = string.Empty;
	public string nextGround = string.Empty;
	public string nextFiring = string.Empty;
	public float blendTime = 0f;
	public float shootTime = -1f;
	public bool looping = false;
	public bool lookAtPlayer = false;
	public bool distanceComputed = false;
	public bool overlay = false;
	public Vector3 distance = Vector3.zero;
	public AnimData(string name) {
		this.name = name;
	}
	public AnimData SetNext(string next) {
		this.next = next;
		// Naming the clip itself as its follow-up marks it looping; for example new
		// AnimData("run").SetNext("run") sets looping, and no setter clears it.
		if(next==name) looping = true;
		return this;
	}
	
	public AnimData SetLookAtPlayer(bool lookAtPlayer) {
		this.lookAtPlayer = lookAtPlayer;
		return this;
	}
	
	public AnimData SetNextGround(string nextGround) {
		this.nextGround = nextGround;
		if(nextGround==name) looping = true;
		return this;
	}
	
	public AnimData SetNextFiring(string nextFiring) {
		this.nextFiring = nextFiring;
		if(nextFiring==name) looping = true;
		return this;
	}
	
	public AnimData SetBlendTime(float blendTime) {
		this.blendTime = blendTime;
		return this;
	}
}

public class AnimationSetWithData : AnimationSet {
	public string rootName = "SD_Root";
	public List<AnimData> animData = new List<AnimData>();
	
	/// <summary>
	/// This override is empty, so the call in Cleanup for clips without data adds nothing.
	/// </summary>
	public override void AddClip (AnimationClip clip) {
	}
	
	public override void Cleanup () {
		Debug.Log("cleanup");
		for(int i=0;i<animationClips.Count;i++) {
			if(animationClips[i] == null) {
				animationClips.RemoveAt(i);
				i--;
				continue;
			}
			// This fast path relies on both lists being sorted the same way, as the sorts at the
			// end leave them.
			if(i<animData.Count && animData[i].name == animationClips[i].name) continue;
			
			
			bool find = false;
			for(int j=0;j<animData.Count;j++) {
				if(animationClips[i].name == animData[j].name) {
					find = true;
					break;
				}
			}
			
			if(!find) AddClip(animationClips[i]);
				
		}
		for(int i=0;i<animData.Count;i++) {
			if(animData[i] == null) {
				animData.RemoveAt(i);
				i--;
				continue;
			}
			
			bool find = false;
			// When a name repeats, the earlier entry is removed and the last occurrence is kept.
			for(int j=i+1;j<animData.Count;j++) {
				if(animData[j].name == animData[i].name) {
					find = true;
					break;
				}
			}
			
			if(find) {
				animData.RemoveAt(i);
				i--;
				continue;
			}
			
			
			if(i<animationClips.Count && animationClips[i].name == animData[i].name) continue;
			
			find = false;
			
			for(int j=0;j<animationClips.Count;j++) {
				if(animationClips[j].name == animData[i].name) {
					find = true;
					break;
				}
			}
			
			// Data entries with no clip of the same name are dropped.
			if(!find) {
				animData.RemoveAt(i);
				i--;
			}
		}
		// Sorting both lists by name lines up their indices for the fast-path checks on the next
		// run.
		animationClips.Sort(
				delegate (AnimationClip c1, AnimationClip c2) { 
					return c1.name.CompareTo(c2.name);
				}
			);
		
		animData.Sort(
				delegate(AnimData d1, AnimData d2) {
					return d1.name.CompareTo(d2.name);
				}
			);
	}
}
