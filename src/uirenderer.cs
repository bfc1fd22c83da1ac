using System;
using UnityEngine;
using System.Collections.Generic;

public static class MUIMaterialManager
{
	private const string TRANSPARENT_SHADER_CODE =
		@"
Shader ""Particles/Alpha Blended Z-enabled"" {
Properties {
	_TintColor (""Tint Color"", Color) = (0.5,0.5,0.5,0.5)
	_MainTex (""Particle Texture"", 2D) = ""white"" {}
}
	
Category {
     	Tags { ""Queue"" = ""Transparent"" } 
	// Blend SrcAlpha OneMinusSrcAlpha
    Blend SrcAlpha OneMinusSrcAlpha
	ColorMask RGB
	Cull Back Lighting Off ZWrite On Fog { Mode Off Color (0,0,0,0) }
	BindChannels {
		Bind ""Color"", color
		Bind ""Vertex"", vertex
		Bind ""TexCoord"", texcoord
	}

	SubShader {
		Pass {
			SetTexture [_MainTex] {
				constantColor [_TintColor]
				combine constant * primary
			}
			SetTexture [_MainTex] {
				combine texture * previous DOUBLE
			}
		}
	}
	
	// ---- Single texture cards (does not do color tint)
	SubShader {
		Pass {
			SetTexture [_MainTex] {
				combine texture * primary
			}
		}
	}
}
}
";

	private const string OPAQUE_SHADER_CODE =
		@"
Shader ""Particles/UI Opaque"" {
Properties {
	_TintColor (""Tint Color"", Color) = (0.5,0.5,0.5,0.5)
	_MainTex (""Particle Texture"", 2D) = ""white"" {}
}
	
Category {
     	Tags { ""Queue"" = ""Geometry"" } 
	ColorMask RGB
	Cull Back Lighting Off ZWrite On Fog { Mode Off Color (0,0,0,0) }
	BindChannels {
		Bind ""Color"", color
		Bind ""Vertex"", vertex
		Bind ""TexCoord"", texcoord
	}

	SubShader {
		Pass {
			SetTexture [_MainTex] {
				constantColor [_TintColor]
				combine constant * primary
			}
			SetTexture [_MainTex] {
				combine texture * previous DOUBLE
			}
		}
	}
	
	// ---- Single texture cards (does not do color tint)
	SubShader {
		Pass {
			SetTexture [_MainTex] {
				combine texture * primary
			}
		}
	}
}
}
";


	private const string FONT_SHADER_RES_LOCATION = "Shaders/FRG_DistanceField";

	private static Material spriteMaterial = null;
	private static Material opaqueSpriteMaterial = null;
	private static Material textMaterial = null; //The material where the text is drawn from
	private static bool initialized = false;

	private static Dictionary<MUISpriteMaterialDesc, MUIMaterialPtr> materials = new Dictionary<MUISpriteMaterialDesc, MUIMaterialPtr>();

	public static void Initialize()
	{
		if(initialized)
			return;
	
		Shader fontShader = Util.ResourcesLoad(FONT_SHADER_RES_LOCATION, typeof(Shader)) as Shader;
		if(fontShader == null)
			GeneratedPlugin.DebugLogError("Cannot find font shader at " + FONT_SHADER_RES_LOCATION + "!");
		
		// The sprite materials are built from the shader source strings above, while the text
		// material needs the distance-field shader loaded from resources. Only the ones missing
		// are built, so a surviving one is kept.
		if(spriteMaterial == null)
			spriteMaterial = new Material(TRANSPARENT_SHADER_CODE);
		if(opaqueSpriteMaterial == null)
			opaqueSpriteMaterial = new Material(OPAQUE_SHADER_CODE);
		if(textMaterial == null)
			textMaterial = new Material(fontShader);
		
		initialized = true;
	}

	//Finds the shared material that fits the description. Checked in the order text; opaque sprite; sprite
	//If no material is created that fits the description exactly, a new one is created.
	//Materials that are not referenced by anything must be released with ReleaseMaterial.
	public static Material GetMaterial(MUISpriteMaterialDesc matDesc)
	{
		// If any base material was lost, for example destroyed on a scene or editor reload, the
		// lost ones are rebuilt before use.
		if(spriteMaterial == null || textMaterial == null || opaqueSpriteMaterial == null)
			initialized = false;
		
		if(!initialized)
			Initialize();

		MUIMaterialPtr matPtr = null;
		materials.TryGetValue(matDesc, out matPtr);
		Material mat;
		// A cached entry whose material has been destroyed is treated as missing. It is replaced
		// by a fresh entry whose count starts again at 1.
		if(matPtr == null || matPtr.material == null)
		{
			if(matDesc.isText)
			{
				// Each text material is a copy of the base font material, carrying its own
				// distance-field thresholds and outline colour taken from the description.
				mat = new Material(textMaterial);	
				mat.SetTexture("_ControlTex", matDesc.ctrlTexture);
				mat.SetFloat("_AlphaMin", matDesc.distFieldAlphaMin);
				mat.SetFloat("_AlphaMax", matDesc.distFieldAlphaMax);
				mat.SetFloat("_OutlineAlphaMin", matDesc.distFieldOutlineMin);
				mat.SetFloat("_OutlineAlphaMax", matDesc.distFieldOutlineMax);
				mat.SetColor("_OutlineColor", matDesc.outlineColor);
			}
			else if(matDesc.isOpaque)
			{
				mat = new Material(opaqueSpriteMaterial);
			}
			else
			{
				mat = new Material(spriteMaterial);
				
			}
			mat.mainTexture = matDesc.mainTexture;
			
			// The new pointer starts with refCount 1, which counts this caller. Every GetMaterial
			// call must be matched by exactly one ReleaseMaterial call.
			materials[matDesc] = new MUIMaterialPtr(mat);
		}
		else
		{
			// A cache hit only adds a reference. Two equal descriptions always share one Material,
			// so changing its properties affects every user.
			++matPtr.refCount;
			mat = matPtr.material;
		}
		return mat;
	}

	//Releases the material pointer. If all pointers are released, the material is destroyed.
	public static void ReleaseMaterial(MUISpriteMaterialDesc matDesc)
	{
		// A description that was never requested, or whose material is already gone, is ignored.
		if(materials.ContainsKey(matDesc))
		{
			MUIMaterialPtr matPtr = materials[matDesc];
			--matPtr.refCount;
			
			if(matPtr.refCount == 0)
			{
				// Destroy is not allowed outside play mode, so the editor destroys the material
				// immediately instead.
				if(!Application.isPlaying) // in editor
					GameObject.DestroyImmediate(matPtr.material);
				else
					GameObject.Destroy(matPtr.material);
				// Removing the entry means the next request for this description creates a new
				// material.
				materials.Remove(matDesc);
			}
		}
	}
}

/// <summary>
/// Reference-counted holder for one shared material, keyed by its description in
/// MUIMaterialManager.
/// </summary>
public class MUIMaterialPtr
{
	public MUIMaterialPtr(Material mat)
	{
		this.material = mat;
	}
	public Material material;
	public int refCount = 1;
}

//Describes a sprite material. Used by MUIMaterialManager to determine which material to return
public class MUISpriteMaterialDesc
{
	//The texture to draw the sprite from
	public Texture2D mainTexture;
	//The texture to use as a control texture (used only by the text shaders)
	public Texture2D ctrlTexture;
	//True if the material describes a text material
	public bool isText;
	//True if the material is an opaque sprite material
	public bool isOpaque;
	public float distFieldAlphaMin;
	public float distFieldAlphaMax;
	public float distFieldOutlineMax;
	public float distFieldOutlineMin;
	
	public Color color;
	
	//text Outline color
	public Color outlineColor;

	public MUISpriteMaterialDesc()
	{
	}
	//This constructor is used to describe a non-text sprite material
	public MUISpriteMaterialDesc(Texture2D mainTex, bool isOpaque)
	{
		this.mainTexture = mainTex;
		this.isText = false;
		this.isOpaque = isOpaque;
	}

	//This constructor is used to describe a text material
	public MUISpriteMaterialDesc(Texture2D mainTexture, Texture2D ctrlTexture,
		float alphaMin, float alphaMax, float outlineMin, float outlineMax, Color color, Color outlineColor)
	{
		this.mainTexture = mainTexture;
		this.ctrlTexture = ctrlTexture;
		this.distFieldAlphaMin = alphaMin;
		this.distFieldAlphaMax = alphaMax;
		this.distFieldOutlineMin = outlineMin;
		this.distFieldOutlineMax = outlineMax;
		this.color = color;
		this.outlineColor = outlineColor;
		this.isText = true;
	}
	
	/// <summary>
	/// Two descriptions are equal only if every field matches, textures included. This is what lets
	/// the dictionary find a cached material.
	/// </summary>
	public override bool Equals(System.Object obj)
	{
	    // If parameter is null return false.
	    if (obj == null)
	    {
	        return false;
	    }
	
	    // If parameter cannot be cast to MUISpriteMaterialDesc return false.
	    MUISpriteMaterialDesc p = obj as MUISpriteMaterialDesc;
	    if (p == null)
	    {
	        return false;
	    }
	
	    // Return true if the fields match:
	    if(
	       this.mainTexture == p.mainTexture && 
	       this.ctrlTexture == p.ctrlTexture &&
	       this.distFieldAlphaMin == p.distFieldAlphaMin &&
	       this.distFieldAlphaMax == p.distFieldAlphaMax &&
	       this.distFieldOutlineMin == p.distFieldOutlineMin &&
	       this.distFieldOutlineMax == p.distFieldOutlineMax &&
	       this.isText == p.isText &&
		   this.isOpaque == p.isOpaque && 
	       this.color == p.color &&
	       this.outlineColor == p.outlineColor)
	    {
	        return true;
	    }
	    else
	    {
	        return false;
	    }
	}
	
	public bool Equals(MUISpriteMaterialDesc desc)
	{
	    // If parameter is null return false.
	    if (desc == null)
	    {
	        return false;
	    }
	    // Return true if the fields match:
	    if(
	       this.mainTexture == desc.mainTexture && 
	       this.ctrlTexture == desc.ctrlTexture &&
	       this.distFieldAlphaMin == desc.distFieldAlphaMin &&
	       this.distFieldAlphaMax == desc.distFieldAlphaMax &&
	       this.distFieldOutlineMin == desc.distFieldOutlineMin &&
	       this.distFieldOutlineMax == desc.distFieldOutlineMax &&
	       this.isText == desc.isText &&
		   this.isOpaque == desc.isOpaque &&
	       this.color == desc.color &&
	       this.outlineColor == desc.outlineColor)
	    {
	        return true;
	    }
	    else
	    {
	        return false;
	    }
	}
	
	/// <summary>
	/// XOR of the same fields that Equals compares, so equal descriptions always produce equal
	/// hashes. A null texture contributes 0.
	/// </summary>
	public override int GetHashCode()
    {
		int textureHash = mainTexture != null ? mainTexture.GetHashCode() : 0;
		int ctrlTexHash = ctrlTexture != null ? ctrlTexture.GetHashCode() : 0;
        return (textureHash ^ ctrlTexHash ^ distFieldAlphaMin.GetHashCode() ^ distFieldAlphaMax.GetHashCode() ^ distFieldOutlineMin.GetHashCode() ^ distFieldOutlineMax.GetHashCode() ^ isText.GetHashCode() ^ isOpaque.GetHashCode() ^ color.GetHashCode() ^ outlineColor.GetHashCode());
    }
}

/// <summary>
/// Stacks child objects one after another, vertically downward or horizontally rightward, and keeps
/// a combined world-space bounds that follows this transform's moves and scale.
/// </summary>
[ExecuteInEditMode]
public class MUIMultiBounds : MonoBehaviour
{
	public Bounds bounds;
	public List<GameObject> boundsObjects = new List<GameObject>();
	public List<Vector3> boundsObjectExtents = new List<Vector3>();
	Vector3 lastPosition;
	Vector3 lastScale = Vector3.one;
	bool init = false;

	void Init()
	{
		if(!init)
		{
			init = true;
			bounds = new Bounds(transform.position, Vector3.zero);
			lastPosition = transform.position;
			lastScale = transform.lossyScale;
		}
	}

	public void clear()
	{
		bounds = new Bounds(transform.position, Vector3.zero);
		lastPosition = transform.position;
		// Detaching shrinks childCount, so index 0 always holds the next remaining child.
		while(transform.childCount > 0)
		{
			Transform child = transform.GetChild(0);
			child.parent = null;
		}

		boundsObjects.Clear();
		boundsObjectExtents.Clear();
	}

	void Start()
	{
		Init();
	}

	/// <summary>
	/// The list is read from index 0, so at least one collider is expected.
	/// </summary>
	static Bounds GetBoundsFromColliderList(Collider[] colliders)
	{
		Bounds newColliderBounds = colliders[0].bounds;
		for(int i = 1; i < colliders.Length; i++)
		{
			newColliderBounds.Encapsulate(colliders[i].bounds);
		}
		return newColliderBounds;
	}
	
	public Vector3 GetExtentsForObject(int idx)
	{
		return boundsObjectExtents[idx];
	}
	
	public static Bounds GetBoundsFromObject(GameObject obj)
	{		
		Collider[] newColliders = obj.GetComponentsInChildren<Collider>();
		if(newColliders.Length == 0)
		{
			GeneratedPlugin.DebugLogError(obj.name + " needs a collider");
		}
		return GetBoundsFromColliderList(newColliders);
	}
	
	public void AddBoundsObject(GameObject newObject)
	{
		AddBoundsObject(newObject, true);
	}
	
	public void AddBoundsObject(GameObject newObject, bool isVertical)
	{
		Init();
		boundsObjects.Add(newObject);
		// A placeholder is added first so the extents list keeps the same index as boundsObjects.
		boundsObjectExtents.Add(Vector3.zero);
		newObject.transform.parent = transform;
		Bounds newObjectBounds = GetBoundsFromObject(newObject);
		boundsObjectExtents[boundsObjectExtents.Count - 1] = newObjectBounds.extents;
		
		Vector3 newExtents = newObjectBounds.extents;
		Vector3 newCenter = newObjectBounds.center;
		
		Vector3 boundExtents = bounds.extents;
		Vector3 boundCenter = bounds.center;
		
		if(isVertical)
		{
			// This puts the top of the new object at the bottom of the current bounds. Example:
			// bounds center y 0, extents 0; new center y 5, extents 2; the offset is 0-5-2-0 = -7,
			// which moves the center to -2 and the top edge to 0.
			float verticalOffset = boundCenter.y - newCenter.y - newExtents.y - boundExtents.y;
			// The offset is measured in world units, so it is divided by this transform's world
			// scale to get a local offset.
			newObject.transform.localPosition += new Vector3(0, verticalOffset / transform.lossyScale.y, 0);
			// Only the stacking axis is kept; x and z are reset to this container's origin.
			newObject.transform.localPosition = new Vector3(0, newObject.transform.localPosition.y, 0);
		}
		else
		{
			// This puts the left edge of the new object at the right edge of the current bounds.
			// Example: bounds center x 0, extents 3; new center 1, extents 2; the offset is
			// 0-1+2+3 = 4, which moves the center to 5 and the left edge to 3.
			float horizontalOffset = boundCenter.x - newCenter.x + newExtents.x + boundExtents.x;
			newObject.transform.localPosition += new Vector3(horizontalOffset / transform.lossyScale.x, 0, 0);
			newObject.transform.localPosition = new Vector3(newObject.transform.localPosition.x, 0, 0);
		}
		
		// The bounds are measured again because the object has moved.
		newObjectBounds = GetBoundsFromObject(newObject);
			
		bounds.Encapsulate(newObjectBounds);
		
		Update();
	}

	void UpdateScaledBounds()
	{
		Vector3 newScale = transform.lossyScale;
		// The ratio of new scale to old scale is applied, not the absolute scale. Example:
		// lossyScale going from 1 to 2 doubles the extents and doubles the center's distance from
		// this transform.
		Vector3 scaleDifference = new Vector3(newScale.x / lastScale.x, newScale.y / lastScale.y, newScale.z / lastScale.z);
		lastScale = newScale;
		bounds.extents = Vector3.Scale(bounds.extents, scaleDifference);
		Vector3 anchorDist = bounds.center - transform.position;
		anchorDist = Vector3.Scale(anchorDist, scaleDifference);
		bounds.center = transform.position + anchorDist;
	}

	public void Update()
	{
		// The bounds are moved by the position change, so anchoring stays valid without measuring
		// the children again.
		if(lastPosition != transform.position)
		{
			bounds.center += transform.position - lastPosition;
			lastPosition = transform.position;
		}
		
		if(lastScale != transform.lossyScale)
		{
			UpdateScaledBounds();
		}
	}

	void OnDrawGizmos()
	{
		Vector3 center = bounds.center;
		Vector3 extents = bounds.extents;

		Gizmos.DrawLine(center + new Vector3(extents.x, extents.y, 0), center + new Vector3(-extents.x, extents.y, 0));
		Gizmos.DrawLine(center + new Vector3(extents.x, -extents.y, 0), center + new Vector3(-extents.x, -extents.y, 0));
		Gizmos.DrawLine(center + new Vector3(extents.x, -extents.y, 0), center + new Vector3(extents.x, extents.y, 0));
		Gizmos.DrawLine(center + new Vector3(-extents.x, -extents.y, 0), center + new Vector3(-extents.x, extents.y, 0));
	}
}

//A simple object container
[ExecuteInEditMode]
public class MUIObject : MUIElement
{
	protected override void UpdateScale()
	{
		base.UpdateScale();
	}
	
	protected override void UpdateAlpha()
	{
		base.UpdateAlpha();
	}
	
	/// <summary>
	/// Also sets the active state of every descendant. The walk uses an explicit stack instead of
	/// recursion, and this object's own GameObject is left to the base class.
	/// </summary>
	protected override void SetEnabledInternal(bool enabled)
	{
		base.SetEnabledInternal(enabled);
		
		//Make sure we're initialized
		if(!initialized)
			MUIEnable();
		
		//depth-first walk over all child transforms
		Stack<Transform> transformStack = new Stack<Transform>();
		Transform transformToCheck = transform;
		while(true)
		{
			//Iterate over the children of this transform: set this object's enabled state and add to the stack
			for(int i = 0; i < transformToCheck.childCount; ++i)
			{
				Transform childTransform = transformToCheck.GetChild(i);
				childTransform.gameObject.active = enabled;
				transformStack.Push(childTransform);
			}
			
			if(transformStack.Count == 0)
				break;
			
			transformToCheck = transformStack.Pop();
		}
	}
}
//The screen: an entity that contains all of the other MUIElements
[ExecuteInEditMode]
public class MUIScreen : MUIElement
{
	private static MUIElement _dummyElement = null;
	GameObject objAnchorChild;
	private Dictionary<string, List<MUIElement>> elements = new Dictionary<string, List<MUIElement>>();
	
	[HideInInspector]
	public int boundsWidth = -1;
	[HideInInspector]
	public int boundsHeight = -1;
	
	int oldBoundsWidth = -1;
	int oldBoundsHeight = -1;

	public static MUIElement dummyElement
	{
		get
		{
			if(_dummyElement == null)
			{
				//Make sure that we replace dummy elements that may be destroyed periodically in the editor
				MUIElement[] existingDummyElems = MUISystem.instance.GetComponentsInChildren<MUIElement>();
				// The first element found under MUISystem is kept as the dummy; any others from
				// index 1 on are destroyed so only one remains.
				for(int i = 1; i < existingDummyElems.Length; ++i)
				{
					if(Application.isPlaying)
						GameObject.Destroy(existingDummyElems[i].gameObject);
					else
						GameObject.DestroyImmediate(existingDummyElems[i].gameObject);
				}
				
				_dummyElement = MUISystem.instance.GetComponentInChildren<MUIElement>();
				if (_dummyElement == null)
				{
					// Create dummy element and make it a child of MUISystem
					GameObject objDummy = new GameObject("DummyUIElement");
					_dummyElement = objDummy.AddComponent<MUIElement>();
					
					objDummy.transform.parent = MUISystem.instance.transform;
				}
				
			}
			return _dummyElement;
		}
	}
		
	// Retrieves the MUIElement by name
	// If multiple MUIElements have the same name, this returns the first
	// If no MUIElements have the name passed in, this returns an instance of a 
	// dummy element that can be used without causing exceptions
	public MUIElement this[string elemName]
	{
		get
		{
			// The name map is built lazily the first time an element is requested.
			if (!initialized)
			{
				MUIEnable();
				FindChildren();
			}
			
			List<MUIElement> eln;
			if(!elements.TryGetValue(elemName, out eln))
			{
				// Element does not exist at all
				GeneratedPlugin.DebugLogWarning("UI ERROR: Cannot find element with the name \"" + elemName + "\"!");
				return dummyElement;
			}
			
			if (eln.Count == 0)
				return dummyElement;
			if (eln.Count > 1)
				GeneratedPlugin.DebugLogWarning("UI WARNING: Found multiple elements with the same name \"" + elemName + "\"!");
			return eln[0];
		}
	}

	public void FitBoundsToContent()
	{
		float screenMinX = float.MaxValue;
		float screenMaxX = float.MinValue;
		float screenMinY = float.MaxValue;
		float screenMaxY = float.MinValue;
		
		// With no children or no anchor, the bounds collapse to a zero-size rectangle at the
		// origin.
		if(childElements.Count == 0 || objAnchorChild == null)
		{
			screenMinX = 0;
			screenMaxX = 0;
			screenMinY = 0;
			screenMaxY = 0;
		}
		else
		{
			Vector3 anchorPos = objAnchorChild.transform.position;
		
			//Get the maximum/minimum x/y positions of all MUIElements contained by the screen
			for(int i = 0; i < childElements.Count; ++i)
			{
				if(childElements[i] == null)
					continue;
				Rect elemSize = childElements[i].GetNonClippedScreenBounds();
				Vector3 elemPos = childElements[i].transform.position;
				
				// Extents are measured relative to the anchor child, so the result does not depend
				// on where the screen sits.
				screenMinX = Mathf.Min(screenMinX, elemPos.x + elemSize.xMin - anchorPos.x);
				screenMinY = Mathf.Min(screenMinY, elemPos.y + elemSize.yMin - anchorPos.y);
				screenMaxX = Mathf.Max(screenMaxX, elemPos.x + elemSize.xMax - anchorPos.x);
				screenMaxY = Mathf.Max(screenMaxY, elemPos.y + elemSize.yMax - anchorPos.y);
			}
		}
		
		//Create a real rectangle in screen space
		boundsWidth = (int)(screenMaxX - screenMinX);
		boundsHeight = (int)(screenMaxY - screenMinY);
		// Example: minX -50 and maxX 150 give width 200 and center x 50, so each child below is
		// moved by -50 to center the content on the origin.
		Vector3 position = new Vector3(screenMinX + boundsWidth * 0.5f, screenMinY + boundsHeight * 0.5f, 0);
		
		//Recenter the MUIElements contained by the screen based on the new rectangle
		for(int i = 0; i < childElements.Count; ++i)
		{
			if(childElements[i] == null)
				continue;
			childElements[i].transform.position -= position;
			// The shifted position becomes the element's new rest position.
			childElements[i].UpdateOriginalPosition();
		}
		
		
		// Mark that we need to update collision
		SetDirty(MUIDirtyUpdate.Bounds);
	}
	
	protected override void MUIEnable()
	{
		// In the editor this runs every time, so renamed or added elements are picked up again.
		if(initialized && Application.isPlaying)
			return;
		Init();
		base.MUIEnable();
	}
	
	public override void MUIUpdate()
	{
		if(Application.isPlaying)
		{
			if((!enabled) || (!gameObject.active))
				return;
		}
		
		// Also catches width and height written directly to the public fields, which bypass
		// StretchToBounds.
		if(oldBoundsWidth != boundsWidth || oldBoundsHeight != boundsHeight)
		{
			SetDirty(MUIDirtyUpdate.Bounds);
			oldBoundsWidth = boundsWidth;
			oldBoundsHeight = boundsHeight;
		}
		
		base.MUIUpdate();
	}
	
	public override void StretchToBounds(int width, int height)
	{
		boundsWidth = width;
		boundsHeight = height;
		SetDirty(MUIDirtyUpdate.Bounds);
	}
	

	protected override Transform GetAnchorChild()
	{
		if(objAnchorChild == null)
			return null;
		return objAnchorChild.transform;
	}
	
	protected override void UpdateCollisionBounds()
	{
		// The rectangle is centered on the screen origin, which matches the recentering done in
		// FitBoundsToContent.
		Rect newCollisionBounds = new Rect(-boundsWidth * 0.5f, -boundsHeight * 0.5f, boundsWidth, boundsHeight);
		Rect nonClippedCollisionBounds = new Rect(-boundsWidth * 0.5f, -boundsHeight * 0.5f, boundsWidth, boundsHeight);
		
		SetCollisionBounds(newCollisionBounds, nonClippedCollisionBounds);
	}
	
	protected void Init ()
	{
		// Make sure we have a viewport
		if(boundsWidth < 0 || boundsHeight < 0)
		{
			// Make sure we have the system instance
			if (MUISystem.instance != null)
			{
			    boundsWidth = MUISystem.instance.guiWidth;
				boundsHeight = MUISystem.instance.guiHeight;
			}
			else
			{
				boundsWidth = 32;
				boundsHeight = 32;
			}
		}
		
		if(objAnchorChild == null)
		{
			// An existing "uiScreen" child is reused so that repeated Init calls do not create
			// extra anchors.
			Transform objAnchor = transform.FindChild("uiScreen");
			if(objAnchor != null)
				objAnchorChild = objAnchor.gameObject;
		}
		if(objAnchorChild == null)
		{
			// Create the anchor child at the screen's origin
			objAnchorChild = new GameObject("uiScreen");
			objAnchorChild.transform.parent = transform;
			objAnchorChild.transform.localPosition = Vector3.zero;
		}

		List<MUIElement> elmts = Util.GetAllComponents<MUIElement>(transform);
		// The map is rebuilt from scratch. Elements sharing a name are kept in order in one list,
		// and the indexer returns the first.
		elements.Clear();
		for(int i = 0; i < elmts.Count; ++i)
		{
			List<MUIElement> elmntList;
			if(!elements.TryGetValue(elmts[i].name, out elmntList))
				elmntList = new List<MUIElement>();
			elmntList.Add(elmts[i]);
			elements[elmts[i].name] = elmntList;
		}
	}
	
	public override void Replace(string keyIn, System.Object replacement)
	{
		// Only string replacements whose key matches this screen's key are handled; "mui_hide" and
		// "mui_show" toggle the screen and all other values are ignored.
		if (string.Equals(replacementKey, keyIn) && replacement.GetType() == typeof(string))
		{
			string replace = (string)replacement;
			
			if (replace == "mui_hide")
				SetEnabled(false);
			else if (replace == "mui_show")
				SetEnabled(true);
		}
	}
}

//Represents a slider UI element
//This class also implements non-clipped (full-size) rendering, but is slightly different than the superclass
public class MUISlider : MUIImage
{	
	[HideInInspector]
	public MUISlideDirection direction;
	[HideInInspector]
	public int maximumSlidePixels;
	[HideInInspector]
	public bool scaleWithContent;
	[HideInInspector]
	//Used by GUIList
	public bool usedForLists = true;
	
	/// <summary>
	/// The slider moves between startPos, which is its original position, and endPos; scrollPct is
	/// a 0..1 fraction along that path.
	/// </summary>
	Vector3 startPos;
	Vector3 endPos;
	//Percentage from start to end
	float scrollPct;
	float lastScrollPct = -1;
	
	//"Full-size" rectangle preview bounds for drawing
	Rect previewBounds;
	
	Vector2 contentScale = Vector2.one;
	[HideInInspector]
	public float minimumScale = 0.1f;
		
	public void SetSliderProperties(MUISlideDirection slideDirection, int maximumSlidePixels, bool usedForLists)
	{
		this.direction = slideDirection;
		// Negative slide lengths are treated as 0.
		this.maximumSlidePixels = Mathf.Max(0, maximumSlidePixels);
		this.usedForLists = usedForLists;
		SetDirty(MUIDirtyUpdate.Bounds);

	}
	
	//Sets the percentage from the initial position (original position) to the end position
	public void SetScrollValue(float pct)
	{
		if(!initialized)
			MUIEnable();
		scrollPct = Mathf.Clamp01(pct);
		// The first call always fires SliderChanged, because lastScrollPct starts at -1.
		if(scrollPct != lastScrollPct || lastScrollPct < 0f)
		{
			DoEvent(MUIEvent.SliderChanged);
			lastScrollPct = scrollPct;
		}
		UpdateCollisionBounds();
		// Linear interpolation: with pct 0.5, start 0 and end 200, the slider is placed at 100.
		transform.localPosition = startPos + (endPos - startPos) * scrollPct;
	}

	//Scrolls the scroll value using the Time.deltaTime
	public void ScrollScrollValue(bool right)
	{
		float delta = Time.deltaTime;
		// A near-zero frame time, for example while paused, is replaced by about one 30 fps frame
		// so that scrolling still advances.
		if (delta < 0.001f)
			delta = 0.033f;
		
		float scrollAmt = GetScrollValue();
		const float TIME_TO_TRAVERSE_FALLBACK = 1f;
		// A full 0..1 traverse takes about one second. At 60 fps each call moves roughly 0.0167.
		float dist = TIME_TO_TRAVERSE_FALLBACK * delta;
		if (right)
			scrollAmt += dist;
		else
			scrollAmt -= dist;
		
		SetScrollValue(scrollAmt);
	}
	
	
	public void SetContentScale(Vector2 contentScale)
	{
		this.contentScale = contentScale;
		SetDirty(MUIElement.MUIDirtyUpdate.Scale);
		UpdateCollisionBounds();
	}
	
	public override Vector2 GetWorldScale()
	{
		Vector2 uiScale = base.GetWorldScale();
		// The content scale multiplies the inherited world scale on each axis.
		uiScale = Vector2.Scale(uiScale, contentScale);
		return uiScale;
	}
	
	public float GetScrollValue()
	{
		return scrollPct;
	}
	
	public override Rect GetPreviewBounds()
	{
		// Called for its side effect of having the preview bounds computed.
		GetNonClippedCollisionBounds();
		Vector2 offset = Vector2.zero;
		return new Rect(previewBounds.xMin + offset.x, previewBounds.yMin + offset.y, previewBounds.width, previewBounds.height);
	}
	
	protected override void MUIEnable()
	{
		if(initialized && Application.isPlaying)
			return;
			
		if(!constructed)
		{
			acceptsInput = true;
		}
		// The endpoints depend on the original position and the bounds, so they are computed
		// before base enable runs.
		UpdateScrollEndpoints();
		
		base.MUIEnable();
	}
	
	void UpdateScrollEndpoints()
	{
		//Compute the start and end positions of the slide
		Rect collisionBounds = GetNonClippedCollisionBounds();
		Vector3 newScrollAmount = new Vector3();
		
		switch(direction)
		{
		case MUISlideDirection.Top:
			// The travel distance is the slide length minus the element's own size. Example:
			// maximumSlidePixels 300 and height 100 give 200 pixels of travel upward.
			newScrollAmount = new Vector3(0, maximumSlidePixels - collisionBounds.height, 0);
			break;
		case MUISlideDirection.Bottom:
			newScrollAmount = new Vector3(0, -(maximumSlidePixels - collisionBounds.height), 0);
			break;
		case MUISlideDirection.Left:
			newScrollAmount = new Vector3(-(maximumSlidePixels - collisionBounds.width), 0, 0);
			break;
		case MUISlideDirection.Right:
			newScrollAmount = new Vector3(maximumSlidePixels - collisionBounds.width, 0, 0);
			break;
		}
		
		startPos = originalPosition;
		endPos = startPos + newScrollAmount;
	}
	
	
	protected override void UpdateCollisionBounds()
	{
		Rect newCollisionBounds, newNonClippedBounds;
		if(sprite != null)
		{
			newCollisionBounds = sprite.GetBounds();
			newNonClippedBounds = sprite.GetNonClippedBounds();
			
			float newXMin = newNonClippedBounds.xMin;
			float newYMin = newNonClippedBounds.yMin;
			float newWidth = newNonClippedBounds.width;
			float newHeight = newNonClippedBounds.height;
			
			
			switch(direction)
			{
			case MUISlideDirection.Bottom:
				// Bottom and Left extend the preview backward from the element's edge. Example:
				// yMin 0, height 100 and slide length 300 give yMin -200 with a height of 300
				// after falling through to Top.
				newYMin -= maximumSlidePixels - newNonClippedBounds.height;
				goto case MUISlideDirection.Top;
			case MUISlideDirection.Top:
				newHeight = maximumSlidePixels;
				break;
			case MUISlideDirection.Left:
				newXMin -= maximumSlidePixels - newNonClippedBounds.width;
				goto case MUISlideDirection.Right;
			case MUISlideDirection.Right:
				newWidth = maximumSlidePixels;
				break;
			}
			
			previewBounds = new Rect(newXMin, newYMin, newWidth, newHeight);
			
			newCollisionBounds = new Rect(newCollisionBounds.xMin, newCollisionBounds.yMin, newCollisionBounds.width, newCollisionBounds.height);
			newNonClippedBounds = new Rect(newNonClippedBounds.xMin, newNonClippedBounds.yMin, newNonClippedBounds.width, newNonClippedBounds.height);
		}
		else
		{
			newCollisionBounds = new Rect(0, 0, 0, 0);
			newNonClippedBounds = newCollisionBounds;
			previewBounds = newCollisionBounds;
		}
		
		
		
		SetCollisionBounds(newCollisionBounds, newNonClippedBounds);
		
		// The endpoints are derived from these bounds, so they are refreshed every time the bounds
		// change.
		UpdateScrollEndpoints();
	}
}
