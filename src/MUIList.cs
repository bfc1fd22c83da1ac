/*
 * Runs a scrollable UI list that either clones a template transform numElements times under a
 * "uiListElements" child, or takes elements added at runtime under its "uiRuntimeListElements"
 * child, and lays them out along one axis. Scrolling is done by shifting the rows' local positions
 * by curScrollOffset pixels. MUIUpdate compares each inspector field with its old* copy, and on a
 * change it rebuilds clones (UpdateList), repositions (UpdatePosition), marks bounds dirty and
 * reclips (UpdateClipping). UpdateCollisionBounds measures the children to find the total content
 * size and maxScrollOffset. SetScrollValue maps a 0..1 fraction onto that range, and the page
 * helpers and slider scale read the same values. Init must have run before AddListElement, which
 * refuses while the runtime container is missing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class MUIList : MUIElement
{
    [HideInInspector]
    public VertClipType verticalClipStart = VertClipType.Top;

    [HideInInspector]
    public Transform listElement;

    [HideInInspector]
    public ListType type;

    [HideInInspector]
    public int numElements;

    [HideInInspector]
    public float elementSpacing;

    [HideInInspector]
    public int clippingWidth;

    [HideInInspector]
    public int clippingHeight;

    [HideInInspector]
    public HorzClipType horizontalClipStart;

    [HideInInspector]
    public MUISlider slider;

    [HideInInspector]
    public bool useMomentumScroller = false;

    /// <summary>
    /// Parallel to instantiatedListMUIElements: the same index refers to the same cloned row.
    /// </summary>
    private Transform[] instantiatedListElements = new Transform[0];
    private MUIElement[] instantiatedListMUIElements = new MUIElement[0];
    /// <summary>
    /// Added to every row position in UpdatePosition; a change is detected in MUIUpdate through
    /// oldOffsetX and oldOffsetY.
    /// </summary>
    private int offsetX;
    private int offsetY;
    /// <summary>
    /// Snapshots of the inspector fields, compared in MUIUpdate to find what changed since the last
    /// update.
    /// </summary>
    private Transform oldListElement;
    private ListType oldType;
    private int oldNumElements;
    private float oldElementSpacing;
    private int oldClippingWidth;
    private int oldClippingHeight;
    private VertClipType oldVerticalClipStart;
    private HorzClipType oldHorizontalClipStart;
    private int oldOffsetX;
    private int oldOffsetY;
    /// <summary>
    /// Container for cloned rows; UpdateList destroys every child here except the runtime
    /// container.
    /// </summary>
    private Transform elementParent;
    /// <summary>
    /// Runtime container that sits after the last cloned row; AddListElement parents new elements
    /// here.
    /// </summary>
    private Transform customElementParent;
    private List<MUIElement> dynamicElements = new List<MUIElement>();
    /// <summary>
    /// Current scroll in whole pixels, set by SetScrollValue as floor(maxScrollOffset * fraction).
    /// </summary>
    private int curScrollOffset;
    /// <summary>
    /// Content size minus view size along the list axis, floored; it is 0 when the content fits in
    /// the view.
    /// </summary>
    private int maxScrollOffset;
    /// <summary>
    /// Content width, never less than clippingWidth; set by UpdateCollisionBounds.
    /// </summary>
    private float totalElementWidth;
    private float totalElementHeight;
    private Vector3 initialListPosition;
    /// <summary>
    /// Created on first access through boundsObject.
    /// </summary>
    private MUIMultiBounds _boundsObject;
    public MUIListDirection scrollDirection;
    private GameObject listParent;

    /// <summary>
    /// Every MUIElement found in the cloned rows' hierarchies; cleared and refilled by UpdateList.
    /// </summary>
    private List<MUIElement> allSubElements = new List<MUIElement>();
    /// <summary>
    /// Last fraction given to SetScrollValue, returned as is by GetScrollValue.
    /// </summary>
    private float storedPct = 0;
    public float debugScrollPercent;
    /// <summary>
    /// First access creates the ListParent child and its MUIMultiBounds, so callers never see a
    /// null here.
    /// </summary>
    private MUIMultiBounds boundsObject
    {
        get
        {
            if (_boundsObject == null)
            {
                CreateListParent();
            }

            return _boundsObject;
        }
    }

    public float GetScrollValue()
    {
        // With nothing to scroll the fraction reads as 0, even if storedPct holds an earlier
        // value.
        if (maxScrollOffset == 0)
        {
            return 0;
        }
        return storedPct;
    }

    public float GetMaxScrollOffset()
    {
        return maxScrollOffset;
    }

    /// <summary>
    /// One view length along the list axis.
    /// </summary>
    public float GetPageSize()
    {
        // A clipping size of 0 means no clipping, so the page is the whole content.
        if (type == ListType.Horizontal) { return (clippingWidth > 0) ? clippingWidth : totalElementWidth; }
        return (clippingHeight > 0) ? clippingHeight : totalElementHeight;
    }

    public float GetTotalSize()
    {
        return (type == ListType.Horizontal) ? totalElementWidth : totalElementHeight;
    }

    /* '.5's are to ensure that the middle scroll is part of a page. */
    public int GetCurrentPage()
    {
        // Page ranges are shifted back by half a page. For example, page size 100, total 300,
        // maxScrollOffset 200 and fraction 0.5 give scrollPixels 100: [-50,50) misses and [50,150)
        // hits, so the result is 1.
        float totalSize = GetTotalSize();
        if (totalSize <= 0.0f) { return 0; }

        float scrollPixels = GetScrollValue() * maxScrollOffset;

        int page = 0;
        for (float pageStart = -GetPageSize() * 0.5f; pageStart < totalSize; pageStart += GetPageSize())
        {
            float pageMin = pageStart;
            float pageMax = Mathf.Min(pageStart + GetPageSize(), totalSize);

            if (scrollPixels >= pageMin && scrollPixels < pageMax)
            {
                return page;
            }
            page++;
        }

        // Reached only when scrollPixels lies past the last range, for example on a negative or
        // oversized fraction.
        return 0;
    }

    /// <summary>
    /// Same search as GetCurrentPage, but ranges start at 0. With page size 100, 99 pixels gives
    /// page 0 and 100 pixels gives page 1.
    /// </summary>
    public int GetCurrentPage_Internal()
    {
        float totalSize = GetTotalSize();
        if (totalSize <= 0.0f) { return 0; }

        float scrollPixels = GetScrollValue() * maxScrollOffset;

        int page = 0;
        for (float pageStart = 0.0f; pageStart < totalSize; pageStart += GetPageSize())
        {
            float pageMin = pageStart;
            float pageMax = Mathf.Min(pageStart + GetPageSize(), totalSize);

            if (scrollPixels >= pageMin && scrollPixels < pageMax)
            {
                return page;
            }
            page++;
        }

        return 0;
    }

    /// <summary>
    /// Floors total/page and adds one. For example, total 300 and page 100 give 4, and total 250
    /// gives 3.
    /// </summary>
    public int GetTotalNumPages()
    {
        float totalSize = GetTotalSize();

        // Empty content counts as a single page.
        if (totalSize <= 0.0f) { return 1; }

        float pages = GetTotalSize() / GetPageSize();
        return Mathf.FloorToInt(pages) + 1;
    }

    public int GetDynamicLength()
    {
        return dynamicElements.Count;
    }

    /// <summary>
    /// Indexes the runtime list directly, so an out-of-range index throws like any List&lt;T&gt;
    /// indexer.
    /// </summary>
    public MUIElement GetDynamicElement(int index)
    {
        return dynamicElements[index];
    }

    /// <summary>
    /// An out-of-range index or an empty slot logs a warning and returns MUIScreen.dummyElement
    /// instead of throwing.
    /// </summary>
    public MUIElement GetElement(int idx)
    {
        bool isBadIndex = false;

        if (idx < 0 || idx >= instantiatedListMUIElements.Length) { isBadIndex = true; }
        // Unity's == on components also treats a destroyed row's component as null here.
        if (isBadIndex == false && instantiatedListMUIElements[idx] == null) { isBadIndex = true; }

        if (isBadIndex)
        {
            GeneratedPlugin.DebugLogWarning("UI ERROR: List element with index \"" + idx + "\" not found.");
            return MUIScreen.dummyElement;
        }
        return instantiatedListMUIElements[idx];
    }

    public override Rect GetPreviewBounds()
    {
        return GetCollisionBounds();
    }

    public void SetScrollValue(float pct)
    {
        // Call the other overloaded function, we don't want to send a drag event
        SetScrollValue(pct, false);
    }

    /// <summary>
    /// Stores the fraction, then floors it into pixels. For example, maxScrollOffset 250 and pct
    /// 0.5 give 125. If that equals curScrollOffset, nothing moves and no drag event is sent.
    /// </summary>
    public void SetScrollValue(float pct, bool sendDragEvent)
    {
        storedPct = pct;
        int newScrollOffset = Mathf.FloorToInt(maxScrollOffset * pct);

        if (newScrollOffset != curScrollOffset)
        {
            curScrollOffset = newScrollOffset;
            if (sendDragEvent)
            {
                DoEvent(MUIEvent.Drag);
            }

            // Repositioning comes first so that the clip pass runs on the rows at their new
            // positions.
            UpdatePosition();
            UpdateClipping();
        }
    }

    /// <summary>
    /// Moves the ListParent along world y by at most 5 units per second of frame time. This happens
    /// only when the combined bounds are taller than this element's collider, and it stops once the
    /// matching edges meet. For example, a frame of 0.016s allows 0.08, but with 0.03 left to the
    /// edge it moves 0.03. Moving "up" lowers the parent's y.
    /// </summary>
    public void ScrollList(bool up)
    {
        float boundsMax = boundsObject.bounds.center.y + boundsObject.bounds.extents.y;
        float boundsMin = boundsObject.bounds.center.y - boundsObject.bounds.extents.y;
        float colliderMax = collider.bounds.center.y + collider.bounds.extents.y;
        float colliderMin = collider.bounds.center.y - collider.bounds.extents.y;
        float yDelta = Time.deltaTime * 5.0f;

        if ((boundsMax - boundsMin) > (colliderMax - colliderMin))
        {
            if (colliderMax < boundsMax && up)
            {
                yDelta = Mathf.Min(yDelta, boundsMax - colliderMax);
                listParent.transform.position = new Vector3(
                    listParent.transform.position.x,
                    listParent.transform.position.y - yDelta,
                    listParent.transform.position.z);
                boundsObject.Update();
            }
            else if (colliderMin > boundsMin && !up)
            {
                yDelta = Mathf.Min(yDelta, colliderMin - boundsMin);
                listParent.transform.position = new Vector3(
                    listParent.transform.position.x,
                    listParent.transform.position.y + yDelta,
                    listParent.transform.position.z);
                boundsObject.Update();
            }
        }
        SetScrollValue(0.5f);
    }

    /// <summary>
    /// Needs a MUIElement on the object and a runtime container from Init; otherwise it warns and
    /// returns. Registers the object's bounds, reparents it, appends it, restacks all runtime
    /// elements, then marks bounds dirty and repositions and reclips.
    /// </summary>
    public void AddListElement(GameObject newListElement)
    {
        MUIElement element = newListElement.GetComponent<MUIElement>();

        if (element == null)
        {
            GeneratedPlugin.DebugLogWarning("UI ERROR: List elements need to have a MUIElement component attached!");
            return;
        }

        if (customElementParent == null)
        {
            GeneratedPlugin.DebugLogWarning("UI ERROR: Cannot add list element " + element.name + ". List not initialized.");
            return;
        }

        // The flag passed here tells MUIMultiBounds whether the list is vertical.
        boundsObject.AddBoundsObject(newListElement, type == ListType.Vertical);

        element.transform.parent = customElementParent;
        dynamicElements.Add(element);
        element.RegisterWithParent();

        // Restacking covers the whole runtime list, because each element is placed relative to the
        // one before it.
        UpdateCustomElementPositions();
        SetDirty(MUIDirtyUpdate.Bounds);

        UpdatePosition();
        UpdateClipping();
    }

    public void PrepareListClean(GameObject selectedListElement)
    {
        /* When transitioning the HUD from working to not working, the existing list will have been hidden,
        * and will be recycled for the new list. When creating the new list, the new bounds won't be
        * updated yet, so they'll be checked with their old values. Calling the update here forces them
        * to be updated (this is a pretty cheap operation anyway. */
        boundsObject.Update();
        // Scrolls a vertical list so the selected object is in view. The fraction is the sum of
        // half-heights (extents.y) of the objects before it, over the sum of all half-heights
        // minus elementSpacing. For example, three objects of extent 10, with the third selected
        // and spacing 0, give 20/30, about 0.67.
        if (selectedListElement != null && boundsObject.boundsObjects.Count > 1)
        {
            int selectedIndex = boundsObject.boundsObjects.FindIndex(s => s == selectedListElement);
            Bounds selectedBounds = MUIMultiBounds.GetBoundsFromObject(boundsObject.boundsObjects[selectedIndex]);

            if (type != ListType.Horizontal)
            {
                float elementHeight = 0;
                float totalHeight = 0;
                for (int i = 0; i < boundsObject.boundsObjects.Count; ++i)
                {
                    if (i == selectedIndex)
                    {
                        elementHeight = totalHeight;
                        totalHeight += selectedBounds.extents.y;
                    }
                    else
                    {
                        Bounds b = MUIMultiBounds.GetBoundsFromObject(boundsObject.boundsObjects[i]);
                        totalHeight += b.extents.y;
                    }
                }

                Debug.Log("totalHeight: " + totalHeight + ", totalElementHeight: " + totalElementHeight);
                Debug.Log("elementHeight: " + elementHeight + ", elementSpacing: " + elementSpacing);

                SetScrollValue(elementHeight / (totalHeight - elementSpacing));
            }

        }
        // Bounds are refreshed again after the scroll change above.
        boundsObject.Update();
    }

    /// <summary>
    /// Creates the ListParent child only once; ResetListParent must run before initialListPosition
    /// is read.
    /// </summary>
    void CreateListParent()
    {
        if (_boundsObject == null)
        {
            listParent = new GameObject();
            listParent.transform.parent = this.transform;
            listParent.name = "ListParent";
            ResetListParent();
            _boundsObject = (MUIMultiBounds)listParent.AddComponent(typeof(MUIMultiBounds));
        }
    }

    /// <summary>
    /// Keeps x and y, and sets z half a depthFactor from this list's z. Scale and local rotation
    /// are reset, and the result is recorded as initialListPosition.
    /// </summary>
    void ResetListParent()
    {
        listParent.transform.localScale = Vector3.one;
        listParent.transform.position = new Vector3(
            listParent.transform.position.x,
            listParent.transform.position.y,
            this.transform.position.z + QuaveRexScreenManager.instance.depthFactor * 0.5f);
        listParent.transform.localRotation = Quaternion.identity;
        initialListPosition = listParent.transform.position;
    }

    public void Clear()
    {
        // Null entries are skipped and the rest leave the list's children (so enabling the list
        // again does not show them) and go back through Pool.Destroy.
        foreach (MUIElement element in dynamicElements)
        {
            if (element == null) { continue; }
            UnregisterChild(element);
            Pool.Destroy(element.gameObject);
        }

        // Only the runtime list is emptied; cloned rows stay, and positions and clipping are
        // refreshed for what remains.
        dynamicElements.Clear();
        UpdatePosition();
        UpdateClipping();
    }

    /// <summary>
    /// Recurses through every registered child, which includes cloned rows and their sub elements.
    /// </summary>
    public void DisableChildInput()
    {
        for (int i = 0; i < childElements.Count; ++i)
        {
            childElements[i].DisableInputRecursively();
        }
    }

    public void EnableChildInput()
    {
        for (int i = 0; i < childElements.Count; ++i)
        {
            childElements[i].EnableInputRecursively();
        }
    }

    /// <summary>
    /// Init is guarded, but UpdateList destroys and recreates every clone on each call. Clipping
    /// runs last, after the base refresh.
    /// </summary>
    public override void Refresh()
    {
        Init();
        UpdateList();
        UpdatePosition();
        base.Refresh();
        UpdateClipping();
    }

    public override void MUIUpdate()
    {
        // In play mode a disabled or inactive list skips all updates. In edit mode
        // (ExecuteInEditMode) it updates regardless.
        if (Application.isPlaying)
        {
            if (!enabled || !gameObject.active)
            {
                return;
            }
        }

        if (initialized == false)
        {
            MUIEnable();
        }

        bool didInstantiate = false;
        bool positionChanged = false;
        bool didStretch = false;

        // Only a new template or a new count needs new clones; every other field only needs
        // repositioning and a bounds update.
        if (listElement != oldListElement)
        {
            didInstantiate = true;
            positionChanged = true;
            oldListElement = listElement;
        }

        if (numElements != oldNumElements)
        {
            didInstantiate = true;
            positionChanged = true;
            oldNumElements = numElements;
        }

        if (type != oldType)
        {
            positionChanged = true;
            didStretch = true;
            oldType = type;
        }

        if (elementSpacing != oldElementSpacing)
        {
            positionChanged = true;
            didStretch = true;
            oldElementSpacing = elementSpacing;
        }

        if (clippingWidth != oldClippingWidth)
        {
            positionChanged = true;
            didStretch = true;
            oldClippingWidth = clippingWidth;
        }

        if (clippingHeight != oldClippingHeight)
        {
            positionChanged = true;
            didStretch = true;
            oldClippingHeight = clippingHeight;
        }

        if (horizontalClipStart != oldHorizontalClipStart)
        {
            positionChanged = true;
            didStretch = true;
            oldHorizontalClipStart = horizontalClipStart;
        }

        if (verticalClipStart != oldVerticalClipStart)
        {
            positionChanged = true;
            didStretch = true;
            oldVerticalClipStart = verticalClipStart;
        }

        if (offsetX != oldOffsetX)
        {
            positionChanged = true;
            didStretch = true;
            oldOffsetX = offsetX;
        }

        if (offsetY != oldOffsetY)
        {
            positionChanged = true;
            didStretch = true;
            oldOffsetY = offsetY;
        }

        // Clones are rebuilt before positioning so the new rows are placed in the same pass.
        if (didInstantiate)
        {
            UpdateList();
        }

        if (positionChanged)
        {
            UpdatePosition();

            if (didStretch || didInstantiate)
            {
                SetDirty(MUIDirtyUpdate.Bounds);
            }

            UpdateClipping();
        }
        else if (didStretch || didInstantiate)
        {
            SetDirty(MUIDirtyUpdate.Bounds);
        }

        base.MUIUpdate();
    }

    /// <summary>
    /// In play mode this runs once. In edit mode it re-enters the base every time, while Init stays
    /// guarded by isInitialized.
    /// </summary>
    protected override void MUIEnable()
    {
        if (initialized && Application.isPlaying) { return; }

        Init();
        base.MUIEnable();
    }

    protected override Transform GetAnchorChild()
    {
        if (customElementParent == null) { return null; }

        return customElementParent.transform;
    }

    /// <summary>
    /// Makes the view exactly width x height and places the list's world position at (-width/2,
    /// height/2). For example, 200x100 gives (-100, 50). Only runtime elements with matchParentSize
    /// are stretched, to the full list size, before the runtime list is restacked.
    /// </summary>
    public override void StretchToBounds(int width, int height)
    {
        clippingWidth = width;
        clippingHeight = height;
        transform.position = new Vector3(-width * 0.5f, height * 0.5f, transform.position.z);
        UpdateOriginalPosition();

        for (int i = 0; i < dynamicElements.Count; i++)
        {
            if (dynamicElements[i].matchParentSize)
            {
                dynamicElements[i].StretchToBounds(width, height);
            }
        }

        UpdateCustomElementPositions();
        SetDirty(MUIDirtyUpdate.Bounds);
    }

    void Start()
    {
        Init();
    }

    /// <summary>
    /// Separate from the base class's initialized flag; this one guards only the child lookup and
    /// adoption below.
    /// </summary>
    private bool isInitialized = false;
    /// <summary>
    /// Finds or creates the two container children, adopts runtime children not yet in
    /// dynamicElements through AddListElement, then measures bounds.
    /// </summary>
    private void Init()
    {
        if (isInitialized) { return; }
        isInitialized = true;

        if (elementParent == null)
        {
            elementParent = transform.FindChild("uiListElements");

            if (elementParent == null)
            {
                GameObject go = new GameObject("uiListElements");
                elementParent = go.transform;
                elementParent.parent = transform;
                elementParent.transform.localPosition = Vector3.zero;
            }
        }

        if (customElementParent == null)
        {
            customElementParent = elementParent.FindChild("uiRuntimeListElements");

            if (customElementParent == null)
            {
                GameObject go = new GameObject("uiRuntimeListElements");
                customElementParent = go.transform;
                customElementParent.parent = elementParent;
                customElementParent.transform.localPosition = Vector3.zero;
            }
        }

        // Lets runtime elements that already sit in the container, for example from the scene,
        // become part of the list on start.
        if (customElementParent != null)
        {
            for (int i = 0; i < customElementParent.childCount; i++)
            {
                Transform child = customElementParent.GetChild(i);
                MUIElement element = child.GetComponent(typeof(MUIElement)) as MUIElement;

                if (element != null && !dynamicElements.Contains(element))
                {
                    AddListElement(child.gameObject);
                }
            }
        }

        UpdateCollisionBounds();
    }

    /// <summary>
    /// Rebuilds the cloned rows from scratch. Every child of elementParent is destroyed, including
    /// assets (allowDestroyingAssets true), except the runtime container.
    /// </summary>
    private void UpdateList()
    {
        int numChildren = (elementParent != null) ? elementParent.childCount : 0;
        // Children are copied out first because DestroyImmediate removes them at once and would
        // shift GetChild indices during the loop.
        Transform[] oldListElements = new Transform[numChildren];
        for (int i = 0; i < numChildren; i++)
        {
            oldListElements[i] = elementParent.GetChild(i);
        }

        for (int i = 0; i < numChildren; i++)
        {
            if (oldListElements[i].gameObject.name != "uiRuntimeListElements")
            {
                DestroyImmediate(oldListElements[i].gameObject, true);
            }
        }
        allSubElements.Clear();

        // A null template leaves empty row arrays; runtime elements are untouched.
        if (listElement == null)
        {
            instantiatedListElements = new Transform[0];
            instantiatedListMUIElements = new MUIElement[0];
            return;
        }

        Transform[] listElements = new Transform[numElements];
        instantiatedListMUIElements = new MUIElement[numElements];

        for (int i = 0; i < numElements; i++)
        {
            // Names are zero-padded to three digits; for example, i = 7 gives "uiListElem007".
            String nameString = "uiListElem" + i.ToString("000");
            Transform toCopy = (Transform)Instantiate(listElement);
            toCopy.name = nameString;
            toCopy.parent = elementParent;
            listElements[i] = toCopy;

            allSubElements.AddRange(Util.GetAllComponents<MUIElement>(listElements[i]));
            instantiatedListMUIElements[i] = listElements[i].GetComponent<MUIElement>();
        }

        // Called once after all clones are parented under elementParent.
        FindChildren();

        if (useMomentumScroller)
        {
            for (int i = 0; i < allSubElements.Count; ++i)
            {
                allSubElements[i].ignoreInputOnMouseDrag = true;
            }
        }
        else
        {
            for (int i = 0; i < allSubElements.Count; ++i)
            {
                allSubElements[i].ignoreInputOnMouseDrag = false;
            }
        }

        // The new row array replaces the old one only after every clone exists.
        instantiatedListElements = listElements;
    }

    /// <summary>
    /// Cloned rows go one elementSpacing apart: rightward for horizontal lists and downward for
    /// vertical ones. Each is shifted by half its non-clipped size so its top-left corner sits on
    /// the slot, and the scroll is applied with the direction factor.
    /// </summary>
    private void UpdatePosition()
    {
        float dirFactor = 1;
        if (type == ListType.Horizontal)
        {
            if (horizontalClipStart == HorzClipType.Right)
            {
                dirFactor = -1;
            }
        }
        else
        {
            if (verticalClipStart == VertClipType.Top)
            {
                dirFactor = -1;
            }
        }

        // Worked example: vertical list, Top, spacing 40, scroll 30 and a 100x20 row. Row 1 gets y
        // = 30 - 40 - 10 + offsetY = offsetY - 20 and x = offsetX + 50.
        float pos = 0;
        for (int i = 0; i < instantiatedListElements.Length; i++)
        {
            MUIElement curMUIElement = GetElement(i);

            Vector2 elementCenterOffset = Vector2.zero;
            if (curMUIElement != null)
            {
                Rect bounds = curMUIElement.GetNonClippedCollisionBounds();
                Vector2 centerOffset = new Vector2(bounds.width * 0.5f, -bounds.height * 0.5f);
                elementCenterOffset = centerOffset;
            }

            if (type == ListType.Horizontal)
            {
                instantiatedListElements[i].localPosition = new Vector3(
                    (-curScrollOffset * dirFactor) + pos + offsetX + elementCenterOffset.x,
                    offsetY + elementCenterOffset.y,
                    1);

                pos += elementSpacing;
            }
            else
            {
                instantiatedListElements[i].localPosition = new Vector3(
                    offsetX + elementCenterOffset.x,
                    (-curScrollOffset * dirFactor) + pos + offsetY + elementCenterOffset.y,
                    1);

                pos -= elementSpacing;
            }
        }

        // pos is now one spacing past the last cloned row, so the runtime container follows the
        // clones with the same scroll shift.
        if (customElementParent != null)
        {
            if (type == ListType.Horizontal)
            {
                customElementParent.localPosition = new Vector3((-curScrollOffset * dirFactor) + pos + offsetX, offsetY, 1);
            }
            else
            {
                customElementParent.localPosition = new Vector3(offsetX, (-curScrollOffset * dirFactor) + pos + offsetY, 1);
            }
        }

        // After the move, each sub element's original position is refreshed.
        for (int i = 0; i < this.allSubElements.Count; ++i)
        {
            if (allSubElements[i] != null)
            {
                allSubElements[i].UpdateOriginalPosition();
            }
        }
    }

    void UpdateClipping()
    {
        // Rows are clipped to the view rect, given in world position as MUIElement.Clip takes it.
        Rect view = GetCollisionBounds();
        // The view is relative to this transform. For example, view (0,-100,200,100) at position
        // (10,20) becomes (10,-80,200,100).
        Rect wpView = new Rect(transform.position.x + view.x, transform.position.y + view.y, view.width, view.height);
        for (int i = 0; i < childElements.Count; ++i)
        {
            if (childElements[i] != null) { childElements[i].Clip(wpView); }
        }
    }

    /// <summary>
    /// The first runtime element's top-left corner goes at the container origin. Each later one
    /// abuts the previous element with no spacing. For example, in a vertical list, a previous
    /// element at y -10 with height 20 and a new element with height 30 give y = -10 - 10 - 15 =
    /// -35.
    /// </summary>
    private void UpdateCustomElementPositions()
    {
        for (int i = 0; i < dynamicElements.Count; i++)
        {
            MUIElement element = dynamicElements[i];
            Rect bounds = element.GetNonClippedCollisionBounds();
            Vector2 centerOffset = new Vector2(bounds.width * 0.5f, bounds.height * 0.5f);
            Vector2 firstElementOffset = new Vector2(bounds.width * 0.5f, -bounds.height * 0.5f);

            /* since dynamic elements don't have a parent to position relative
             * to, place the first element at 0, and all others relative to the
             * previous one */
            if (i == 0)
            {
                element.transform.localPosition = firstElementOffset;
            }
            else
            {
                int prevIndex = i - 1;
                Vector3 pos = dynamicElements[prevIndex].transform.localPosition;
                Rect prevBounds = dynamicElements[prevIndex].GetNonClippedCollisionBounds();

                Vector3 newPos = new Vector3();
                if (type == ListType.Horizontal)
                {
                    newPos.y = pos.y;
                    newPos.z = pos.z;
                    newPos.x = pos.x + (prevBounds.width * 0.5f) + centerOffset.x;
                }
                else
                {
                    newPos.x = pos.x;
                    newPos.z = pos.z;
                    newPos.y = pos.y - (prevBounds.height * 0.5f) - centerOffset.y;
                }

                element.transform.localPosition = newPos;
            }

            element.UpdateOriginalPosition();
        }
    }

    /// <summary>
    /// Without elementParent, the view and content are both the clipping rect and nothing scrolls.
    /// Otherwise, child screen bounds are unioned relative to elementParent's world position to get
    /// the content size, the view rect and maxScrollOffset.
    /// </summary>
    protected override void UpdateCollisionBounds()
    {
        if (elementParent == null)
        {
            Rect dummyRect = new Rect(0, 0, clippingWidth, clippingHeight);
            SetCollisionBounds(dummyRect, dummyRect);
            maxScrollOffset = 0;
            return;
        }

        float minX = float.MaxValue;
        float maxX = float.MinValue;
        float minY = float.MaxValue;
        float maxY = float.MinValue;

        float nonClippedMinX = float.MaxValue;
        float nonClippedMaxX = float.MinValue;
        float nonClippedMinY = float.MaxValue;
        float nonClippedMaxY = float.MinValue;

        // Get the root level to "center" the elements around
        Vector3 rootPos = elementParent.position;

        // Find the total bounds for this element
        for (int i = 0; i < childElements.Count; ++i)
        {
            if (childElements[i] == null) { continue; }
            Rect screenBounds = childElements[i].GetScreenBounds();
            Vector3 p = childElements[i].transform.position;

            minX = Mathf.Min(minX, p.x + screenBounds.xMin - rootPos.x);
            minY = Mathf.Min(minY, p.y + screenBounds.yMin - rootPos.y);
            maxX = Mathf.Max(maxX, p.x + screenBounds.xMax - rootPos.x);
            maxY = Mathf.Max(maxY, p.y + screenBounds.yMax - rootPos.y);

            Rect nonClippedScreenBounds = childElements[i].GetNonClippedScreenBounds();
            nonClippedMinX = Mathf.Min(nonClippedMinX, p.x + nonClippedScreenBounds.xMin - rootPos.x);
            nonClippedMinY = Mathf.Min(nonClippedMinY, p.y + nonClippedScreenBounds.yMin - rootPos.y);
            nonClippedMaxX = Mathf.Max(nonClippedMaxX, p.x + nonClippedScreenBounds.xMax - rootPos.x);
            nonClippedMaxY = Mathf.Max(nonClippedMaxY, p.y + nonClippedScreenBounds.yMax - rootPos.y);
        }

        // With no children, zeros replace the untouched float.MaxValue and float.MinValue starting
        // values.
        if (childElements.Count == 0)
        {
            minX = 0;
            maxX = 0;
            minY = 0;
            maxY = 0;
            nonClippedMinX = 0;
            nonClippedMaxX = 0;
            nonClippedMinY = 0;
            nonClippedMaxY = 0;
        }

        // Content rect is anchored at the origin and extends downward by its height.
        Rect nonClippedBounds = new Rect(0, -(nonClippedMaxY - nonClippedMinY), nonClippedMaxX - nonClippedMinX, nonClippedMaxY - nonClippedMinY);
        // Content is never smaller than the view, so the scroll range below is never negative for
        // a positive clip size.
        totalElementWidth = Mathf.Max(clippingWidth, nonClippedBounds.width);
        totalElementHeight = Mathf.Max(clippingHeight, nonClippedBounds.height);

        // Always use the scissor buffer as the clipping if available, otherwise default to the real bounds
        float width = (clippingWidth > 0) ? clippingWidth : totalElementWidth;
        float height = (clippingHeight > 0) ? clippingHeight : totalElementHeight;

        // Vertical view starts at -height for Top, or at the content bottom for Bottom. A Right
        // horizontal start shifts the view to the content's right end.
        minY = -height;
        if (verticalClipStart == VertClipType.Bottom)
        {
            minY = -totalElementHeight;
        }

        float left = 0;
        if (horizontalClipStart == HorzClipType.Right)
        {
            left = totalElementWidth - width;
        }

        Rect viewBounds = new Rect(left, minY, width, height);
        SetCollisionBounds(viewBounds, nonClippedBounds);

        // For example, content height 500 and clippingHeight 200 give 300. clippingHeight 0 makes
        // height equal the content height, giving 0.
        if (type == ListType.Horizontal)
        {
            maxScrollOffset = Mathf.FloorToInt(Mathf.Abs(Mathf.Max(0, totalElementWidth - width)));
        }
        else
        {
            maxScrollOffset = Mathf.FloorToInt(Mathf.Abs(Mathf.Max(0, totalElementHeight - height)));
        }

        UpdateSlider();
    }

    /// <summary>
    /// Thumb scale is the visible fraction, at least slider.minimumScale. For example, view 200
    /// over content 800 gives 0.25 along the list axis and 1 across it.
    /// </summary>
    void UpdateSlider()
    {
        if (slider != null && slider.scaleWithContent)
        {
            float width = (clippingWidth > 0) ? clippingWidth : totalElementWidth;
            float height = (clippingHeight > 0) ? clippingHeight : totalElementHeight;

            float scaleFactor = 1.0f;
            if (type == ListType.Horizontal)
            {
                scaleFactor = Mathf.Max(slider.minimumScale, width / totalElementWidth);
                slider.SetContentScale(new Vector2(scaleFactor, 1.0f));
            }
            else
            {
                scaleFactor = Mathf.Max(slider.minimumScale, height / totalElementHeight);
                slider.SetContentScale(new Vector2(1.0f, scaleFactor));
            }
        }
    }
}
