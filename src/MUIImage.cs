/*
 * UI element that draws one image through an MUISprite on a child GameObject named uiSprite, which
 * MUIEnable finds or creates. The texture comes either from an MUITextureAsset, whose texture,
 * coordinates, opacity and scale-nine borders are copied to the sprite, or at runtime from
 * SetTexture. Scale, alpha, clipping and color are passed on to the sprite, and its bounds become
 * the element's collision bounds. Each sprite rebuild marks those bounds dirty. MUIUpdate checks
 * for edited clip rectangles and asset changes before updating the sprite and the base element.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MUIImage : MUIElement
{
	[HideInInspector]
	public MUITextureAsset textureAsset = null;		
	[HideInInspector]
	[SerializeField]
	public bool isOpaque;
	/// <summary>
	/// Can be set directly. MUIUpdate compares it with oldClipRect and applies changes through
	/// Clip.
	/// </summary>
	[HideInInspector]
	public Rect clipRect;

	[SerializeField]
	[HideInInspector]
	protected GameObject objSprite;
	[SerializeField]
	[HideInInspector]
	protected MUISprite sprite;

	private Texture2D texture;
	private Color color = Color.white;
	private Rect texCoords;
    private Rect oldClipRect;
	private int oldScale9GridLeft;
	private int oldScale9GridRight;
	private int oldScale9GridTop;
	private int oldScale9GridBottom;
	private bool oldScale9GridHideCenter;

	/// <summary>
	/// Texture and coordinates from before the first replacement. Replace restores them for the
	/// names restoreMUIImage and mui_show.
	/// </summary>
	private Texture2D originalTex;
	private Rect originalRect = new Rect(0.0f,0.0f, 1.0f, 1.0f);	

	public void SetImageTexture(MUITextureAsset textureAssetIn)
	{
		textureAsset = textureAssetIn;
		InitTextureFromTexAsset();
	}
	
	/// <summary>
	/// Reports the sprite's size, or 0 while there is no sprite.
	/// </summary>
	internal float width
	{
		get { if(sprite != null) return sprite.width; return 0; }
	}

	internal float height
	{
		get { if(sprite != null) return sprite.height; return 0; }		
	}
	// Use this for runtime
	public void SetTexture(Texture2D texture, Rect texCoords)
	{
		// Does nothing outside play mode. Clearing textureAsset detaches the image from its asset,
		// so asset opacity and scale-nine tracking stop applying.
		if(!Application.isPlaying)
		{			
			return;
		}
		textureAsset = null;
		this.texture = texture;
		this.texCoords = texCoords;		
		UpdateSpriteTexture();
	}
	
	public void SetColor(Color color)
	{
		this.color = color;
		if(sprite != null)
		{
			sprite.SetColor(color);
		}
	}

	/// <summary>
	/// Passes the value to the sprite only when it actually changes.
	/// </summary>
	public void SetOpaque(bool isOpaque)
	{
		if(isOpaque != this.isOpaque)
		{
			this.isOpaque = isOpaque;
			if(sprite != null)
			{
				sprite.SetOpaque(isOpaque);
			}
		}
	}
	
	/// <summary>
	/// Records the asset's border values so MUIUpdate can spot later edits, then applies them to
	/// the sprite. Without an asset it does nothing.
	/// </summary>
	public void UpdateScale9Grid() 
	{
		if(textureAsset != null)
		{
			oldScale9GridLeft = textureAsset.scale9GridBorderLeft;
			oldScale9GridRight = textureAsset.scale9GridBorderRight;
			oldScale9GridTop = textureAsset.scale9GridBorderTop;
			oldScale9GridBottom = textureAsset.scale9GridBorderBottom;
			oldScale9GridHideCenter = textureAsset.scale9GridHideCenter;
			sprite.SetScale9Grid(textureAsset.scale9GridBorderLeft, textureAsset.scale9GridBorderRight, textureAsset.scale9GridBorderTop, textureAsset.scale9GridBorderBottom, textureAsset.scale9GridHideCenter);
		}
	}
	
	void InitTextureFromTexAsset() 
	{					
		if(textureAsset != null) 
		{			
			texture = textureAsset.texture;
			texCoords = textureAsset.GetTexCoord();
			UpdateSpriteTexture();
		}
	}
	
	/// <summary>
	/// Asset opacity replaces isOpaque only when both a texture and an asset are set; otherwise the
	/// current isOpaque is used.
	/// </summary>
	public void UpdateSpriteTexture()
	{
		if(texture != null && textureAsset != null)
		{
			SetOpaque(textureAsset.useOpaqueShader);
		}
		sprite.SetTexture(texture, texCoords, isOpaque);		
	}

	/// <summary>
	/// Without a sprite, nothing is stored and nothing is passed to children.
	/// </summary>
	public override void Clip(Rect wpClippingRect)
	{
		if(sprite == null)
		{
			return;
		}
		clipRect = wpClippingRect;		
		sprite.Clip(wpClippingRect);	
		base.Clip(wpClippingRect);
	}

	public Texture2D GetImageTexture()
	{
		return texture;	
	}

	/// <summary>
	/// Runs the base setup only inside the editor, and not while MUISystem.simulateBuild is set.
	/// </summary>
	public override void PrimeResources()
	{
		if(!Application.isEditor || MUISystem.simulateBuild)
			return;
			
		base.PrimeResources();
	}

	protected override Transform GetAnchorChild()
	{
		if(objSprite == null)
		{
			return null;
		}
		return objSprite.transform;
	}
	
	/// <summary>
	/// After the base setup, reuses an existing uiSprite child before creating a new one, and makes
	/// sure it carries an MUISprite.
	/// </summary>
	protected override void MUIEnable()
	{	 	
		if(initialized && Application.isPlaying)
		{
			return;
		}		
		base.MUIEnable();	
		
		if(objSprite == null)
		{
			Transform oldChild = transform.FindChild("uiSprite");
			if(oldChild != null)
			{
				objSprite = oldChild.gameObject;
			}
			
		}
		if(objSprite == null)
		{
			objSprite = new GameObject("uiSprite");
			objSprite.transform.parent = transform;
			objSprite.transform.localPosition = Vector3.zero;	
			objSprite.hideFlags = HideFlags.HideInInspector;	
		}		
		sprite = objSprite.GetComponent<MUISprite>();
		if(sprite == null)
		{
			sprite = objSprite.AddComponent<MUISprite>();
		}	
		// Removing before adding keeps a single subscription when MUIEnable reruns in the editor.
		sprite.OnSpriteRebuild -= new MUISprite.OnSpriteRebuildHandler(OnSpriteRebuild);
		sprite.OnSpriteRebuild += new MUISprite.OnSpriteRebuildHandler(OnSpriteRebuild);
		InitTextureFromTexAsset();	
		SetColor(color);	
		UpdateScale9Grid();										
		UpdateScale();		
	}
	
	/// <summary>
	/// The image checks run first, so the sprite is current before base.MUIUpdate applies dirty
	/// scale and alpha through the overrides below.
	/// </summary>
	public override void MUIUpdate()
	{		
		if(Application.isPlaying)
		{
			if(!enabled || !gameObject.active) 
			{
				return;
			}			
		}		
		if(oldClipRect != clipRect)
		{
			Clip(clipRect);
            oldClipRect = clipRect;
		}
		if(textureAsset != null)
		{						
			if(oldScale9GridLeft != textureAsset.scale9GridBorderLeft || 
				oldScale9GridRight != textureAsset.scale9GridBorderRight ||
				oldScale9GridTop != textureAsset.scale9GridBorderTop ||
				oldScale9GridBottom != textureAsset.scale9GridBorderBottom ||
				oldScale9GridHideCenter != textureAsset.scale9GridHideCenter)
			{
				UpdateScale9Grid();
			}	

			// The asset is reloaded when its coordinates or texture change, and this is checked
			// only in the editor.
			if(!Application.isPlaying)
			{				
				Rect asset_texCoord = textureAsset.GetTexCoord();
				if(texCoords != asset_texCoord || texture != textureAsset.texture)
				{					
					InitTextureFromTexAsset();
				}
			}
		}
		if(sprite != null)
		{
			sprite.MUIUpdate();
		}  		
		base.MUIUpdate();
	}

	/// <summary>
	/// A rebuilt sprite can change size, so the bounds of this element and its ancestors are marked
	/// dirty.
	/// </summary>
	protected void OnSpriteRebuild()
	{
		SetDirty(MUIDirtyUpdate.Bounds);
	}

	protected override void UpdateScale()
	{
		if(sprite == null)
		{
			return;
		}
		sprite.SetScale(GetWorldScale());
		base.UpdateScale();		
	}

	protected override void UpdateAlpha()
	{
		if(sprite == null)
		{
			return;
		}
		sprite.SetAlpha(GetWorldAlpha());
		base.UpdateAlpha();
	}

   	/// <summary>
   	/// Uses the sprite's clipped and unclipped bounds, or zero rectangles when there is no sprite.
   	/// </summary>
   	protected override void UpdateCollisionBounds()
	{ 
		Rect collRect;
		Rect nonClippedCollRect;
		if(sprite != null)
		{				
			collRect = sprite.GetBounds();
			nonClippedCollRect = sprite.GetNonClippedBounds();
		}
		else
		{
			collRect = new Rect(0.0f,0.0f,0.0f,0.0f);
			nonClippedCollRect = collRect;
		}
		SetCollisionBounds(collRect, nonClippedCollRect);
	}

   	/// <summary>
   	/// Finishes setup if it has not run yet and switches the sprite object on or off with the
   	/// element. It then applies pending dirty state and runs MUIUpdate, which returns at once in
   	/// play mode when disabling.
   	/// </summary>
   	protected override void SetEnabledInternal(bool enabled)
	{	
		base.SetEnabledInternal(enabled);
		if(!initialized)
		{
			MUIEnable();
		}
		if(objSprite != null)
		{						
			objSprite.active = enabled;			
		}
		UpdateDirty();
		MUIUpdate();		
	}
	
	/// <summary>
	/// Acts only when the key equals replacementKey, and the first replacement saves the current
	/// texture and coordinates for a later restore. A Texture2D is shown whole, with coordinates
	/// from 0 to 1. A string or AssetManagerRef name either restores the saved image, clears the
	/// texture, or loads a texture of that name from AssetManager.
	/// </summary>
	public override void Replace(string keyIn, object replacement)
	{
		if(string.Equals(replacementKey, keyIn))
		{
			if(originalTex == null)
			{
				originalTex = texture;
				originalRect = texCoords;
			}
			if(replacement.GetType() == typeof(Texture2D))
			{
				Rect rect = new Rect(0.0f,0.0f, 1.0f, 1.0f);
				SetTexture((Texture2D)replacement, rect);
			}
			else
			{		
				string name = string.Empty;
				if(replacement.GetType() == typeof(string))
				{
					name = (string)replacement;
				}
				else if(replacement.GetType() == typeof(AssetManagerRef))
				{
					AssetManagerRef asset = (AssetManagerRef)replacement;
					name = (string)asset;
				}				
				Texture2D newTex = null;
				Rect rect = new Rect(0.0f,0.0f, 1.0f, 1.0f);				
				if(name == "restoreMUIImage" || name == "mui_show")
				{					
					newTex = originalTex;
					rect = originalRect;					
				}
				else if (name == "clearMUIImage" || name == "mui_hide")
				{
					// Set to null				
				}
				else
				{
					newTex = AssetManager.instance.GetAsset<Texture2D>(name);
				}
				SetTexture(newTex, rect);
			}
		}
	}
	
	/// <summary>
	/// Resets localScale without a dirty mark; UpdateDirty notices the changed field on the next
	/// MUIUpdate. The sprite receives the resulting world scale before it resizes.
	/// </summary>
	public void ResizeToTexture()
	{
		localScale = Vector2.one;		
		if(sprite != null)
		{
			sprite.SetScale(GetWorldScale());
			sprite.ResizeToTexture();
		}
	}
}
