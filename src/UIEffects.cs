/*
 * Tracks screen-space effects rendered by fxCamera in a list of UIEffectData records. Effects
 * arrive already instantiated through AddInstantiatedEffect, or are spawned through the pool from
 * a prefab or asset name by AddEffect. Both paths put them on the "UI Effects" layer, may place
 * them at a viewport point at a depth in front of fxCamera, rewind their animations and start the
 * start clip. Update steps each record through its start, loop and end clips, counts down
 * lifetimes, returns finished effects to the pool and drops them from the list. It also keeps
 * fxCamera off while time is paused or nothing is tracked.
 */
using UnityEngine;
using System.Collections.Generic;

// Stores data about an in-game effect
public class UIEffectData
{
    /// <summary>
    /// Set by SetEffectOwner and matched by GetOwnerEffect.
    /// </summary>
    public GameObject owner;
    public ScreenEffect screenEffect;
    public Transform effect; // the instance
    /// <summary>
    /// Seconds of lifetime left, counted down in Update; -1 means no time limit.
    /// </summary>
    public float time;
    /// <summary>
    /// Distance in front of fxCamera at which the effect sits; it is the numeric value of the
    /// ScreenEffectDepth passed in and is reused by SetViewportPosition.
    /// </summary>
    public float depth;
    /// <summary>
    /// Update advances this from 0 to 1 to 2, and falls back to -1 when the next clip is missing.
    /// </summary>
    public int animState = -1; // -1 is none, 0 is start, 1 is loop, 2 is end
    public float angle;
    public Vector3 alignPoint = Vector3.zero;
}

// Manages arbitrary in-game special effects
[AddComponentMenu("Frontend/UI Effects")]
public class UIEffects : UIBase
{
    public Camera fxCamera;
    public Transform testPrefab;

    private int hudLayer = -1;

    private List<UIEffectData> effectData = new List<UIEffectData>();

    /// <summary>
    /// Resolved through Singleton&lt;UIEffects&gt;.instanceNoServer on every access.
    /// </summary>
    public static UIEffects instance
    {
        get {
            return Singleton<UIEffects>.instanceNoServer;
        }
    }

    public override void Init()
    {
    }
    
	public void AddInstantiatedEffect(Transform effect, ScreenEffectDepth depth)
    {
        AddInstantiatedEffect(effect, depth, -1, -1, -1);
    }

    public void AddInstantiatedEffect(Transform effect, ScreenEffectDepth depth, float x, float y, float lifetime)
    {
        AddInstantiatedEffect(effect, depth, x, y, lifetime, false);
    }

    /// <summary>
    /// Adopts an effect that already exists instead of spawning one. An effect already in the list
    /// is ignored; x and y both other than -1 move it to that viewport point at the given depth,
    /// and otherwise it keeps its position.
    /// </summary>
    public void AddInstantiatedEffect(Transform effect, ScreenEffectDepth depth, float x, float y, float lifetime, bool useRandomRot)
    {
        // make sure we exist
        if (effect == null)
            return;

        // first make sure we're not already showing this screen
        foreach (UIEffectData datum in effectData)
        {
            if (datum.effect == effect)
                return;
        }

        UIEffectData newEffect = new UIEffectData();
        newEffect.screenEffect = (ScreenEffect)effect.GetComponent(typeof(ScreenEffect));
        newEffect.effect = effect;
        newEffect.time = lifetime;
        newEffect.depth = (int)depth;

        // Convert xy from range 0,1 into lower left-centered coordinates as expected by ViewportToWorldPoint
        if (x != -1 && y != -1)
        {
            Vector3 newOffset = new Vector3(x, y, newEffect.depth);
            Vector3 worldPt = fxCamera.ViewportToWorldPoint(newOffset);
            effect.transform.position = worldPt;
        }

        if (useRandomRot)
        {
            // Random.Range with int arguments excludes the maximum, so the roll is a whole angle
            // from 0 to 358 degrees about the camera's view axis.
            Quaternion newRot = Quaternion.AngleAxis(Random.Range(0, 359), fxCamera.transform.forward);
            effect.transform.rotation = newRot;
        }
        
        AssignToHudLayer(effect);
        
        // Rewinds every clip before playing startAnim; animState stays -1 when the start clip is
        // missing, so Update never steps it through the sequence.
        if (newEffect.screenEffect != null && newEffect.screenEffect.animation != null)
        {
            foreach (AnimationState state in newEffect.screenEffect.animation)
            {
                state.time = 0;
            }

            if (newEffect.screenEffect.animation[newEffect.screenEffect.startAnim] != null)
            {
                newEffect.screenEffect.animation.Play(newEffect.screenEffect.startAnim);
                newEffect.animState = 0;
            }
        }

        effectData.Add(newEffect);
    }

    /// <summary>
    /// Defaults are the viewport centre (0.5, 0.5), lifetime -1 meaning no limit, scale 1 and no
    /// random rotation.
    /// </summary>
    public void AddEffect(string prefabName, ScreenEffectDepth depth)
    {
        AddEffect(prefabName, depth, 0.5f, 0.5f, -1);
    }

    public void AddEffect(string prefabName, ScreenEffectDepth depth, float x, float y, float lifetime)
    {
        AddEffect(prefabName, depth, x, y, lifetime, 1);
    }

    public void AddEffect(string prefabName, ScreenEffectDepth depth, float x, float y, float lifetime, float scale)
    {
        AddEffect(prefabName, depth, x, y, lifetime, scale, false);
    }

    /// <summary>
    /// Resolves the prefab by name through AssetManager; nothing happens when the manager or the
    /// asset is missing.
    /// </summary>
    public void AddEffect(string prefabName, ScreenEffectDepth depth, float x, float y, float lifetime, float scale, bool useRandomRot)
    {
        if (AssetManager.instance == null)
            return;
        Transform prefab = AssetManager.instance.GetAsset<Transform>(prefabName, false);
        if (prefab == null)
            return;
        AddEffect(prefab, depth, x, y, lifetime, scale, useRandomRot);
    }

    public void AddEffect(Transform prefab, ScreenEffectDepth depth)
    {
        AddEffect(prefab, depth, 0.5f, 0.5f, -1);
    }

    public void AddEffect(Transform prefab, ScreenEffectDepth depth, float x, float y, float lifetime)
    {
        AddEffect(prefab, depth, x, y, lifetime, 1);
    }

    public void AddEffect(Transform prefab, ScreenEffectDepth depth, float x, float y, float lifetime, float scale)
    {
        AddEffect(prefab, depth, x, y, lifetime, scale, false);
    }

    /// <summary>
    /// Spawns through the pool at the viewport point, pushed depth units in front of fxCamera; for
    /// example, x 0.5, y 0.5 and depth 10 place it at the screen centre 10 units from the camera.
    /// Nothing is tracked if the pool returns null.
    /// </summary>
    public void AddEffect(Transform prefab, ScreenEffectDepth depth, float x, float y, float lifetime, float scale, bool useRandomRot)
    {
        // make sure we exist
        if (prefab == null || fxCamera == null)
            return;

        UIEffectData newEffect = new UIEffectData();
        newEffect.depth = (int)depth;

        Vector3 newOffset = new Vector3(x, y, newEffect.depth);
        Vector3 worldPt = fxCamera.ViewportToWorldPoint(newOffset);

        Quaternion newRot = Quaternion.identity;

        if (useRandomRot)
        {
            newRot = Quaternion.AngleAxis(Random.Range(0, 359), fxCamera.transform.forward);
        }

        Transform fx = Pool.Instantiate(prefab, worldPt, newRot);
        if (fx != null)
        {
            // Scale is applied uniformly and replaces whatever scale the instance had.
            fx.localScale = Vector3.one * scale;
            AssignToHudLayer(fx);
            newEffect.effect = fx;
            newEffect.screenEffect = (ScreenEffect)fx.GetComponent(typeof(ScreenEffect));
            newEffect.time = lifetime;
            
            if (newEffect.screenEffect != null && newEffect.screenEffect.animation != null)
            {
                // reset all times
                foreach (AnimationState state in newEffect.screenEffect.animation)
                {
                    state.time = 0;
                }
                
                if (newEffect.screenEffect.animation[newEffect.screenEffect.startAnim] != null)
                {
                    newEffect.screenEffect.animation.Play(newEffect.screenEffect.startAnim);
                    newEffect.animState = 0;
                }
            }
            
            effectData.Add(newEffect);
        }
    }

    /// <summary>
    /// Looks the layer up by name once and caches it in hudLayer, then recurses so that every
    /// descendant joins the same layer.
    /// </summary>
    private void AssignToHudLayer (Transform parent)
    {
        if (hudLayer == -1)
        {
            hudLayer = LayerMask.NameToLayer("UI Effects");
        }

        parent.gameObject.layer = hudLayer;

        foreach (Transform child in parent)
        {
            AssignToHudLayer(child);
        }
    }
	
	public void Update()
	{
        if (!isInitialized)
            return;

        // Disable camera if time is stopped or if there's no effects to draw
        if (Time.timeScale == 0 || effectData.Count == 0)
        {
            if (fxCamera.enabled)
            {
                fxCamera.enabled = false;
            }
        }else if(Time.timeScale != 0 && effectData.Count > 0 && fxCamera.enabled == false)
        {
            fxCamera.enabled = true;
        }
        
        // Each pass first advances the record's clip sequence, then decides on removal; removing
        // with RemoveAt and stepping i back keeps the next record from being skipped.
        for (int i=0; i<effectData.Count; i++)
        {
            bool effectDestroyed = false;

            if (effectData[i] != null && effectData[i].effect != null &&
                effectData[i].effect.animation != null)
            {
                // Start clip finished: switch to the loop clip with looping wrap, or mark the
                // sequence done if there is no loop clip.
                if (effectData[i].animState == 0 &&
                    !effectData[i].effect.animation.IsPlaying(effectData[i].screenEffect.startAnim))
                {
                    effectData[i].effect.animation.Stop();

                    if (effectData[i].effect.animation[effectData[i].screenEffect.loopAnim] != null)
                    {
                        effectData[i].effect.animation[effectData[i].screenEffect.loopAnim].wrapMode = WrapMode.Loop;
                        effectData[i].effect.animation.Play(effectData[i].screenEffect.loopAnim);
                        effectData[i].animState = 1;
                    }
                    else
                    {
                        effectData[i].animState = -1;
                    }

                }else if(effectData[i].animState == 1 && effectData[i].screenEffect.stopLooping)
                {
                    // stopLooping asks the loop to end after its current pass. ClampForever stops
                    // the wrap, and the loop below folds the accumulated time back under one
                    // length, so time 5.3 on a 2 second clip becomes 1.3. The flag is cleared so
                    // this runs once.
                    effectData[i].effect.animation[effectData[i].screenEffect.loopAnim].wrapMode = WrapMode.ClampForever;

                    // Wrap the loop time back into a single pass
                    while (effectData[i].effect.animation[effectData[i].screenEffect.loopAnim].time > effectData[i].effect.animation[effectData[i].screenEffect.loopAnim].length)
                    {
                        effectData[i].effect.animation[effectData[i].screenEffect.loopAnim].time -= effectData[i].effect.animation[effectData[i].screenEffect.loopAnim].length;
                    }
                    
                    effectData[i].screenEffect.stopLooping = false;

                }else if(effectData[i].animState == 1 &&
                    !effectData[i].effect.animation.IsPlaying(effectData[i].screenEffect.loopAnim))
                {
                    // Loop clip no longer playing: play the end clip, or mark the sequence done if
                    // the end clip is missing.
                    effectData[i].effect.animation.Stop();
                    if (effectData[i].effect.animation[effectData[i].screenEffect.endAnim] != null)
                    {
                        effectData[i].effect.animation.Play(effectData[i].screenEffect.endAnim);
                        effectData[i].animState = 2;
                    }
                    else
                    {
                        effectData[i].animState = -1;
                    }

                }else if (effectData[i].animState == 2 &&
                    !effectData[i].effect.animation.IsPlaying(effectData[i].screenEffect.endAnim))
                {
                    // End clip finished: the instance goes back to the pool and the record is
                    // dropped this frame.
                    Pool.Destroy(effectData[i].effect.gameObject);
                    effectDestroyed = true;
                }
            }

            // A record is also dropped when the record or its object is gone or the object is
            // inactive. Otherwise, a lifetime other than -1 counts down and returns the object to
            // the pool when it reaches zero.
            if (effectData[i] == null || effectData[i].effect == null ||
                !effectData[i].effect.gameObject.active)
            {
                effectDestroyed = true;

            }else if (effectData[i].time != -1)
            {
                effectData[i].time -= Time.deltaTime;
                if (effectData[i].time <= 0)
                {
                    effectDestroyed = true;
                    Pool.Destroy(effectData[i].effect.gameObject);
                }
            }

            // if the effect got destroyed or has run its course, remove it
            if (effectDestroyed)
            {
                effectData.RemoveAt(i);
                i--;
            }
        }
	}

    /// <summary>
    /// Tags only the first record holding this effect; nothing happens if the effect is not
    /// tracked.
    /// </summary>
    public void SetEffectOwner(Transform effect, GameObject owner)
    {
        // Make sure we are valid
        if (effect == null || owner == null)
            return;
        
        for (int i = 0; i < effectData.Count; ++i)
        {
            if (effectData[i].effect == effect)
            {
                effectData[i].owner = owner;
                break;
            }
        }
    }

    /// <summary>
    /// Matches on owner and on the ScreenEffect's prefab field compared with the asset resolved
    /// from prefabName, returning the first hit or null.
    /// </summary>
    public ScreenEffect GetOwnerEffect(string prefabName, GameObject owner)
    {
        // Make sure we are valid
        if (owner == null ||
            string.IsNullOrEmpty(prefabName) ||
            AssetManager.instance == null)
        {
            return null;
        }

        // Make sure prefab valid
        Transform desiredPrefab = AssetManager.instance.GetAsset<Transform>(prefabName, false);
        if (desiredPrefab == null)
            return null;

        for (int i = 0; i < effectData.Count; ++i)
        {
            if (effectData[i] != null &&
                effectData[i].screenEffect != null &&
                effectData[i].owner == owner &&
                effectData[i].screenEffect.prefab == desiredPrefab)
            {
                return effectData[i].screenEffect;
            }
        }

        return null;
    }

    /// <summary>
    /// Only stops tracking the effect; the object itself is left in the scene and no end clip is
    /// played.
    /// </summary>
    public void RemoveEffect(Transform effect)
    {
        // make sure we exist
        if (effect == null)
            return;
        
        for (int i=0; i<effectData.Count; i++)
        {
            if (effectData[i].effect == effect)
            {
                effectData.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Moves a tracked effect to a new viewport point at its stored depth; untracked effects are
    /// left where they are.
    /// </summary>
    public void SetViewportPosition(Transform effect, float x, float y)
    {
        // make sure we exist
        if (effect == null)
            return;

        for (int i=0; i<effectData.Count; i++)
        {
            if (effectData[i].effect == effect)
            {
                Vector3 newOffset = new Vector3(x, y, effectData[i].depth);
                Vector3 worldPt = fxCamera.ViewportToWorldPoint(newOffset);

                effectData[i].effect.transform.position = worldPt;
                break;
            }
        }
    }
}
