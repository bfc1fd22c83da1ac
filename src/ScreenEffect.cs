/*
 * Runs a pooled UI screen effect. CreateEffect takes a prefab, or a name resolved through
 * AssetManager and remembered in a static dictionary; it takes an instance from Pool and sets its
 * animation names and prefab. Every OnEnable, including each reuse from the pool, loads a sound
 * cue if none is set, can randomize the position, spawns the secondary effect, and registers the
 * transform with UIEffects. DestroyEffect unregisters the effect and returns it to Pool under its
 * prefab, and OnDisable returns the secondary object.
 */
#pragma warning disable 0168
#pragma warning disable 0219
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0649
//
// ScreenEffect Object
////////////////////////////////////////////////////////////////////////////////
[AddComponentMenu("FX/Screen Effect")]
public class ScreenEffect : MonoBehaviour {
    //
    /////////////////////////////////////////////////////////
    // Public
    /////////////////////////////////////////////////////////
    public ScreenEffectDepth depth = ScreenEffectDepth.Default_50m;

    /// <summary>
    /// Position handed to UIEffects.AddInstantiatedEffect; each enable overwrites it when
    /// useRandomPosition is set.
    /// </summary>
    public float xPos = 0.5f;
    public float yPos = 0.5f;

    // Use a Random Position
    public float randomMinBorderWidth = -1;
    /// <summary>
    /// The border-width mode applies only when both values are above -0.5, below 0.5 and min does
    /// not exceed max; the default -1 leaves the X/Y min-max ranges in use.
    /// </summary>
    public float randomMaxBorderWidth = -1;
    public float randomXMinPos = 0.15f;
    public float randomXMaxPos = 0.85f;
    public float randomYMinPos = 0.15f;
    public float randomYMaxPos = 0.85f;

    public Transform secondaryScreenEffect = null;
    private Transform secondaryScreenEffectObject = null;

    public bool useRandomRotation = false;
    public bool useRandomPosition = false;

    public ScreenEffectAnchor uiAnchor = ScreenEffectAnchor.None;

    // Prefab used to create this object, and to be returned to pool.
    public Transform prefab = null;
    
    public string startAnim = "";
    public string loopAnim  = "";
    public string endAnim   = "";

    /// <summary>
    /// Picked once from the soundCuePrefab asset; because it loads only while null, a pooled
    /// instance keeps the same clip across reuses.
    /// </summary>
    internal AudioClip soundCue = null;
    public string soundCuePrefab;
    internal Boolean stopLooping = false;
    
    private Transform audioClipObj = null;
    private AudioClipArray soundCueArray = null;
    public float volume = 1f;

    /////////////////////////////////////////////////////////
    // Private
    /////////////////////////////////////////////////////////

	private ScreenEffectText screenEffectText;

    /////////////////////////////////////////////////////////
    // Statics
    /////////////////////////////////////////////////////////

    private static Dictionary<string, Transform> prefabList = new Dictionary<string, Transform>();

    private void Awake() {
		//
		//  Components
		//
		screenEffectText = GetComponent<ScreenEffectText> ();
    }

	void Start() {}

    /// <summary>
    /// Looks up soundCuePrefab and takes a random clip from its AudioClipArray. Random.Range with
    /// ints excludes the upper bound, so every index is valid.
    /// </summary>
    private void GetAsset<T>() {
        // Load asset object.
        if (soundCue == null && AssetManager.instance != null) {
            audioClipObj = AssetManager.instance.GetAsset<Transform>(soundCuePrefab, false);

            //
            // Components
            //
            if (audioClipObj != null) {
                soundCueArray = audioClipObj.GetComponent(typeof(AudioClipArray)) as AudioClipArray;
                if (soundCueArray != null) {
                    if ((soundCueArray.soundCue != null) && (soundCueArray.soundCue.Length > 0)) {
                        soundCue = soundCueArray.soundCue[UnityEngine.Random.Range(0, soundCueArray.soundCue.Length)];
                    }
                }
            }
        }
    }

    //
    // Static Methods
    ////////////////////////////////////////////////////

    public static void DestroyEffect(ScreenEffect se) {
        if (se == null) return;
        
        if (UIEffects.instance != null) {
            UIEffects.instance.RemoveEffect(se.transform);
        }

        if (se.prefab != null) {
            // Passes the prefab that CreateEffect recorded, so Pool receives the object under that
            // prefab.
            Pool.Destroy(se.gameObject, se.prefab);
        } else {
            Pool.Destroy(se.gameObject);
        }
    }

    // Create by Prefab
    public static ScreenEffect CreateEffect(Transform prefab)
    {
        if (prefab == null) return null;

		// Uses the prefab's own name as fxName, with no animation names.
		return CreateEffect (prefab, prefab.name, "", "", "");
    }

    // Create by Name
    public static ScreenEffect CreateEffect(string fxName) {
        if (string.IsNullOrEmpty(fxName)) return null;
        
        Transform prefab = null;
        
        // Only successful lookups are stored, so a name that fails is looked up in AssetManager
        // again on every call.
        if (!prefabList.ContainsKey(fxName)) {
            prefab = AssetManager.instance.GetAsset<Transform>(fxName, false);
            if (prefab != null) { prefabList.Add(fxName, prefab); }
		} else {
            prefab = prefabList[fxName];
        }

		return CreateEffect (prefab, fxName, "", "", "");
    }

    /// <summary>
    /// Returns null for an empty name, a null prefab, a failed pool instantiate, or an instance
    /// without a ScreenEffect component.
    /// </summary>
    public static ScreenEffect CreateEffect(Transform prefab, string fxName, string start, string loop, string end) {
        if (string.IsNullOrEmpty(fxName)) {
            return null;
        }
        if (prefab == null) {
			return null;
        }
        
        Transform fxObj = Pool.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		if (fxObj == null) {
			return null;
		}

        ScreenEffect thisEffect = fxObj.GetComponent(typeof(ScreenEffect)) as ScreenEffect;
        
        if (thisEffect != null) {
            thisEffect.startAnim = start;
            thisEffect.loopAnim  = loop;
            thisEffect.endAnim   = end;
            thisEffect.prefab = prefab;

            return thisEffect;
        }

        return null;
    }

    //
    // Animation
    // Default function used for pooling.
    //
    private void OnDisable() {
        // Returns the secondary object to Pool, so the next enable spawns a fresh one.
        if (secondaryScreenEffectObject != null) {
            Pool.Destroy(secondaryScreenEffectObject.gameObject, secondaryScreenEffect);
            secondaryScreenEffectObject = null;
        }
    }

    public void OnEnable() {
        
        // Without UIEffects nothing is set up, including the sound cue and the position.
        if (UIEffects.instance == null) {
            return;
        }
        
        // Sound Cue
        if (soundCue == null) {
            GetAsset<AudioClip>();
        }
        
        // Random Position.
        if (useRandomPosition) {
			// Example: with min 0.05 and max 0.1, x is drawn from 0.05 to 0.1 and on half the
			// draws mirrored to 0.9 to 0.95, keeping the effect near a screen edge.
			if ((randomMinBorderWidth > -0.5f) && (randomMaxBorderWidth < 0.5f) && (randomMinBorderWidth <= randomMaxBorderWidth)) {
				xPos =  UnityEngine.Random.Range(randomMinBorderWidth, randomMaxBorderWidth); 
				if (UnityEngine.Random.Range(0, 2) == 1) {
					xPos = 1f - xPos;
				}
				
				yPos =  UnityEngine.Random.Range(randomMinBorderWidth, randomMaxBorderWidth); 
				if (UnityEngine.Random.Range(0, 2) == 1) {
					yPos = 1f - yPos;
				}
			} else {
				xPos =  UnityEngine.Random.Range(randomXMinPos, randomXMaxPos); 
				yPos =  UnityEngine.Random.Range(randomYMinPos, randomYMaxPos); 
			}
		}

        if (secondaryScreenEffect != null && secondaryScreenEffectObject == null) {
            secondaryScreenEffectObject = Pool.Instantiate(secondaryScreenEffect, Vector3.zero, Quaternion.identity);
        }

        // A pooled instance may have been stopped during an earlier use, so looping is re-enabled
        // on each enable.
        stopLooping = false;
        UIEffects.instance.AddInstantiatedEffect(transform, depth, xPos, yPos, -1, useRandomRotation);
    }	

	private void Update() {
	}

	/// <summary>
	/// Returns the component cached in Awake, or null when the object has none.
	/// </summary>
	public ScreenEffectText GetText(){
		return screenEffectText;
	}
}
