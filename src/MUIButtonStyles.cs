using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

// Describes all the button styles we have available for game, loaded in from Resources in a collection.
// This collection can also be refreshed and reloaded from of an AssetBundle anytime a new level has loaded (during async resource loading)
public class MUIButtonStyles : ScriptableObject
{
    /// <summary>
    /// The resource name used on every platform to load the shared style collection.
    /// </summary>
    public const string RESOURCE_NAME = "MUIButtonStyles";    // all platforms should be able to use this now (instead of automatically using android)

    private static MUIButtonStyles _instance;

    public List< MUIButtonStyle > styles = new List< MUIButtonStyle >();
    public Hashtable styleTable = new Hashtable();

    public static MUIButtonStyles instance
    {
        get 
        { 
            if ( _instance == null )
            {
                // The collection is loaded lazily on first use and cached; it stays null if the
                // resource is missing.
                _instance = Util.ResourcesLoad( RESOURCE_NAME, typeof( MUIButtonStyles ) ) as MUIButtonStyles;
            }

            return _instance; 
        }
        set { _instance = value; }
    }

    public void UpdateHashtable()
    {
        // In play mode the table is built once. In the editor it is rebuilt on every call, so
        // renamed or added styles appear at once. Duplicate style names make Add throw.
        if ( styleTable.Keys.Count == 0 || !Application.isPlaying )
        {
            styleTable.Clear();
            foreach ( MUIButtonStyle style in styles )
            {
                styleTable.Add( style.styleName, style );
            }
        }
    }

    /// <summary>
    /// A linear search that does not need the hashtable to be built; it returns null when no style
    /// matches.
    /// </summary>
    public MUIButtonStyle GetStyle( string buttonStyle )
    {
        for( int i = 0; i < styles.Count; i++ )
        {
            if( styles[ i ].styleName == buttonStyle )
            {
                return styles[ i ];
            }
        }

        return null;
    }

    public void AddStyle( MUIButtonStyle buttonStyle )
    {
        styles.Add( buttonStyle );
    }

    public void RemoveStyle( int idx )
    {
        // Indices at or past the end are ignored, but a negative index still throws.
        if ( idx < styles.Count )
        {
            styles.RemoveAt( idx );
        }
    }
}

[ Serializable ]
public class MUIButtonStyle : IEquatable< MUIButtonStyle >
{
    public string styleName;

    public MUITextureAsset[] textureAssets;
    /* inspector only */
    public string[] texturePaths = new string[ (int)MUIButtonMode.NumButtonModes ];
    public Color[] textColors = new Color[ (int)MUIButtonMode.NumButtonModes ];

    public MUIButtonStyle( string styleName )
    {
        this.styleName = styleName;
    }

    public MUIButtonStyle(string styleName, MUITextureAsset[] textureAssetsIn, Color[] textColors)
    {
        this.styleName = styleName;
        // textureAssets is always null at this point, so a new array is always made; a null
        // textureAssetsIn throws.
        if ( textureAssets == null )
        {
            textureAssets = new MUITextureAsset[ textureAssetsIn.Length ];
        }
        Array.Copy( textureAssetsIn, textureAssets, textureAssetsIn.Length );
        // Copies into the array sized to NumButtonModes, so passing more colours than there are
        // modes throws.
        Array.Copy( textColors, this.textColors, textColors.Length );
    }

    /// <summary>
    /// Equality and the hash code compare only styleName; two styles with the same name count as
    /// equal whatever their textures or colours.
    /// </summary>
    public bool Equals( MUIButtonStyle other )
    {
        if ( other == null )
        {
            return false;
        }

        return styleName == other.styleName;
    }

    public override int GetHashCode()
    {
        if ( styleName == null )
        {
            return 0;
        }
        else
        {
            return styleName.GetHashCode();
        }
    }
}
