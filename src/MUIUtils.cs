/*
 * Builds MUICallback delegates that give UI elements behaviour: sending key or named button
 * presses through InputEx, toggling, showing a tooltip on hover, tying a page to a tab's on state,
 * and keeping a group of buttons exclusive. Small nested classes hold each callback's state, such
 * as the key, the target element or the button list, and their Callback method becomes the
 * delegate. The Make* methods attach these with AddCallback and then set each element's starting
 * on state. In tab groups every tab gets the group's shared radio callback first and its own page
 * callback second, so the page follows the tab whenever a ButtonOnChanged event arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MUIUtils  {

	class KeyPresserObject {
		KeyCode theKey;
		
		public KeyPresserObject(KeyCode key) {
			theKey = key;
		}
		
		
		public bool Callback (MUIElement element, MUIEvent ev) {
			if (ev == MUIEvent.MouseDown) {
				InputEx.SendKeyDown(theKey);
				return true;
			} else if (ev == MUIEvent.MouseUp) {
				InputEx.SendKeyUp(theKey);
				return true;
			}
			return false;
		}
		
	}
	
	
	class ButtonPresserObject {
		string theButton;
		bool toggle;
		/// <summary>
		/// Remembers the toggle state between presses; it is read only when toggle is true.
		/// </summary>
		bool on;
		
		public ButtonPresserObject(string button, bool toggle) {
			theButton = button;
			this.toggle = toggle;
		}
		
		
		/// <summary>
		/// In toggle mode each MouseDown alternates between sending down and up, MouseUp is
		/// ignored, and the result is false. Otherwise down goes out on MouseDown and up on
		/// MouseUp, each returning true.
		/// </summary>
		public bool Callback (MUIElement element, MUIEvent ev) {
			if (ev == MUIEvent.MouseDown) {
				if (toggle) {
					on = !on;
					if (on) {
						InputEx.SendButtonDown(theButton);
					} else {
						InputEx.SendButtonUp(theButton);
					}
				} else {
					InputEx.SendButtonDown(theButton);
					return true;
				}
			} else if (ev == MUIEvent.MouseUp) {
				if (toggle) {
				} else {
					InputEx.SendButtonUp(theButton);
					return true;
				}
			}
			return false;
		}
		
	}
	
	
	/// <summary>
	/// Flips the element on every MouseDown and returns false for every event, including the one it
	/// acted on.
	/// </summary>
	static bool ToggleCallback (MUIElement element, MUIEvent ev) {
		if (ev == MUIEvent.MouseDown) {
			element.SetOn(!element.isOn);
		}
		return false;
	}
	
	
	public static MUICallback Toggle() {
		return new MUICallback(ToggleCallback);
	}
	

	public static MUICallback KeyPresser(KeyCode key) {
		return new MUICallback((new KeyPresserObject(key)).Callback);
	}
	
	public static MUICallback ButtonPresser(string button, bool toggle) {
		return new MUICallback((new ButtonPresserObject(button, toggle)).Callback);
	}
	
	
	
	class TooltipObject {
		MUIElement tooltip;
		public TooltipObject (MUIElement tooltip) {
			this.tooltip = tooltip;
		}
		public bool Callback(MUIElement element, MUIEvent ev) {
			if (ev == MUIEvent.MouseOver) {
				tooltip.SetEnabled(true);
				return true;
			} else if (ev == MUIEvent.MouseLeave) {
				tooltip.SetEnabled(false);
				return true;
			}
			return false;
		}
	}
	
	public static MUICallback Tooltip(MUIElement tooltip) {
		
		return new MUICallback((new TooltipObject(tooltip)).Callback);
		
	}
	
	class TabBodyObject {
		MUIElement tabBody;
		public TabBodyObject(MUIElement tabBody) {
			this.tabBody = tabBody;
		}
		
		public bool Callback(MUIElement element, MUIEvent ev) {
			if (ev == MUIEvent.ButtonOnChanged) {
				tabBody.SetEnabled(element.isOn);
				return true;
			}
			return false;
		}
	}
	
	public static MUICallback Tab(MUIElement tabBody) {
		return new MUICallback((new TabBodyObject(tabBody)).Callback);
	}
	
	
	class RadioButtonObject {
		IList<MUIElement> buttons;
		bool allowZero;
		
		public RadioButtonObject(IList<MUIElement> buttons, bool allowZero) {
			this.buttons = buttons;
			this.allowZero = allowZero;
		}
		
		
		/// <summary>
		/// One instance is shared by the whole group. Pressing an off button turns every button in
		/// the list off and then turns this one on. Pressing a button that is already on turns it
		/// off only when allowZero is set, so a popup group can close all pages while a tab group
		/// always keeps one open.
		/// </summary>
		public bool Callback(MUIElement element, MUIEvent ev) {
			if (ev == MUIEvent.MouseDown) {
				if (element.isOn) {
					if (allowZero) {
						element.SetOn(false);
					}
				} else {
					for (int i = 0; i < buttons.Count; i++) {
						if (buttons[i].isOn) {
							buttons[i].SetOn(false);
						}
					}
					
					element.SetOn(true);
				}
				
			}
			
			
			return false;
		}
		
		
	}
	static MUICallback RadioButton(IList<MUIElement> buttons, bool allowZero) {
		return (new RadioButtonObject(buttons, allowZero)).Callback;
	}
	
	/// <summary>
	/// An empty tab list returns quietly, and a count mismatch logs an error and attaches nothing.
	/// Tab i drives page i. Without allowZero the first tab starts on and the rest off; with it,
	/// every tab starts off.
	/// </summary>
	static void MakeTabInternal(IList<MUIElement> tabs, IList<MUIElement> pages, bool allowZero) {
		if (tabs.Count == 0) {
			return;
		}
		if (tabs.Count != pages.Count) {
			GeneratedPlugin.DebugLogError("tab/page count mismatch!  not making tab group.");
			return;
		}
		MUICallback radioButtonCallback = RadioButton(tabs, allowZero);
		for (int i = 0; i < tabs.Count; i++) {
			tabs[i].AddCallback(radioButtonCallback);
			tabs[i].AddCallback(Tab(pages[i]));
			//select the first tab by default

			if (i == 0 && !allowZero) {
				tabs[i].SetOn(true);
			} else {
				tabs[i].SetOn(false);
			}
		}
	}
	
	public static void MakeTabGroup(IList<MUIElement> tabs, IList<MUIElement> pages) {
		MakeTabInternal(tabs, pages, false);
	}
	
	public static void MakePopupGroup(IList<MUIElement> tabs, IList<MUIElement> pages) {
		MakeTabInternal(tabs, pages, true);
	}
	
	//Allows for only 1 selected button out of the group at a time.
	public static void MakeRadioGroup(params MUIElement[] buttons) {
		// -1 matches no index, so every button starts off.
		MakeRadioGroup (-1, buttons);
	}
	
	public static void MakeRadioGroup(int selectedIndex, params MUIElement[] buttons) {
		
		MUICallback radioButtonCallback = RadioButton(buttons, false);
		
		for (int i = 0; i < buttons.Length; i++) {
			buttons[i].AddCallback(radioButtonCallback);
			if (i == selectedIndex) {
				buttons[i].SetOn(true);
			} else {
				buttons[i].SetOn(false);
			}
		}
		
	}

	public static void MakeToggle(MUIElement button) {
		button.AddCallback(Toggle());
	}
	
	/// <summary>
	/// Keeps the buttons' current on states except that only the first on button stays on. For
	/// example, on, off, on becomes on, off, off.
	/// </summary>
	public static void MakeDataRadioGroup(string dataName, params MUIElement[] buttons) {
		
		MUICallback radioButtonCallback = RadioButton(buttons, false);
		bool hadFirstOn = false;
		
		for (int i = 0; i < buttons.Length; i++) {
			buttons[i].AddCallback(radioButtonCallback);
			if (buttons[i].isOn) {
				if (hadFirstOn) {
					buttons[i].SetOn(false);
				}
				hadFirstOn = true;
			}
		}
		
	}
	
	
	/// <summary>
	/// Disables the target when the element carrying this callback receives MouseDown.
	/// </summary>
	public static MUICallback HideElement(MUIElement elementToHide){
		return delegate (MUIElement elem, MUIEvent ev){
			if(ev == MUIEvent.MouseDown){
			elementToHide.SetEnabled(false);
			return true;
			} else {
				return false;
			}
		};
	}
	
	
	/// <summary>
	/// The pref counts 0 as off and any other value as on, with defaultVal used when the pref is
	/// absent. ListChanged copies the stored value to the element. MouseDown flips it, stores 0 or
	/// 1, and shows the new state on the element.
	/// </summary>
	public static MUICallback TogglePlayerPref(string pref, bool defaultVal) {
		return delegate (MUIElement elem, MUIEvent ev) {
					
					if (ev == MUIEvent.ListChanged) {
						GeneratedPlugin.DebugLog("listchanged: " + pref);
						elem.SetOn(!(PlayerPrefs.GetInt(pref, defaultVal ? 1 : 0) == 0));
						return true;
					} else if (ev == MUIEvent.MouseDown) {
						int val = PlayerPrefs.GetInt(pref, defaultVal ? 1 : 0);
						if (val != 0) {
							val = 0;
						} else {
							val = 1;
						}
						
						PlayerPrefs.SetInt(pref, val);
						
						elem.SetOn(!(val == 0));
						return true;
						}
					return false;
				};
		
	}
}
