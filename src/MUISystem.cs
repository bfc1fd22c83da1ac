/*
 * Keeps one persistent MUISystem that tracks every registered UI element, sends each frame's mouse
 * input to the nearest element under the pointer, runs a stack of modal dialogs and sizes an
 * orthographic camera so a fixed virtual GUI resolution fills the screen. Elements add and remove
 * themselves through the static register methods. CheckInput reads the enabled-element dictionary
 * to find hits and writes per-pointer hover and press state into mouseInfo. OnEnable must run
 * Init, null cleanup, option copy, camera sizing and allocation of the five mouseInfo slots before
 * any CheckInput call, because CheckInput reads mouseInfo[touch]. Update then drives child
 * elements and advances InputEx.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[RequireComponent(typeof(MUISounds))]
[ExecuteInEditMode]
public class MUISystem : MonoBehaviour {
	public static bool simulateBuild = false;
	
	/// <summary>
	/// Passed with MAX_NUM_LINES to BitmapText.InitBuffers in OnEnable.
	/// </summary>
	public const int MAX_NUM_CHARS = 1024;
	public const int MAX_NUM_LINES = 16;
	
	public int guiWidth = 960; ///< Virtual screen width. By default UnityGUI assumes the screen is 1 pixel units across. By setting this, we can specify a different virtual resolution.
	public int guiHeight = 640; ///< Virtual screen height. By default UnityGUI assumes the screen is 1 pixel units across. By setting this, we can specify a different virtual resolution.
	public bool showGizmo = true;
	public bool resizeWithScreen = true;
	
	/// <summary>
	/// Per-pointer state kept between frames, so CheckInput can compare this frame's hover and
	/// press with the last one.
	/// </summary>
	public class MUIMouseInfo{
		public MUIElement				mouseOverElem;
		public MUIElement				mouseDownElem;
		public MUIElement				lastMouseDownElem;
		public bool						mouseDown;
		public Vector3					mouseDownLoc;
		public List<MUIElement>		allMouseDownElements = new List<MUIElement>();
		public float					mouseDownScroll;
		public float					lastClickTime;
	}
	/// <summary>
	/// Seconds allowed between two releases on the same element for the second one to count as a
	/// double click.
	/// </summary>
	private const float DOUBLE_CLICK_TIME = 0.3f;
	
	/// <summary>
	/// Parallel stacks: the same index pairs an invoker with its dialog. AddDialog pushes to both
	/// and PopDialog removes from the end of both.
	/// </summary>
	private List<MUIElement> dialogInvokers = new List<MUIElement>();
	private List<MUIElement> dialogBoxes = new List<MUIElement>();
	
	private static MUISystem _instance;
	
	/// <summary>
	/// The touch argument of CheckInput indexes this array, so it must stay the same length as
	/// allMouseOverElements. OnEnable fills all five slots.
	/// </summary>
	public MUIMouseInfo[] mouseInfo = new MUIMouseInfo[5];
	
	private int	oldScreenWidth, oldScreenHeight;
		
	public static List<MUIElement> allElements = new List<MUIElement>();
	public static List<MUIElement> childElements = new List<MUIElement>();
	/// <summary>
	/// Keyed by GetInstanceID, so registering an element again overwrites its entry rather than
	/// adding a second one. allElements is a list and would hold it twice.
	/// </summary>
	public static Dictionary<int, MUIElement> enabledElements = new Dictionary<int, MUIElement>();
	
	public static bool isInitalized = false;
	
	
	public static MUISystem instance {
		get {
			if(_instance == null) {
				_instance = Util.FindExpensivelyObjectOfType(typeof(MUISystem)) as MUISystem;
				if(_instance == null) {
					GameObject go = new GameObject("MUISystem", typeof(MUISystem));
					_instance = go.GetComponent<MUISystem>();
				}
			}
			
			return _instance;
		}
	}
	
	private Camera _camera;
	public Camera camera {
		get {
			if(_camera == null) {
				_camera = transform.GetComponent(typeof(Camera)) as Camera;
				if(_camera == null) _camera = gameObject.AddComponent(typeof(Camera)) as Camera;
			}
			return _camera;
		}
	}
	
	/// <summary>
	/// Null is ignored. A disabled element goes only into allElements until
	/// UpdateElementEnabledState adds it to the dictionary.
	/// </summary>
	public static void RegisterElement(MUIElement element) {
		if(element != null) {
			allElements.Add(element);
			if(element.enabled) {
				enabledElements[element.GetInstanceID()] = element;
			}
		}
	}
	
	public static void UnregisterElement(MUIElement element) {
		allElements.Remove(element);
		enabledElements.Remove(element.GetInstanceID());
	}
	
	public static void UpdateElementEnabledState(MUIElement element) {
		if(element != null) {
			if(element.enabled) {
				enabledElements[element.GetInstanceID()] = element;
			}
			else {
				enabledElements.Remove(element.GetInstanceID());
			}
		}
	}
	
	public static void RegisterChildElement(MUIElement element) {
		if(element != null) {
			childElements.Add(element);
		}
	}
	
	public static void UnregisterChildElement(MUIElement element) {
		childElements.Remove(element);
	}
	
	/// <summary>
	/// Replaces the static collections only while isInitalized is false. Elements registered before
	/// that replacement are not in the new collections. OnDestroy clears the flag so that a later
	/// instance starts empty.
	/// </summary>
	public static void Init() {
		if(!isInitalized) {
			allElements = new List<MUIElement>();
			childElements = new List<MUIElement>();
			enabledElements = new Dictionary<int, MUIElement>();
			isInitalized = true;
		}
	}
	
	/// <summary>
	/// If no MUISystemOptions instance exists, the current field values stay as they are and only
	/// an error is logged.
	/// </summary>
	public void UpdateData() {
		if(MUISystemOptions.instance != null) {
			guiWidth = MUISystemOptions.instance.guiWidth;
			guiHeight = MUISystemOptions.instance.guiHeight;
			showGizmo = MUISystemOptions.instance.showGizmo;
			resizeWithScreen = MUISystemOptions.instance.resizeWithScreen;
			blackoutTexture = MUISystemOptions.instance.blackoutTexture;
			MUISounds sounds = GetComponent<MUISounds>();
			if(sounds != null) {
				sounds.uiMouseOver = MUISystemOptions.instance.uiMouseOver;
				sounds.uiSelect = MUISystemOptions.instance.uiSelect;
			}
		}
		else {
			GeneratedPlugin.DebugLogError("Internal UI error. Cannot find UI system options.");
		}
	}
	
	/// <summary>
	/// The blackout is a sibling named "screenBlackout" under the dialog's parent. It is shown only
	/// if that sibling exists and blackoutTexture is set. The cursor is unlocked so the dialog can
	/// be clicked.
	/// </summary>
	public void AddDialog(MUIElement invoker, MUIElement dialog) {
		dialogInvokers.Add(invoker);
		dialogBoxes.Add(dialog);
		dialog.SetEnabled(true);
		MUIElement parent = dialog.GetParent();
		if(parent != null) {
			MUIImage blackout = parent.GetChild("screenBlackout") as MUIImage;
			if(blackout != null && blackoutTexture != null) {
				blackout.SetTexture(blackoutTexture, new Rect(0, 0, 1, 1));
				blackout.SetEnabled(true);
			}
		}
		
		Screen.lockCursor = false;
		Screen.showCursor = true;
	}
	
	/// <summary>
	/// Requires at least one open dialog, because last would be -1 on an empty stack. Unlike
	/// AddDialog, it hides the blackout whether or not a texture is set.
	/// </summary>
	public void PopDialog() {
		int last = dialogBoxes.Count - 1;
		MUIElement dialog = dialogBoxes[last];
		dialog.SetEnabled(false);
		dialogBoxes.RemoveAt(last);
		dialogInvokers.RemoveAt(last);
		MUIElement parent = dialog.GetParent();
		if(parent != null) {
			MUIImage blackout = parent.GetChild("screenBlackout") as MUIImage;
			if(blackout != null) {
				blackout.SetEnabled(false);
			}
		}
	}
	
	public bool DialogActive() {
		return dialogBoxes != null && dialogBoxes.Count > 0;
	}
	
	/// <summary>
	/// The invoker is read before PopDialog removes it, so its DialogOK event runs after the dialog
	/// is already disabled.
	/// </summary>
	public void DialogOK() {
		if(dialogBoxes.Count > 0) {
			MUIElement invoker = dialogInvokers[dialogInvokers.Count - 1];
			PopDialog();
			invoker.DoEvent(MUIEvent.DialogOK);
		}
	}
	
	public void DialogCancel() {
		if(dialogBoxes.Count > 0) {
			MUIElement invoker = dialogInvokers[dialogInvokers.Count - 1];
			PopDialog();
			invoker.DoEvent(MUIEvent.DialogCancel);
		}
	}
	
	/// <summary>
	/// Centred on the origin, to match ScreenToGUIPoint. For example, 960x640 spans x from -480 to
	/// 480 and y from -320 to 320.
	/// </summary>
	public Rect GetGUIBounds() {
		return new Rect(-guiWidth*0.5f, -guiHeight*0.5f, guiWidth, guiHeight);
	}
	
	public Texture2D blackoutTexture;
	
	/// <summary>
	/// One hit list per pointer slot, refilled by each CheckInput call and sorted nearest first.
	/// </summary>
	private List<MUIElement>[] _allMouseOverElements;
	public List<MUIElement>[] allMouseOverElements {
		get {
			if(_allMouseOverElements == null) {
				_allMouseOverElements = new List<MUIElement>[5];
				for(int i = 0; i < _allMouseOverElements.Length; i++) {
					_allMouseOverElements[i] = new List<MUIElement>();
				}
			}
			return _allMouseOverElements;
		}
	}
	
	private int lastUpdateFrame;
	private Vector3 lastMouseDownLoc;
	private bool mouseDragActive = false;
	/// <summary>
	/// When set, MouseUp goes to the pressed element on release even if the pointer has left it.
	/// </summary>
	public static bool dragHack = false;
	/// <summary>
	/// When set, hover changes are still sent while the button is held.
	/// </summary>
	public static bool mouseOverHack = false;
	public void CheckInput(int touch) {
		// Only touch 0 is limited to once per frame. Every slot reads the same
		// InputEx.mousePosition and button 0.
		if(lastUpdateFrame == Time.frameCount && touch == 0) return;
		lastUpdateFrame = Time.frameCount;
		MUIMouseInfo mi = mouseInfo[touch];
		Vector3 mousePos = ScreenToGUIPoint(InputEx.mousePosition);
		bool wasMouseClickConsumed = false;
		bool wasScrollConsumed = false;
		MUIElement overElement = null;
		allMouseOverElements[touch].Clear();

		//Find all mouse over elements, select the one that is closest to the eye for further event handling
		float nearestZ = float.MaxValue;
		// The nearest hit is the one with the smallest z. Elements with ignoreDefaultInput still
		// enter the hit list but can never become overElement.
		foreach(KeyValuePair<int, MUIElement> kvElem in enabledElements){
			MUIElement elem = kvElem.Value;
			if(elem != null && elem.enabled && elem.Intersects(new Vector2(mousePos.x, mousePos.y))) {
				float z = elem.transform.position.z;
				if(!elem.ignoreDefaultInput && z < nearestZ) {
					overElement = elem;
					nearestZ = z;
				}
				allMouseOverElements[touch].Add(elem);
			}
		}
		allMouseOverElements[touch].Sort(
			delegate(MUIElement x, MUIElement y) {
				return x.transform.position.z.CompareTo(y.transform.position.z);
			}
		);
		
		bool wasMouseDown = mi.mouseDown;
		// The hit list is copied into allMouseDownElements on the press frame and on every frame
		// while the button stays down.
		if(wasMouseDown || InputEx.GetMouseButtonDown(0)){
			// This copies the hit list, so clearing one list leaves the other as it is.
			mi.allMouseDownElements.Clear();
			mi.allMouseDownElements.AddRange(allMouseOverElements[touch]);
		}
		else {
			mi.allMouseDownElements.Clear();
		}

		//Get mouse over and mouse down elements
		MUIElement downTarget = mi.mouseDownElem;
		MUIElement lastOverElement = mi.mouseOverElem;

		//Mouse is down but mouse is moving AND the overElement != dragged element
		if(!wasMouseDown || (wasMouseDown && MUISystem.mouseOverHack || (wasMouseDown && overElement != null && overElement != lastOverElement))) {
			if(!wasMouseDown || (wasMouseDown && MUISystem.mouseOverHack)) {
				if(overElement != lastOverElement) {
					//If mouse is over an element and then moves to another element - don't need to move back out
					if(lastOverElement != null) {
						lastOverElement.DoEvent(MUIEvent.MouseLeave);
					}

					lastOverElement = overElement;
					mi.mouseOverElem = overElement;
					if(lastOverElement != null) {
						overElement.DoEvent(MUIEvent.MouseOver);
					}
				}
			}
			
			if(InputEx.GetMouseButtonDown(0)) {
				lastMouseDownLoc = mousePos;
			
				if(overElement != lastOverElement && overElement.dragToActivate) {
					lastOverElement = overElement;
					mi.mouseOverElem = overElement;
					if(downTarget != null) {
						downTarget.DoEvent(MUIEvent.MouseUp);
					}				
				}
				
				// The press goes to the element now hovered. mouseDown and mouseDownLoc start the
				// drag test below.
				downTarget = lastOverElement;
				mi.mouseDownElem = downTarget;
				if(lastOverElement != null) {
					overElement.DoEvent(MUIEvent.MouseDown);
				}
				mi.mouseDownElem = downTarget;
				mi.mouseDown = true;
				mi.mouseDownLoc = mousePos;
			}
		}
		
		// Any pressed element makes InputEx.ConsumeMouseButtons run at the end, so other code sees
		// no click.
		if(downTarget != null) {
			wasMouseClickConsumed = true;
		}
		
		if(mi.mouseDown) {
			if(!mouseDragActive) {
				// The drag starts once the pointer is more than 2 GUI units from the press point.
				// For example, a press at (0,0) followed by a move to (1.5,1.5) gives about 2.12,
				// so a drag starts. It stays active until release.
				Vector3 dragOffset = lastMouseDownLoc - mousePos;
				mouseDragActive = dragOffset.magnitude > 2;
			}

			// An element with ignoreInputOnMouseDrag gives up the press as soon as a drag starts:
			// it gets MouseUp and MouseLeave and cannot get a Click.
			if(mouseDragActive && downTarget != null && lastOverElement != null && lastOverElement.ignoreInputOnMouseDrag) {
				lastOverElement.DoEvent(MUIEvent.MouseUp);
				lastOverElement.DoEvent(MUIEvent.MouseLeave);
				lastOverElement = null;
				downTarget = null;
				mi.mouseDownElem = null;
			}
				
			// Moving back onto the pressed element resends MouseOver and MouseDown. Leaving it
			// sends MouseLeave.
			if(downTarget != null) {
				lastOverElement = mi.mouseOverElem;
				if(overElement == downTarget) {
					if(overElement != lastOverElement) {
						overElement.DoEvent(MUIEvent.MouseOver);
						overElement.DoEvent(MUIEvent.MouseDown);
					}
				}
				else {
					if(overElement != lastOverElement && lastOverElement != null) {
						lastOverElement.DoEvent(MUIEvent.MouseLeave);
					}
				}
			}
			mi.mouseOverElem = overElement;
				
			if(InputEx.GetMouseButtonUp(0)) {
				if(downTarget != null) {
					if(MUISystem.dragHack) {
						downTarget.DoEvent(MUIEvent.MouseUp);
					}
					if(overElement == downTarget) {
						if(!MUISystem.dragHack) {
							downTarget.DoEvent(MUIEvent.MouseUp);
						}
						// Releases at t=1.00 and t=1.25 on the same element are 0.25 s apart,
						// under 0.3, so the second gives a DoubleClick. If the handler returns
						// false, a Click follows as well.
						if(downTarget == mi.lastMouseDownElem && Time.time - mi.lastClickTime < DOUBLE_CLICK_TIME) {
							bool consumeMouseButtons = downTarget.DoEvent(MUIEvent.DoubleClick);
							if(!consumeMouseButtons) {
								downTarget.DoEvent(MUIEvent.Click);
							}
						} else {
							downTarget.DoEvent(MUIEvent.Click);
						}
						// Buttons flagged DialogOK or DialogCancel raise that event on themselves
						// after the click.
						if(downTarget.HasFlag(MUIElementFlags.DialogOK)) {
							downTarget.DoEvent(MUIEvent.DialogOK);
						}
						else if(downTarget.HasFlag(MUIElementFlags.DialogCancel)) {
							downTarget.DoEvent(MUIEvent.DialogCancel);
						}
						mi.lastMouseDownElem = downTarget;
						mi.lastClickTime = Time.time;
					} else {
						if(overElement != null) {
							overElement.DoEvent(MUIEvent.MouseOver);
						}
					}
				}
				// Press state is cleared on every release, whether or not an element was pressed.
				mi.mouseDown = false;
				mi.mouseDownElem = null;
				mouseDragActive = false;
			}
		}
		
		if(mi.mouseOverElem != null) {
			// A negative axis value means ScrollDown. The wheel is consumed only if the handler
			// returns true.
			float scroll = InputEx.GetAxis("Mouse ScrollWheel");
			if(scroll < 0) {
				bool consumeMouseWheel = mi.mouseOverElem.DoEvent(MUIEvent.ScrollDown);
				if(consumeMouseWheel) wasScrollConsumed = true;
			}
			else if(scroll > 0) {
				bool consumeMouseWheel = mi.mouseOverElem.DoEvent(MUIEvent.ScrollUp);
				if(consumeMouseWheel) wasScrollConsumed = true;
			}
		}
		else if(downTarget != null && downTarget.dragToActivate) {
			downTarget = null;
			mi.mouseDownElem = null;
			wasMouseClickConsumed = false;
		}
		
		if(wasMouseClickConsumed) {
			InputEx.ConsumeMouseButtons();
		}
		if(wasScrollConsumed) {
			InputEx.ConsumeMouseWheel();
		}
	}
	
	/// <summary>
	/// Any duplicate MUISystem destroys its whole GameObject. The surviving one persists across
	/// scene loads.
	/// </summary>
	void Start() {
		if(instance == this) {
			DontDestroyOnLoad(this);
			StartCoroutine("DelayedInitAnchoring");
		}
		else {
			Destroy(this.gameObject);
		}
	}
	
	/// <summary>
	/// Waits two end-of-frame points before sizing the camera again, after OnEnable has already
	/// sized it once.
	/// </summary>
	IEnumerator DelayedInitAnchoring() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		HandleResolutionChanged();
	}	
		
	//removes any null elements that may have been missed because they were destoryed without unregistering (eg. by scene asset loader)
	private void ClearNullElements() {
		if(allElements != null) {
			allElements.RemoveAll(delegate (MUIElement item) {
				return item == null;
			});
		}
		
		if(childElements != null) {
			childElements.RemoveAll(delegate (MUIElement item) {
				return item == null;
			});
		}

		if(enabledElements != null) {
			// Keys are collected first and removed after the loop, because changing a Dictionary
			// while enumerating it throws.
			List<int> removeKeys = new List<int>();
			foreach(KeyValuePair<int, MUIElement> kvElem in enabledElements){
				if(kvElem.Value == null){
					removeKeys.Add(kvElem.Key);
				}
			}
			for(int i = 0; i < removeKeys.Count; i++){
				enabledElements.Remove(removeKeys[i]);
			}
		}
	}
	
	void OnEnable() {
		if(instance != this) {
			return;
		}
		
		Init();
		ClearNullElements();
		UpdateData();
		
		//if camera hasn't been initialized we need to this to ensure correct size
		UpdateCamera(camera.pixelWidth, camera.pixelHeight);
		
		oldScreenWidth = Screen.width; 
		oldScreenHeight = Screen.height;

		BitmapText.InitBuffers(MAX_NUM_CHARS, MAX_NUM_LINES);
		
		// A fresh MUIMouseInfo is made on each enable, so hover and press state from before is
		// discarded.
		for(int i = 0; i < 5; i++) {
			mouseInfo[i] = new MUIMouseInfo();
		}
	}
	
	void OnDestroy() {
		if(instance == this) {
			MUISystem.isInitalized = false;
			MUISystem._instance = null;
		}
	}

	public void Update() {
		// Screen size is polled each frame, and a change resizes the camera.
		if(oldScreenWidth != Screen.width || oldScreenHeight != Screen.height) { //replaces the Unity function 'OnResizeWindow' which doesn't work for this purpose anyways
			HandleResolutionChanged();
			oldScreenWidth = Screen.width;
			oldScreenHeight = Screen.height;
		}
		for(int i = 0; i < childElements.Count; i++) {
			MUIElement child = childElements[i];
			if(child != null) {
				child.MUIUpdate();
			}
		}
		// The class runs in edit mode too, but InputEx advances only while playing.
		if(Application.isPlaying) {
			InputEx.UpdateInput();
		}
	}
	
	private void HandleResolutionChanged() {
		UpdateCamera(camera.pixelWidth, camera.pixelHeight);
	}
	
	private void UpdateCamera(float width, float height) {
		float x = 0;
		float y = 0;
		// Devices whose graphics version starts with "Direct" get a half-unit offset on both axes.
		if (SystemInfo.graphicsDeviceVersion.StartsWith("Direct")) {
       	 	x += 0.5f; // Half texel scaled offset
       	 	y = -0.5f;
		}
		transform.position = new Vector3(x, y, transform.position.z);
		camera.clearFlags = CameraClearFlags.Depth;
		camera.nearClipPlane = 0.3f;
		camera.farClipPlane = 1000.0f;
		camera.depth = 150;
		camera.orthographic = true;
	
		// Example with a 960x640 GUI (aspect 1.5). On a 1024x768 screen, 768*1.5=1152 is more than
		// 1024, so the size is 960/1.333/2=360. On a 1920x1080 screen, 1620 is not more than 1920,
		// so the size is 320.
		if(resizeWithScreen) {
			float screenAspect = ((float)guiWidth)/((float)guiHeight);
			float cameraHeightAtDist = height*screenAspect;
			float camRatio = width/height;
			if(cameraHeightAtDist > width) {
				camera.orthographicSize = guiWidth/camRatio/2;
			}
			else {
				camera.orthographicSize = guiHeight/2f;
			}
		}else {
			camera.orthographicSize = Screen.height/2f;
		}
		// The camera renders only the "Hud" layer.
		camera.cullingMask = 1 << LayerMask.NameToLayer("Hud");
	}
	
	/// <summary>
	/// Moves the origin to the screen centre and scales by the same rule as UpdateCamera. For
	/// example, on 1024x768 the pixel (1024,768) becomes (512,384), times 960/1024, which gives
	/// (480,360).
	/// </summary>
	public Vector3 ScreenToGUIPoint(Vector3 point) {
		Vector3 p = new Vector3();
		p.x = point.x - Screen.width*0.5f;
		p.y = point.y - Screen.height*0.5f;
		if(resizeWithScreen) {
			float screenAspect = ((float)guiWidth)/((float)guiHeight);
			float cameraHeightAtDist = Screen.height*screenAspect;
			float scale = 1.0f;
			if(cameraHeightAtDist > Screen.width) {
				scale = ((float)guiWidth)/((float)Screen.width);
			}
			else {
				scale = ((float)guiHeight)/((float)Screen.height);
			}
			p *= scale;
		}

		return p;
	}
}
