/*
 * Runs a clickable element that shows one of several per-state child transforms (normal, hover,
 * active and disabled, each with an "on" variant) plus children that appear in every state.
 * MUIEnable finds or creates the named children through InitChildElements, builds the default text
 * child, selects Normal mode, converts a legacy style object into a style name and applies that
 * style's per-state textures. DoEvent turns mouse events into base modes. SetButtonMode remaps
 * them through isOn and isInDisabledState, enables the chosen state's elements and the shared
 * extras, disables the other states, then recolours the default text. InitChildElements has to run
 * before anything that indexes allSubElements by slot, because it is what sizes the array to ten
 * slots.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Type = System.Type;

/// <summary>
/// The setup path also runs in the editor, which is why several branches check
/// Application.isPlaying to choose between Destroy and DestroyImmediate and to decide whether to
/// re-resolve the style.
/// </summary>
[ ExecuteInEditMode ]
public class MUIButton : MUIElement
{
    /// <summary>
    /// Pairs a click callback with its custom data. Replace casts its replacement argument to this
    /// type.
    /// </summary>
    public class ButtonReplacementData
    {
        public MUIClickCallback callback;
        public object callbackData;

        public ButtonReplacementData( MUIClickCallback callbackIn, object callbackDataIn )
        {
            callback = callbackIn;
            callbackData = callbackDataIn;
        }
    }

    /// <summary>
    /// When set, SetButtonMode ignores the requested mode and shows Disabled or OnDisabled,
    /// depending on isOn.
    /// </summary>
    [HideInInspector] 
    public bool isInDisabledState;

    /// <summary>
    /// Key into MUIButtonStyles.styleTable. The myButtonStyle getter may overwrite it with "Main"
    /// or another existing key when the name is not found.
    /// </summary>
    [HideInInspector] 
    public string buttonStyleName = string.Empty;
    
    /// <summary>
    /// Cache filled by the myButtonStyle getter. In play mode it is resolved only while null;
    /// outside play mode it is resolved on every read.
    /// </summary>
    internal MUIButtonStyle _myButtonStyle = null;
    /// <summary>
    /// MUIEnable copies this object's styleName into buttonStyleName and then sets it to null, so
    /// it is only read once per legacy asset.
    /// </summary>
    public MUIButtonStyle buttonStyle = null; //format prior to using styles collection, so for conversion of old assets

    /// <summary>
    /// A non-empty value makes RefreshDefaultTextElement create or reuse the uiBtnTextAllStates
    /// child with a BitmapTextRenderer. An empty value destroys that child.
    /// </summary>
    [HideInInspector]
    public string defaultText = string.Empty;
    [HideInInspector]
    public string fontStyle;

    /// <summary>
    /// Holds the mode after remapping, so it can be an On or Disabled variant. SetOn feeds it back
    /// into SetButtonMode, and UpdateDefaultTextColor uses it as an index into textColors.
    /// </summary>
    private MUIButtonMode buttonMode = MUIButtonMode.Normal; // Current mode to decide style to use for our children transforms
    private BitmapTextRenderer defaultTextRenderer;

    /// <summary>
    /// Indices below MUIButtonMode.NumButtonModes are mode children; indices at NumButtonModes and
    /// above are children shown in every state.
    /// </summary>
    private Transform[] allSubElements = new Transform[ 0 ]; // all the sub elements with button style setups, display as a one stop

    /// <summary>
    /// When true, UpdateCollisionBounds discards the child-derived extents and uses the four bounds
    /// fields for both the visible and the absolute rectangles.
    /// </summary>
    [HideInInspector]
    public bool useCustomBounds;

    /// <summary>
    /// The custom rectangle is built as x = left, y = bottom, width = right - left, height = top -
    /// bottom. For example, left -50, right 50, bottom -20 and top 20 give Rect(-50, -20, 100, 40).
    /// </summary>
    [HideInInspector]
    public float boundsLeft;

    [HideInInspector]
    public float boundsRight;

    [HideInInspector]
    public float boundsBottom;

    [HideInInspector]
    public float boundsTop;

    internal MUIButtonStyles buttonStyles
    {
        get
        {
            // Each access rebuilds the shared table when it is empty or when outside play mode, so
            // styles edited in the inspector are picked up.
            MUIButtonStyles.instance.UpdateHashtable();
            return MUIButtonStyles.instance;
        }
    }

    internal MUIButtonStyle myButtonStyle
    {
        get
        {
            // && binds tighter than ||, so this reads as (cache empty and name set) or not
            // playing. In the editor the style is looked up again even when the name is empty.
            if ( _myButtonStyle == null && !string.IsNullOrEmpty( buttonStyleName ) || !Application.isPlaying )
            {
                if ( buttonStyles.styleTable.ContainsKey( buttonStyleName ) )
                {
                    _myButtonStyle = (MUIButtonStyle)buttonStyles.styleTable[buttonStyleName];
                }
                else
                {
                    // Kept only for the warning text, because buttonStyleName is overwritten
                    // below.
                    string lameStyle = buttonStyleName;
                    // An empty name never triggers a fallback. It drops to the final branch, which
                    // sets the style to null without logging.
                    bool wasEmpty = string.IsNullOrEmpty( buttonStyleName );
                    if ( buttonStyles.styleTable.ContainsKey( "Main" ) && !wasEmpty )
                    {
                        // The fallback is written back into buttonStyleName, so a missing "Blue"
                        // with a "Main" present leaves the button named "Main" from then on.
                        buttonStyleName = "Main";
                        _myButtonStyle = (MUIButtonStyle)buttonStyles.styleTable[buttonStyleName];
                        Debug.LogWarning( "could not find buttonstyle with name \"" + lameStyle + "\", reverting to \"Main\"" );
                    }
                    else if ( buttonStyles.styleTable.Keys.Count > 0 && !wasEmpty  )
                    {
                        // Takes whichever key Hashtable enumeration yields first. That order
                        // follows the hashtable's internal layout, not the order of the styles
                        // list.
                        foreach ( string key in buttonStyles.styleTable.Keys )
                        {
                            buttonStyleName = key;
                            break;
                        }

                        _myButtonStyle = (MUIButtonStyle)buttonStyles.styleTable[buttonStyleName];
                        Debug.LogWarning( "could not find buttonstyle with name \"" + lameStyle + "\", and no \"Main\" style exists? Reverting to \"" + buttonStyleName + "\"" );
                    }
                    else
                    {
                        // no button styles, don't use one then
                        _myButtonStyle = null;
                        // Reached with a non-empty name only when the table has no keys at all.
                        if ( !string.IsNullOrEmpty( buttonStyleName ) )
                        {
                            Debug.LogError( "button Style " + buttonStyleName + " doesn't exist!" );
                        }
                    }
                }
            }
            return _myButtonStyle;
        }
    }

    /// <summary>
    /// Only sets the base mode (Normal, Hover or Active); SetButtonMode translates it into On or
    /// Disabled variants. MouseUp returns to Hover rather than Normal. Any other event, such as
    /// ButtonOnChanged, goes straight to the base class.
    /// </summary>
    public override bool DoEvent( MUIEvent ev )
    {
        switch ( ev )
        {
            case MUIEvent.MouseDown:
                SetButtonMode( MUIButtonMode.Active );
                break;
            case MUIEvent.MouseUp:
                SetButtonMode( MUIButtonMode.Hover );
                break;
            case MUIEvent.MouseOver:
                SetButtonMode( MUIButtonMode.Hover );
                break;
            case MUIEvent.MouseLeave:
                SetButtonMode( MUIButtonMode.Normal );
                break;
        }

        return base.DoEvent( ev );
    }

    /// <summary>
    /// Sets the current button mode, based on hoverlabel deemed best able to cope
    /// depending on whether the button is on, off, and what mode it is in
    /// </summary>
    public virtual void SetButtonMode( MUIButtonMode mode )
    {
        // While the component is disabled, both the visuals and buttonMode keep their last values.
        if ( !enabled )
        {
            return;
        }

        // remap whether we are normal, active or hover if we are an "ON" button
        if ( isInDisabledState )
        {
            // The disabled flag overrides any requested mode.
            if ( isOn )
            {
                mode = MUIButtonMode.OnDisabled;
            }
            else
            {
                mode = MUIButtonMode.Disabled;
            }
        }
        else if ( isOn )
        {
            // Maps base modes to their On variants. Values that are already On or Disabled
            // variants pass through unchanged.
            if ( mode == MUIButtonMode.Normal )
            {
                mode = MUIButtonMode.OnNormal;
            }
            else if ( mode == MUIButtonMode.Hover )
            {
                mode = MUIButtonMode.OnHover;
            }
            else if ( mode == MUIButtonMode.Active )
            {
                mode = MUIButtonMode.OnActive;
            }
        }
        else
        {
            // Reverse mapping: SetOn(false) while the stored mode is OnHover re-enters here with
            // OnHover and shows Hover.
            if ( mode == MUIButtonMode.OnNormal )
            {
                mode = MUIButtonMode.Normal;
            }
            else if ( mode == MUIButtonMode.OnHover )
            {
                mode = MUIButtonMode.Hover;
            }
            else if ( mode == MUIButtonMode.OnActive )
            {
                mode = MUIButtonMode.Active;
            }
        }

        // The enum value is used directly as the slot index, so the name order in
        // InitChildElements has to follow the MUIButtonMode order.
        int buttonModeIdx = (int)mode;

        // push an enable null down to the non visible modes
        for ( int i = 0; i < allSubElements.Length; i++ )
        {
            int tryGetTransform = -1;
            bool enableRecursiveIt = false;

            // two paths, one where we mark for enable we don't display
            if ( i != buttonModeIdx )
            {
                // only include actual in modes
                if ( i < (int)MUIButtonMode.NumButtonModes && allSubElements[ i ] != null )
                {
                    // A state slot that is not the current mode gets its elements disabled.
                    tryGetTransform = i;
                    enableRecursiveIt = false;
                }
                // otherwise include extras
                else if ( i >= (int)MUIButtonMode.NumButtonModes )
                {
                    // otherwise we tryi to enable the "extras"
                    tryGetTransform = i;
                    // Slots from NumButtonModes upward hold the text and all-states children,
                    // which are enabled in every mode. A null slot here is filtered out by the
                    // check below.
                    enableRecursiveIt = true;
                }
            }
            // otherwise we are the appropriate transform for the display state so we note that
            else
            {
                if ( allSubElements[ i ] != null && allSubElements[ i ].childCount > 0 )
                {
                    tryGetTransform = i;
                    enableRecursiveIt = true;
                }
                // for fallbacks
                else if ( allSubElements[ (int)MUIButtonMode.Normal ] != null && allSubElements[ (int)MUIButtonMode.Normal ].childCount > 0 )
                {
                    // If the chosen state has no children, Normal's children are shown instead.
                    // Because the Normal slot comes first in the name order, the loop disables it
                    // before it reaches the chosen slot and then re-enables it. For example, Hover
                    // with an empty uiBtnHover shows Normal.
                    tryGetTransform = (int)MUIButtonMode.Normal;
                    enableRecursiveIt = true;
                }
            }

            // and if we had one, we need to push the disabled flag down
            if ( tryGetTransform != -1 && allSubElements[ tryGetTransform ] != null )
            {
                // Each MUIElement returned for the slot gets the flag. A nested MUIButton handles
                // the call through its own override.
                List<MUIElement> elements =  Util.GetAllComponents<MUIElement>( allSubElements[ tryGetTransform ] );
                for ( int e = 0; e < elements.Count; e++ )
                {
                    elements[ e ].SetEnabledRecursively( enableRecursiveIt );
                }
            }
        }

        // Stored only after the swap, because UpdateDefaultTextColor reads buttonMode to pick the
        // colour.
        buttonMode = mode;

        UpdateDefaultTextColor();
    }

    /// <summary>
    /// Sets the on state of an on state button (shows either onStateDisplayTransforms or off state display transforms)
    /// </summary>
    public override void SetOn( bool on )
    {
        // Reapplying the stored mode flips between the On and off variants while keeping hover or
        // active. The ButtonOnChanged event is not a mouse event, so DoEvent passes it only to the
        // base class.
        isOn = on;
        SetButtonMode( buttonMode );
        DoEvent( MUIEvent.ButtonOnChanged );
    }

    /// <summary>
    /// enables or disables us all
    /// ( overridden special for the MUIButton )
    /// // don't enable if manually disabled
    /// </summary>
    /// <param name="enabled">If set to <c>true</c> enabled.</param>
    public override void SetEnabledRecursively( bool enabled )
    {
        // A manual disable wins over any request to enable.
        if ( enabled && isManuallyDisabled )
        {
            return;
        }

        SetEnabledInternal( enabled );

        if ( !enabled )
        {
            for ( int i = 0; i < childElements.Count; i++ )
            {
                if ( childElements[ i ] != null )
                {
                    childElements[ i ].SetEnabledRecursively( enabled );
                }
            }
        }
        else
        {
            // Enabling recurses into every child, which would turn on all state children at once.
            // The SetButtonMode(Normal) call that follows disables every state except the one
            // shown.
            for ( int i = 0; i < childElements.Count; i++ )
            {
                if ( childElements[ i ] != null )
                {
                    childElements[ i ].SetEnabledRecursively( enabled );
                }
            }

            SetButtonMode( MUIButtonMode.Normal );
        }
    }

    public override void SetText( string text )
    {
        // Runs the setup first when the button has not been initialised, then forwards the text to
        // every child element. This is separate from defaultText.
        if ( !initialized )
        {
            OnEnable();
        }

        for ( int i = 0; i < childElements.Count; i++ )
        {
            if ( childElements[ i ] != null )
            {
                childElements[ i ].SetText( text );
            }
        }
    }

    /// <summary>
    /// Passing an empty string removes the default text child.
    /// </summary>
    public void SetDefaultButtonText( string text )
    {
        defaultText = text;
        RefreshDefaultTextElement();
    }

    public void SetCustomBounds( bool useCustomBounds, float left, float right, float top, float bottom )
    {
        this.useCustomBounds = useCustomBounds;
        boundsLeft = left;
        boundsRight = right;
        boundsTop = top;
        boundsBottom = bottom;

        // Flags a bounds update instead of recomputing here. UpdateCollisionBounds applies the
        // stored values.
        SetDirty( MUIDirtyUpdate.Bounds );
    }

    public void SetButtonStyle( string styleName )
    {
        // remove pre-existing button style and use the new one
        buttonStyleName = styleName;
        // Cleared so that MUIEnable does not convert the legacy object back over the new name.
        buttonStyle = null;

        // Reading the property resolves the name and may substitute a fallback style.
        MUIButtonStyle myButtonStyle = this.myButtonStyle;

        // protection check on invalid style!
        if( myButtonStyle != null && ( myButtonStyle.textureAssets == null || myButtonStyle.textureAssets.Length == 0 ) )
        {
            // A style with no textures only logs its texture paths and returns, leaving whatever
            // uiStyleImage children already exist untouched.
            string debugError = string.Empty;
            debugError += "style " + myButtonStyle.styleName + " doesn't have textureAssets, examine buttonStyles in inspector!?\n";
            for ( int p = 0; p < myButtonStyle.texturePaths.Length; p++ )
            {
                debugError += myButtonStyle.texturePaths[ p ] + " ";
            }
            Debug.LogError( debugError );
            return;
        }

        // important we only include actual states in the button style, not any extra (which should be for vanilla custom stuff)
        int changeStateIdentifiers = Mathf.Min( allSubElements.Length, (int)MUIButtonMode.NumButtonModes );

        if ( myButtonStyle != null )
        {
            for ( int i = 0; i < changeStateIdentifiers; i++ )
            {
                if ( allSubElements[ i ] != null )
                {
                    Transform styleImage = allSubElements[ i ].FindChild( "uiStyleImage" );

                    // Texture i belongs to slot i. If textureAssets is shorter than the number of
                    // modes, or has a null entry, the image on that state is removed instead.
                    bool mayHaveImage = i < myButtonStyle.textureAssets.Length && myButtonStyle.textureAssets[ i ] != null;

                    // if we have a texture, display it
                    if ( mayHaveImage )
                    {
                        // add it, if we have to
                        if ( styleImage == null )
                        {
                            // Created at the slot's origin and found again by name on later calls,
                            // so each state slot holds at most one style image made here.
                            styleImage = new GameObject( "uiStyleImage" ).transform;
                            styleImage.parent = allSubElements[ i ];
                            styleImage.localPosition = Vector3.zero;
                        }

                        MUIImage image = styleImage.GetComponent< MUIImage >();

                        if ( image == null )
                        {
                            image = styleImage.gameObject.AddComponent< MUIImage >();
                        }

                        image.SetImageTexture( myButtonStyle.textureAssets[ i ] );
                    }
                    // otherwise, destroy it
                    else if ( styleImage != null )
                    {
                        // Destroy is deferred and only valid in play mode. Outside play mode
                        // DestroyImmediate is needed.
                        if ( Application.isPlaying )
                        {
                            GameObject.Destroy( styleImage.gameObject );
                        }
                        else
                        {
                            GameObject.DestroyImmediate( styleImage.gameObject );
                        }
                    }
                }
            }
        }
        else
        {
            // Without a resolved style, any style images on the state slots are stripped.
            for ( int i = 0; i < changeStateIdentifiers; i++ ) 
            {
                if ( allSubElements[ i ] != null )
                {
                    Transform styleImage = allSubElements[ i ].FindChild( "uiStyleImage" );

                    // destroy it
                    if ( styleImage != null )
                    {
                        if ( Application.isPlaying )
                        {
                            GameObject.Destroy( styleImage.gameObject );
                        }
                        else
                        {
                            GameObject.DestroyImmediate( styleImage.gameObject );
                        }
                    }
                }
            }
        }
    }

    public MUIButtonMode GetButtonMode()
    {
        // Can return an On or Disabled variant, because the remapped mode is what is stored.
        return buttonMode;
    }

    public override void Refresh()
    {
        // Resets the visual state to Normal before the base refresh.
        SetButtonMode( MUIButtonMode.Normal );
        base.Refresh();
    }

    /// <summary>
    /// Init() the children I own (sub transforms)
    /// </summary>
    protected override void MUIEnable()
    {
        // In play mode setup runs once. In the editor it runs again on every enable, so edits to
        // the hierarchy are picked up.
        if ( initialized && Application.isPlaying )
        {
            return;
        }

        if ( !constructed )
        {
            // Set only before the first construction.
            acceptsInput = true; // as ugly as it is, I want to set these up @ attach time but configure is called before I'm attached.
        }

        // Must come first: it sizes allSubElements, which RefreshDefaultTextElement writes by slot
        // and SetButtonMode iterates. With addMissing it also creates uiBtnTextAllStates, which
        // the next call destroys again when defaultText is empty.
        InitChildElements( true );
        RefreshDefaultTextElement();
        
        SetButtonMode( MUIButtonMode.Normal );

        // special case, convert object button styles to simple name based styles (so old assets can be porting
        if ( buttonStyle != null && !string.IsNullOrEmpty( buttonStyle.styleName ) )
        {
            // The converted name is set before SetButtonStyle runs, so the legacy style is the one
            // applied.
            buttonStyleName = buttonStyle.styleName;
            buttonStyle = null;
        }


        SetButtonStyle( buttonStyleName );
        
        base.MUIEnable();
    }

    protected override Transform GetAnchorChild()
    {
        if ( allSubElements == null || allSubElements.Length == 0 )
        {
            return null;
        }

        // After InitChildElements this is the uiBtnAllStates slot. It is null when that child was
        // neither found nor created.
        return allSubElements[ allSubElements.Length - 1 ]; // get last element child
    }

    /// <summary>
    /// Takes the union of the bounds of all active MUIElements across every slot. Each child's
    /// bounds are offset by the child's position minus its slot's position. For example, a child at
    /// x 110 in a slot at x 100 with bounds xMin -20 and xMax 20 contributes left -10 and right 30.
    /// </summary>
    protected override void UpdateCollisionBounds()
    {
        // Min and max sentinels, so the first contributing child sets each edge outright.
        float left_comboVisible = float.MaxValue;
        float right_comboVisible = float.MinValue;
        float bottom_comboVisible = float.MaxValue;
        float top_comboVisible = float.MinValue;

        float left_comboAbsolute = float.MaxValue;
        float right_comboAbsolute = float.MinValue;
        float bottom_comboAbsolute = float.MaxValue;
        float top_comboAbsolute = float.MinValue;

        for ( int i = 0; i < allSubElements.Length; i++ )
        {
            if ( allSubElements[ i ] == null )
            {
                continue;
            }

            // visible
            List< MUIElement > muiChildren = Util.GetAllComponents< MUIElement >( allSubElements[ i ] );

            for ( int c = 0; c < muiChildren.Count; c++ )
            {
                // Inactive objects are skipped, so only what is currently active counts towards
                // the extents.
                if ( !muiChildren[ c ].gameObject.active )
                {
                    continue;
                }
                
                // get bounds from our MUI child elements and center it around us
                Rect visibleScreenBounds = muiChildren[ c ].GetScreenBounds();
                left_comboVisible = Mathf.Min( left_comboVisible, muiChildren[ c ].transform.position.x + visibleScreenBounds.xMin - allSubElements[ i ].position.x );
                bottom_comboVisible = Mathf.Min( bottom_comboVisible, muiChildren[ c ].transform.position.y + visibleScreenBounds.yMin - allSubElements[i].position.y );

                right_comboVisible = Mathf.Max( right_comboVisible, muiChildren[ c ].transform.position.x + visibleScreenBounds.xMax - allSubElements[ i ].position.x );
                top_comboVisible = Mathf.Max( top_comboVisible, muiChildren[ c ].transform.position.y + visibleScreenBounds.yMax - allSubElements[ i ].position.y );

                // absolute
                Rect absoluteScreenBounds = muiChildren[ c ].GetNonClippedScreenBounds();
                left_comboAbsolute = Mathf.Min( left_comboAbsolute, muiChildren[ c ].transform.position.x + absoluteScreenBounds.xMin - allSubElements[ i ].position.x );
                bottom_comboAbsolute = Mathf.Min( bottom_comboAbsolute, muiChildren[ c ].transform.position.y + absoluteScreenBounds.yMin - allSubElements[ i ].position.y );

                right_comboAbsolute = Mathf.Max( right_comboAbsolute, muiChildren[ c ].transform.position.x + absoluteScreenBounds.xMax - allSubElements[ i ].position.x );
                top_comboAbsolute = Mathf.Max( top_comboAbsolute, muiChildren[ c ].transform.position.y + absoluteScreenBounds.yMax - allSubElements[ i ].position.y );
            }
        }

        // if we have no child transforms, set our bounds to nothing
        if ( childElements.Count == 0 )
        {
            left_comboVisible = 0;
            right_comboVisible = 0;
            bottom_comboVisible = 0;
            top_comboVisible = 0;

            left_comboAbsolute = 0;
            right_comboAbsolute = 0;
            bottom_comboAbsolute = 0;
            top_comboAbsolute = 0;
        }

        if ( useCustomBounds )
        {
            left_comboVisible = boundsLeft;
            right_comboVisible = boundsRight;
            bottom_comboVisible = boundsBottom;
            top_comboVisible = boundsTop;

            left_comboAbsolute = boundsLeft;
            right_comboAbsolute = boundsRight;
            bottom_comboAbsolute = boundsBottom;
            top_comboAbsolute = boundsTop;
        }

        // Rect takes the min corner plus width and height, built from the accumulated edges.
        Rect combinedVisibleExtents = new Rect( left_comboVisible, bottom_comboVisible, right_comboVisible - left_comboVisible, top_comboVisible - bottom_comboVisible );
        Rect combinedAbsoluteExtents = new Rect( left_comboAbsolute, bottom_comboAbsolute, right_comboAbsolute - left_comboAbsolute, top_comboAbsolute - bottom_comboAbsolute );

        SetCollisionBounds( combinedVisibleExtents, combinedAbsoluteExtents );
    }

    /// <summary>
    /// Initializes the child elements.
    /// </summary>
    private void InitChildElements( bool addMissing )
    {
        // Always starts a fresh ten-slot array. Slot i holds the child named nameElements[i],
        // created at the local origin when addMissing is set, otherwise left null.
        allSubElements = new Transform[ 10 ];

        string[] nameElements = new string[]{ "uiBtnNormal", "uiBtnHover","uiBtnActive", "uiBtnDisabled", 
                                              "uiBtnOnNormal", "uiBtnOnHover", "uiBtnOnActive", "uiBtnOnDisabled", 
                                              "uiBtnTextAllStates", "uiBtnAllStates" };

        for ( int i = 0; i < nameElements.Length; i++ )
        {
            Transform element = transform.FindChild( nameElements[ i ] );

            if ( element != null )
            {
                allSubElements[ i ] = element;
            }
            else if ( addMissing )
            {
                GameObject newStateElement = new GameObject( nameElements[ i ] );
                newStateElement.transform.parent = transform;
                newStateElement.transform.localPosition = Vector3.zero;
                allSubElements[ i ] = newStateElement.transform;
            }
        }
    }

    private void RefreshDefaultTextElement()
    {
        if ( string.IsNullOrEmpty( defaultText ) )
        {
            // Clearing the default text destroys the text child. The slot in allSubElements then
            // holds a destroyed reference until the text is set again or InitChildElements runs.
            Transform text = transform.FindChild( "uiBtnTextAllStates" );

            if ( text != null )
            {
                if ( Application.isPlaying )
                {
                    GameObject.Destroy( text.gameObject );
                }
                else
                {
                    GameObject.DestroyImmediate( text.gameObject );
                }
            }
        }
        else
        {
            // Reuses an existing text child; otherwise the child is created and stored in its
            // slot.
            Transform text = transform.FindChild( "uiBtnTextAllStates" );

            if ( text == null )
            {
                GameObject newText = new GameObject( "uiBtnTextAllStates" );
                newText.transform.parent = transform;
                newText.transform.localPosition = Vector3.zero;
                // This writes into the text slot, the one before "uiBtnAllStates" in
                // InitChildElements.
                allSubElements[ allSubElements.Length - 2 ] = newText.transform;
                text = allSubElements[ allSubElements.Length - 2 ];
            }

            // Reuses an existing renderer or adds one, then applies the text, the font style and
            // the colour for the current mode.
            defaultTextRenderer = text.GetComponent< BitmapTextRenderer >();
            
            if ( defaultTextRenderer == null )
            {
                defaultTextRenderer = text.gameObject.AddComponent< BitmapTextRenderer >();
            }

            defaultTextRenderer.text = defaultText;
            defaultTextRenderer.fontStyle = fontStyle;
            UpdateDefaultTextColor();
        }
    }

    private void UpdateDefaultTextColor()
    {
        // only refresh our text color if we actually manage text
        if ( myButtonStyle == null || myButtonStyle.textColors == null || defaultTextRenderer == null ) { return; }

        // A style with four colours leaves the text colour unchanged for any mode whose index is 4
        // or higher.
        int buttonModeToIdx = (int)buttonMode;

        // even if we own a style, it might not have all the colors, so early call back.
        if ( buttonModeToIdx >= myButtonStyle.textColors.Length ) { return; }

        defaultTextRenderer.color = myButtonStyle.textColors[ buttonModeToIdx ];
    }

    public override void Replace( string keyIn, object replacement )
    {
        // Acts only when the key matches this element's replacementKey. The cast throws if the
        // replacement is not ButtonReplacementData.
        if ( string.Equals( replacementKey, keyIn ) )
        {
            MUIButton.ButtonReplacementData replacementData = (MUIButton.ButtonReplacementData)replacement;
            // Clears the existing callbacks before adding the replacement, so the new callback
            // does not pile up behind the old ones.
            callbacks.Clear();
            AddClickCallback( replacementData.callback );

            // overwirte any existing data
            SetCustomData( replacementData.callbackData );
        }
    }
}
