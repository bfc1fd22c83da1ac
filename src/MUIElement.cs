/*
 * Base node of a UI tree that sits on top of the Unity transform hierarchy. Each element attaches
 * itself to its nearest ancestor element, or registers with MUISystem as a root when it has none.
 * DoEvent sends input through callbacks on the element and then on its ancestors before it plays a
 * sound, and Intersects tests a point against the cached collision bounds. Scale and alpha changes
 * set dirty flags that spread down to descendants, bounds changes spread up to ancestors, and
 * MUIUpdate walks the tree to apply them. In play mode, setup runs once through MUIEnable, reached
 * from Awake, OnEnable or Update; in the editor it runs again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MUIElement : Replaceable {

	public IndicatorPosition indicatorPosition;
	public Vector3 indicatorOffset;

	/// <summary>
	/// This element's own opacity. GetWorldAlpha multiplies it by every ancestor's opacity, and
	/// UpdateDirty picks up direct writes to this field on the next MUIUpdate.
	/// </summary>
	[HideInInspector]
	public float alpha = 1.0f;
	/// <summary>
	/// GetWorldScale combines this with animableScale and with the same pair on every ancestor.
	/// UpdateDirty picks up direct writes the same way it does for alpha.
	/// </summary>
	[HideInInspector]
	public Vector2 localScale = Vector2.one;
	[HideInInspector]
	public Vector2 animableScale = Vector2.one;
	[HideInInspector]
	protected bool initialized = false;	
	[HideInInspector]
	public bool constructed = false;	
	[HideInInspector]
	public int anchorFlags = 0;
	[HideInInspector]
	public bool matchParentSize;
	[HideInInspector]
	public bool ignoreInputOnMouseDrag;
	[HideInInspector]
	public bool ignoreDefaultInput = false;
	/// <summary>
	/// Bit mask that HasFlag tests against MUIElementFlags values.
	/// </summary>
	[HideInInspector]
	public int flags = 0;	
	/// <summary>
	/// Set by SetEnabled. While it is true, SetEnabledRecursively called from an ancestor does not
	/// turn this element or anything beneath it back on.
	/// </summary>
	[HideInInspector]
	public bool isManuallyDisabled;
	[HideInInspector]
	public bool dragToActivate;
	[HideInInspector]
	public bool acceptsInput;
	[HideInInspector]
	public bool isOn;
	[HideInInspector]
	public bool isWorldElement;
	// Sounds
	[HideInInspector]
	public MUISoundType soundType;
	[HideInInspector]
	public AudioClip onClickSound;
	[HideInInspector]
	public AudioClip onMouseOverSound;
	[HideInInspector]
	public float onClickSoundVolume = 0.7f;
	[HideInInspector]
	public float onMouseOverSoundVolume = 0.5f;
	[HideInInspector]
	public float onClickSoundPitch = 1.0f;
	[HideInInspector]
	public float onMouseOverSoundPitch = 1.0f;

	/// <summary>
	/// The last clipping rectangle passed down by Clip.
	/// </summary>
	protected Rect wpClipRect;
	/// <summary>
	/// Local position recorded in the editor by UpdateOriginalPosition and MUIEnable.
	/// GetWorldOriginalPosition adds it to the parent's world position.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public Vector3 originalPosition;
	// UI HEIRARCHY
	protected List<MUIElement> childElements = new List<MUIElement>();
	/// <summary>
	/// Nearest ancestor transform that carries an MUIElement, found by RegisterWithParent. It is
	/// null for roots, which register with MUISystem instead and are marked by parentIsUiSystem.
	/// </summary>
	protected MUIElement parentElement;
	protected bool parentIsUiSystem;
	/// <summary>
	/// DisableInputRecursively sets this for a whole subtree. While it is set, DoEvent returns
	/// false at once and Intersects reports no hit.
	/// </summary>
	protected bool runtimeDisableInput;
	protected List<MUICallback> callbacks = new List<MUICallback>();
	protected MUIEnabledCallback enabledCallback;

	// UPDATE
	private bool scaleDirty = true;
	/// <summary>
	/// Only SetCollisionBounds clears this. A subclass's UpdateCollisionBounds must call it, or the
	/// bounds are rebuilt on every query.
	/// </summary>
	private bool boundsDirty = true;
	private bool alphaDirty = true;
	private Rect collisionRect;
	private Rect collisionRectNonClipped;
	/// <summary>
	/// These hold the public field values seen at the last UpdateDirty, so writes that skip the
	/// setters are still noticed.
	/// </summary>
	private float oldAlpha = 1.0f;
	private Vector2 oldLocalScale = Vector2.one;
	private Vector2 oldAnimableScale = Vector2.one;
	/// <summary>
	/// The transform parent seen at the last registration. In the editor, MUIUpdate re-registers
	/// the element when the current parent differs from it.
	/// </summary>
	private Transform oldParent;

	/// <summary>
	/// Maps each click handler to the MUICallback that wraps it. Adding the same handler again
	/// reuses one wrapper, so the duplicate check in AddCallback still works.
	/// </summary>
	private Dictionary<MUIClickCallback,MUICallback> clickDict = new Dictionary<MUIClickCallback, MUICallback>();
	public object customData;

	public enum IndicatorPosition 
	{
		Default,
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	public void SetCustomData(object customDataIn)
	{
		customData = customDataIn;
	}
	
	/// <summary>
	/// Empties the general callback list of this element and its whole subtree. The click wrappers
	/// stay in clickDict and are reused if the same handlers are added again.
	/// </summary>
	public void ClearCallbacksRecursively()
	{
		callbacks.Clear();
		foreach(var elem in childElements)
		{
			elem.ClearCallbacksRecursively();
		}
	}

	public void AddCallback(MUICallback callback)
	{		
		if(!callbacks.Contains(callback))
		{
			callbacks.Add(callback);
		}
	}

	/// <summary>
	/// The wrapper passes on only Click events and returns false, so a click handler never stops
	/// the event from reaching ancestors' callbacks.
	/// </summary>
	public void AddClickCallback(MUIClickCallback callback)
	{
		if(!clickDict.ContainsKey(callback))
		{
			clickDict[callback] = ((elem, ev) => 
			{			
				if(ev == MUIEvent.Click)
				{
					callback(elem);
				}	
				return false;
			});
		}
		AddCallback(clickDict[callback]);
	}
	
	public void SetEnabledCallback(MUIEnabledCallback callback)
	{
		enabledCallback = callback;
	}

	/// <summary>
	/// Hook for subclasses. DoEnabledEvent calls it after the delegate and ignores its return
	/// value.
	/// </summary>
	public virtual bool OnElementEnabled(MUIElement elem, bool on)
	{
		return true;
	}
	
	public void RemoveCallback(MUICallback callback)
	{
		callbacks.Remove(callback);
	}
			
	/// <summary>
	/// Searches this element and all registered descendants by GameObject name, depth-first,
	/// checking this element first. If nothing matches, it logs and returns MUIScreen.dummyElement
	/// rather than null, unlike GetChild.
	/// </summary>
	public MUIElement FindChild(string elementName)
	{		
		Stack<MUIElement> elementStack = new Stack<MUIElement>();
		elementStack.Push(this);
		while(elementStack.Count > 0)
		{
			MUIElement elem = elementStack.Pop();
			if(elem.name == elementName)
			{
				return elem;
			}
			for(int i = 0; i < elem.childElements.Count; i++)
			{				
				elementStack.Push(elem.childElements[i]);
			}
		}
		GeneratedPlugin.DebugLog("UI ERROR: Cannot find UI child element with name \"" + elementName + "\".");
		return MUIScreen.dummyElement;
	}

	/// <summary>
	/// Returns true when a callback consumed the event; in that case no sound plays.
	/// </summary>
	public virtual bool DoEvent(MUIEvent ev)
	{
		if(runtimeDisableInput)
		{
			return false;
		}
		// Check for callbacks
		for(MUIElement elem = this; elem != null; elem = elem.parentElement)
		{
			// This element's callbacks run first, then each ancestor's, and every one receives
			// this element as the source. Disabled elements are skipped, except for ListChanged,
			// which reaches them anyway.
			if(elem.enabled || ev == MUIEvent.ListChanged)
			{
				for(int i = 0; i < elem.callbacks.Count; i++)
				{
					MUICallback callback = elem.callbacks[i];
					// A true result ends the walk at once, so later callbacks and higher ancestors
					// are not called.
					bool stopPropagation = callback(this, ev);
					if(stopPropagation)
					{
						return true;
					}
				}
			}
		}		
		// Reached only when nothing consumed the event. Default uses the shared select or
		// mouse-over clip at the system UI volume, Custom uses this element's own clips, volumes
		// and pitches, and other sound types play nothing.
		switch(ev)
		{
			case MUIEvent.Click:			
				if(soundType == MUISoundType.Default)
				{					
					MUISounds.instance.PlayUISound(MUISounds.instance.uiSelect, MUISystemOptions.instance.uiVolume);
				}
				else if(soundType == MUISoundType.Custom)
				{
					MUISounds.instance.PlayUISound(onClickSound, onClickSoundVolume, onClickSoundPitch);
				}
				break;
			case MUIEvent.MouseOver:
				if(soundType == MUISoundType.Default)
				{
					MUISounds.instance.PlayUISound(MUISounds.instance.uiMouseOver, MUISystemOptions.instance.uiVolume);
				}
				else if(soundType == MUISoundType.Custom)
				{
					MUISounds.instance.PlayUISound(onMouseOverSound, onMouseOverSoundVolume, onMouseOverSoundPitch);
				}
				break;
		}
		return false;
	}

	public void DoEnabledEvent(bool enabled)
	{
		if(enabledCallback != null)
		{
			enabledCallback.Invoke(this, enabled);
		}
		OnElementEnabled(this, enabled);
	}

	/// <summary>
	/// The bounds are relative to the element, so they are offset by transform.position, and points
	/// on the edges count as inside. For example, bounds (-10, -5, 20, 10) at position (100, 50)
	/// accept x from 90 to 110 and y from 45 to 55.
	/// </summary>
	public virtual bool Intersects(Vector2 position)
	{		
		if(acceptsInput && !runtimeDisableInput)
		{
			Rect rect = GetScreenBounds();
			float x1 = transform.position.x + rect.x;
			float x2 = x1 + rect.width;
			float y1 = transform.position.y + rect.y;
			float y2 = y1 + rect.height;
			if(position.x >= x1 && position.x <= x2 && position.y <= y2 && position.y >= y1)
			{
				return true;
			}
		}	
		return false;		
	}

	public void SetLocalScale(Vector2 scale)
	{
		localScale = scale;
		SetDirty(MUIDirtyUpdate.Scale);
	}

	public void SetAnimableScale(Vector2 scale)
	{
		animableScale = scale;
		SetDirty(MUIDirtyUpdate.Scale);
	}

	/// <summary>
	/// Turning this on rescales once to the enclosing screen's size, or to the GUI size, through
	/// StretchToBounds. Turning it off leaves the current scale as it is.
	/// </summary>
	public void SetMatchParentSize(bool matchParentSize)
	{	
		this.matchParentSize = matchParentSize;
		if(matchParentSize)
		{
			Vector2 parentSize = GetParentScreenSize();			
			StretchToBounds((int)parentSize.x, (int)parentSize.y);
		}
		SetDirty(MUIDirtyUpdate.Bounds);
	}

	/// <summary>
	/// Clamps to the range 0 to 1 and marks alpha dirty for the whole subtree.
	/// </summary>
	public void SetAlpha(float alpha)
	{
		this.alpha = Mathf.Clamp01(alpha);
		SetDirty(MUIDirtyUpdate.Alpha);
	}

	public virtual void SetOn(bool on)
	{		
		isOn = on;
	}

	public void SetEnabled(bool enabled)
	{
		SetEnabled(enabled, false);
	}
	
	/// <summary>
	/// Records the manual state before propagating, so the element itself passes the
	/// isManuallyDisabled check in SetEnabledRecursively. The enabled event fires once, on this
	/// element only.
	/// </summary>
	public void SetEnabled(bool enabled, bool dontPropagateToChildren)
	{
		isManuallyDisabled = !enabled;
		if(dontPropagateToChildren) 
		{
			SetEnabledInternal(enabled);
		}
		else
		{
			SetEnabledRecursively(enabled);
		}
		DoEnabledEvent(enabled);
	}

	public virtual void SetEnabledRecursively(bool enabled)
	{ 
		// A manually disabled element stays off when an ancestor is enabled. Because this returns
		// before the loop, its children stay off too.
		if(enabled && isManuallyDisabled) { return; }	
		SetEnabledInternal(enabled);
		for(int i = 0; i < childElements.Count; i++)
		{
			if(childElements[i] != null)
			{
				childElements[i].SetEnabledRecursively(enabled);
			}
		}
	}

	public virtual void SetText(string text) {
		
	}

	public void DisableInputRecursively()
	{
		// The delegate returns the assigned flag, and DoRecursively ignores that value.
		DoRecursively(delegate(MUIElement x) { return x.runtimeDisableInput = true; });
	}
	
	public void EnableInputRecursively()
	{
		DoRecursively(delegate(MUIElement x) { return x.runtimeDisableInput = false; });
	}
	
	/// <summary>
	/// Runs the delegate on this element before its children (pre-order) and skips null child
	/// entries.
	/// </summary>
	public void DoRecursively(Predicate<MUIElement> predicate)
	{
		predicate(this);
		for(int i = 0; i < childElements.Count; i++)
		{								
			if(childElements[i] != null)
			{
				childElements[i].DoRecursively(predicate);
			}
		}
	}

	public void DoDialog(MUIElement dialogElement)
	{
		MUISystem.instance.AddDialog(this, dialogElement);
	}

	public void UpdateOriginalPosition()
	{
		originalPosition = transform.localPosition;
	}

	public MUIElement GetParent()
	{
		return parentElement;
	}

	public MUIElement GetChild(string name)
	{
		for(int i = 0; i < childElements.Count; i++)
		{
			if(childElements[i] != null && childElements[i].name == name)
			{
				return childElements[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Keeps climbing after a match, so it returns the outermost MUIScreen among this element and
	/// its ancestors, or null if there is none.
	/// </summary>
	public MUIScreen GetScreenParent()
	{
		MUIElement parent = this;
		MUIScreen screen = null;
		while(parent != null)
		{
			MUIScreen casted = parent as MUIScreen;
			if(casted != null)
			{
				screen = casted;
			}
			parent = parent.parentElement;			
		}		
		return screen;
	}

	/// <summary>
	/// Falls back to the GUI size of MUISystem when no screen encloses the element.
	/// </summary>
	public Vector2 GetParentScreenSize()
	{	
		MUIScreen screen = GetScreenParent();
		if(screen != null)
		{						
			return new Vector2(screen.boundsWidth, screen.boundsHeight);
		}		
		return new Vector2(MUISystem.instance.guiWidth, MUISystem.instance.guiHeight);
	}

	/// <summary>
	/// Multiplies localScale and animableScale component by component over this element and every
	/// ancestor. For example, a local scale of (2, 1) under a parent with local scale (0.5, 0.5),
	/// all animable scales being one, gives (1, 0.5).
	/// </summary>
	public virtual Vector2 GetWorldScale()
	{						   
		Vector2 scale = Vector2.Scale(localScale, animableScale);		
		for(MUIElement element = parentElement; element != null; element = element.parentElement)
		{
			scale = Vector2.Scale(Vector2.Scale(scale, element.localScale), element.animableScale);			
		}		
		return scale;			
	}

	/// <summary>
	/// Product of this element's alpha and every ancestor's. For example, 0.5 under a parent at 0.4
	/// gives 0.2.
	/// </summary>
	public float GetWorldAlpha()
	{
		float alpha = this.alpha;
		for(MUIElement element = parentElement; element != null; element = element.parentElement)
		{
			alpha *= element.alpha;			
		}
		return alpha;		
	}

	public int GetAnchorFlags()
	{
		return anchorFlags;
	}

	public Vector3 GetWorldOriginalPosition()
	{
		if(transform.parent != null)
		{			
			return transform.parent.position + originalPosition;
		}
		return originalPosition;
	}
	
	/// <summary>
	/// The bounds are cached and rebuilt through the virtual UpdateCollisionBounds only after a
	/// Bounds dirty mark.
	/// </summary>
	public Rect GetCollisionBounds()
	{
		if(boundsDirty)
		{
			UpdateCollisionBounds();
		}
		return collisionRect;
	}

	public Rect GetNonClippedCollisionBounds()
	{
		if(boundsDirty)
		{
			UpdateCollisionBounds();
		}
		return collisionRectNonClipped;
	}

	public Rect GetScreenBounds()
	{
		Rect collisionBounds = GetCollisionBounds();
		Vector2 wp = Vector2.zero;
		Rect rect = new Rect(collisionBounds.xMin + wp.x, collisionBounds.yMin + wp.y, collisionBounds.width, collisionBounds.height);
		return rect;
	}

	public Rect GetNonClippedScreenBounds()
	{
		Rect collisionBounds = GetNonClippedCollisionBounds();
		Vector2 wp = Vector2.zero;
		Rect rect = new Rect(collisionBounds.xMin + wp.x, collisionBounds.yMin + wp.y, collisionBounds.width, collisionBounds.height);
		return rect;
	}
	
	public virtual Rect GetPreviewBounds()
	{
		return GetNonClippedScreenBounds();
	}

	/// <summary>
	/// True when any bit of the given flag is set in flags, so a combined mask matches if even one
	/// of its bits is present.
	/// </summary>
	public bool HasFlag(MUIElementFlags flag)
	{		
		int flagMask = (int)flag;		
		return ((flags & flagMask) != 0);
	}
	
	/// <summary>
	/// Stores the rectangle and passes the same one to every descendant. Subclasses apply it to
	/// what they draw.
	/// </summary>
	public virtual void Clip(Rect wpClippingRect)
	{
		wpClipRect = wpClippingRect;
		for(int i = 0; i < childElements.Count; i++)
		{						
			if(childElements[i] != null)
			{
				childElements[i].Clip(wpClippingRect);
			}
		}
	}
		
	public virtual void PrimeResources()
	{					
		FindChildren();	
		if(!Application.isPlaying)
		{
			UpdateOriginalPosition();
		}
	}

	/// <summary>
	/// In play mode, a disabled component or inactive object skips itself and its whole subtree. In
	/// the editor it first refreshes originalPosition and handles reparenting, then applies dirty
	/// state and recurses into children.
	/// </summary>
	public virtual void MUIUpdate()
	{	
		if(Application.isPlaying)
		{
			if(!enabled || !gameObject.active) 
			{
				return;
			}			
		}
		if(!Application.isPlaying)
		{
			UpdateOriginalPosition();
		}		
		// Check parent
		if(!Application.isPlaying && transform.parent != oldParent)
		{

			// When an element is dropped onto another element in the editor, it is moved under the
			// transform that the new parent's GetAnchorChild returns.
			if(transform.parent != null)
			{
				MUIElement parentElem = transform.parent.GetComponent<MUIElement>();
				if(parentElem != null)
				{
					Transform anchorChild = parentElem.GetAnchorChild();
					transform.parent = anchorChild;
				}
			}
			if(parentElement != null)
			{
				parentElement.UnregisterChild(this);
			}
			// World scale is measured under the old parent and again under the new one, and
			// localScale is multiplied by their ratio so the on-screen size stays the same. For
			// example, an old world scale of 1 and a new parent scaled by 2 give a factor of 0.5,
			// which halves localScale.
			Vector2 oldWorldScale = GetWorldScale();
			parentElement = null;
			RegisterWithParent();
			Vector2 newWorldScale = GetWorldScale();
			float xParentFactor = oldWorldScale.x / newWorldScale.x;
			float yParentFactor = oldWorldScale.y / newWorldScale.y;
			SetLocalScale(new Vector2(localScale.x * xParentFactor, localScale.y * yParentFactor));
		}
		UpdateDirty();			
		for(int i = 0; i < childElements.Count; i++)
		{			
			if(childElements[i] != null)
			{
				childElements[i].MUIUpdate();
			}
		}	
	}

	/// <summary>
	/// Compares alpha, localScale and animableScale with the last seen values to turn direct writes
	/// into dirty marks, then runs UpdateScale and UpdateAlpha. Each flag is cleared before its
	/// update call, so a mark set during the call is kept for the next pass. Bounds are not handled
	/// here; they rebuild when queried.
	/// </summary>
	protected void UpdateDirty()
	{
		if(alpha != oldAlpha)
		{
			SetAlpha(alpha);
			oldAlpha = alpha;
		}
		if(this.localScale != oldLocalScale)
		{
			SetLocalScale(this.localScale);
			oldLocalScale = this.localScale;
		}
		if(this.animableScale != oldAnimableScale)
		{
			SetAnimableScale(this.animableScale);
			oldAnimableScale = this.animableScale;
		}

		if(scaleDirty)
		{
			scaleDirty = false;
			UpdateScale();			
		}		
		if(alphaDirty)
		{
			alphaDirty = false;
			UpdateAlpha();
		}
	}

	/// <summary>
	/// Marks everything dirty across the subtree; the changes are applied on the next MUIUpdate.
	/// </summary>
	public virtual void Refresh()
	{
		SetDirtyAll();
		for(int i = 0; i < childElements.Count; i++)
		{			
			if(childElements[i] != null)
			{
				childElements[i].Refresh();
			}
		}
	}
	
	// UI HIERARCHY
	public void RegisterWithParent()
	{		
		// Leaves the root list first, so an element is never a root and a child at once. The loop
		// then takes the nearest ancestor transform that has an MUIElement, skipping plain
		// transforms in between. If none is found, the element becomes a root of MUISystem.
		if(parentIsUiSystem)
		{
			MUISystem.UnregisterChildElement(this);
			parentIsUiSystem = false;
		}
		for(Transform parentXform = transform.parent; parentXform != null; parentXform = parentXform.parent)
		{
			parentElement = parentXform.GetComponent<MUIElement>();
			if(parentElement != null)
			{
				parentElement.RegisterChild(this);						
				// A new chain of ancestors changes the world scale, so this subtree must recompute
				// it.
				SetDirty(MUIDirtyUpdate.Scale);				
				break;
			}
		}		
		oldParent = transform.parent;
		if(parentElement == null)
		{
			MUISystem.RegisterChildElement(this);
			parentIsUiSystem = true;
		}
	}

	/// <summary>
	/// Transform that new children are moved under when reparented in the editor. The base element
	/// returns null.
	/// </summary>
	protected virtual Transform GetAnchorChild()
	{
		return null;
	}

	/// <summary>
	/// Ignores duplicates. A newly added child marks bounds dirty here and up the chain.
	/// </summary>
	protected void RegisterChild(MUIElement element)
	{
		if(!childElements.Contains(element))
		{
			childElements.Add(element);
			SetDirty(MUIDirtyUpdate.Bounds);
		}
	}

	protected void UnregisterChild(MUIElement element)
	{
		if(childElements.Remove(element))
		{
			SetDirty(MUIDirtyUpdate.Bounds);
		}
	}

	/// <summary>
	/// Walks descendant transforms depth-first and registers each MUIElement it meets, whose
	/// nearest element ancestor is this one. It does not descend below an element it finds; deeper
	/// elements are registered when that element runs its own FindChildren.
	/// </summary>
	protected void FindChildren()
	{
		Stack<Transform> transformStack = new Stack<Transform>();
		for(int i = 0; i < transform.childCount; i++)
		{
			transformStack.Push(transform.GetChild(i));
		}
		while(transformStack.Count > 0)
		{
			Transform xForm = transformStack.Pop();
			MUIElement element = xForm.GetComponent<MUIElement>();
			if(element != null)
			{
				element.RegisterWithParent();
			}
			else
			{
				for(int i = 0; i < xForm.childCount; i++)
				{
					transformStack.Push(xForm.GetChild(i));
				}
			}
		}	
	}

	/// <summary>
	/// In play mode this sets up the element only once, and only if MUISystem is ready; otherwise
	/// Update retries every frame. In the editor it starts MUISystem if needed and reruns MUIEnable
	/// each time.
	/// </summary>
	protected void OnEnable()
	{
		if(Application.isPlaying)
		{
			if(!initialized && MUISystem.isInitalized)
			{
				MUIEnable();
			}
		}
		else
		{
			if(!MUISystem.isInitalized)
			{
				MUISystem.Init();
			}
			MUIEnable();
		}
	}
	
	protected virtual void Awake()
	{	
		if(!initialized || !Application.isPlaying)
		{
			if(MUISystem.isInitalized)
			{
				MUIEnable();
			}
		}
	}
	
	public virtual void Update()
	{				
		if(!initialized && MUISystem.isInitalized)
		{			
			MUIEnable();					
		}
	}
		
	/// <summary>
	/// In play mode the guard makes this run once; in the editor it reruns. Order: set the Hud
	/// layer unless this is a world element, record the original position in the editor, mark the
	/// element initialized, register existing child elements, mark everything dirty, register with
	/// the system, and finally attach to a parent or become a root.
	/// </summary>
	protected virtual void MUIEnable()
	{			
		if(initialized && Application.isPlaying)
		{
			return;
		}
		if(!isWorldElement)
		{
			gameObject.layer = LayerMask.NameToLayer("Hud");
		}
		if(!Application.isPlaying)
		{
			originalPosition = transform.localPosition;
		}
		initialized = true;
		constructed = true;			
		FindChildren();		
		SetDirtyAll();
		MUISystem.RegisterElement(this);
		RegisterWithParent();			
	}
			
	/// <summary>
	/// Detaches from the parent so its child list no longer holds this element, and marks the
	/// parent's bounds dirty.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if(parentElement != null)
		{
			parentElement.UnregisterChild(this);
			parentElement = null;
		}
	}
	
	/// <summary>
	/// Scales by the ratio of the target size to the current collision bounds. For example, bounds
	/// of 100×50 stretched to 200×200 multiply localScale by (2, 4).
	/// </summary>
	public virtual void StretchToBounds(int width, int height)
	{
		Rect rect = GetCollisionBounds();
		float xParentFactor = width / rect.width;
		float yParentFactor = height / rect.height;            
		SetLocalScale(new Vector2(localScale.x * xParentFactor, localScale.y * yParentFactor));
	}
	
	/// <summary>
	/// Stores both rectangles and clears boundsDirty, so later queries return the cache.
	/// </summary>
	protected void SetCollisionBounds(Rect collRect, Rect nonClippedCollRect)
	{
		boundsDirty = false;
		this.collisionRect = collRect;
		this.collisionRectNonClipped = nonClippedCollRect;
	}
	
	protected virtual void SetEnabledInternal(bool enabled)
	{	
		this.enabled = enabled;		
		this.gameObject.active = enabled;										
		MUISystem.UpdateElementEnabledState(this);
	}
	
	protected virtual void UpdateCollisionBounds()
	{ 
		Rect zeroRect = new Rect(0.0f,0.0f,0.0f,0.0f);
		SetCollisionBounds(zeroRect, zeroRect);
	}
	
	protected virtual void UpdateScale()
	{
		
	}
	
	protected virtual void UpdateAlpha()
	{
		
	}

	protected void SetDirtyAll()
	{		
		SetDirty(MUIDirtyUpdate.Bounds);
		SetDirty(MUIDirtyUpdate.Scale);
		SetDirty(MUIDirtyUpdate.Alpha);		
	}
	
	public enum MUIDirtyUpdate
	{
		Scale,
		Bounds,
		Alpha
	}

	/// <summary>
	/// Scale and Alpha marks go down to all descendants, because their world values include the
	/// ancestors' values. Bounds marks go up to ancestors, since adding or removing a child also
	/// marks bounds.
	/// </summary>
	protected void SetDirty(MUIDirtyUpdate dirtyElement)
	{		
		switch(dirtyElement)
		{
			case MUIDirtyUpdate.Scale:
				scaleDirty = true;
				for(int i = 0; i < childElements.Count; i++)
				{										
					if(childElements[i] != null)
					{
						childElements[i].SetDirty(MUIDirtyUpdate.Scale);
					}
				}
				break;
			case MUIDirtyUpdate.Bounds:
				boundsDirty = true;
				if(parentElement != null)
				{
					parentElement.SetDirty(MUIDirtyUpdate.Bounds);
				}
				break;
			case MUIDirtyUpdate.Alpha:
				alphaDirty = true;
				for(int i = 0; i < childElements.Count; i++)
				{										
					if(childElements[i] != null)
					{
						childElements[i].SetDirty(MUIDirtyUpdate.Alpha);
					}
				}
				break;
		}
	}	

	public override string ToString()
	{
		return name;
	}
}
