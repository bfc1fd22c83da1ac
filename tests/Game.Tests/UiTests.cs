/*
 * Exercises the MUI interface and bitmap-text code through the test host. Each test boots a scene
 * with TestPlayer on a fresh save folder with static state reset, and advances it with
 * Player.Frame, Frames or Wait. Input goes through Commands: clicks, drags and raw mouse paths.
 * The tests then check element state, saved PlayerPrefs, geometry from GetScreenBounds and the
 * text the host's screen dump prints. The boot helpers here wait until the wanted screen exists
 * and run two more frames before returning it. Several tests also require EngineLoop.exceptions to
 * be empty at the end.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestPlayer;

public class UiTests
{
	/// <summary>
	/// Output is thrown away, so unlike TestPlayer.Do a click or drag whose target is not found
	/// does not fail here; the assertions after it have to catch that.
	/// </summary>
	static void Run(string command) { Commands.Run(command, TextWriter.Null); }

	/// <summary>
	/// Like TestPlayer.BootToMainScreen, but it runs two frames after the main screen becomes
	/// visible instead of one, and it returns the Progression instance.
	/// </summary>
	static Progression BootGame()
	{
		TestPlayer.Boot("game");
		TestPlayer.RunUntil(() => Progression.instance != null && Visible(Progression.instance.mainScreen));
		Player.Frames(2);
		return Progression.instance;
	}

	/// <summary>
	/// The scene gets the class name of T as its only argument. The method waits until an object of
	/// type T exists, lets it settle for two frames and returns it.
	/// </summary>
	static T BootDemo<T>() where T : MUIScreen
	{
		TestPlayer.Boot("mui-demo", typeof(T).Name);
		TestPlayer.RunUntil(() => Object.FindObjectOfType(typeof(T)) != null);
		Player.Frames(2);
		return (T)Object.FindObjectOfType(typeof(T));
	}

	[Fact]
	public void ClickReachesTheButtonInMuiOrderChangesItsModeAndPlaysUiSounds()
	{
		MUIButton a = (MUIButton)BootDemo<UIButtonsScreen>()["BtnA"];
		List<string> seen = new List<string>();
		// Records each event with the button's mode at that moment. ButtonOnChanged is skipped so
		// that only the pointer sequence remains to compare.
		a.AddCallback((e, ev) => { if (ev != MUIEvent.ButtonOnChanged) seen.Add(ev + ":" + a.GetButtonMode()); return false; });
		// Cleared so the sound assertions see only what this click played.
		AudioSource.played.Clear();

		Run("click BtnA");

		Assert.Equal(new[] { "MouseOver:Hover", "MouseDown:OnActive", "MouseUp:OnHover", "Click:OnHover" }, seen);
		Assert.Contains(AudioSource.played, p => p.Key == "UIMouseOver");
		Assert.Contains(AudioSource.played, p => p.Key == "UISelect");
		Assert.Empty(EngineLoop.exceptions);
	}

	/// <summary>
	/// Four presses go out, and only the last is expected to land. BtnPlay belongs to the example
	/// main screen, not to this screen. BtnB is disabled. The last press falls on BtnC and BtnD,
	/// which overlap.
	/// </summary>
	[Fact]
	public void OnlyTheNearestEnabledElementOnAnEnabledScreenIsHit()
	{
		UIButtonsScreen s = BootDemo<UIButtonsScreen>();
		List<string> pressed = new List<string>();
		MUIElement play = UIExampleMain.instance.mainScreen["BtnPlay"];
		foreach (MUIElement e in new[] { play, s["BtnB"], s["BtnC"], s["BtnD"] })
			e.AddCallback((x, ev) => { if (ev == MUIEvent.MouseDown) pressed.Add(x.name); return false; });
		s["BtnB"].SetEnabled(false);
		// Puts BtnD on BtnC's spot but 5 units lower in z, so where they overlap BtnD is the
		// nearer element and must take the hit.
		s["BtnD"].transform.position = s["BtnC"].transform.position + new Vector3(0, 0, -5);

		Commands.Mouse(play.transform.position);
		Commands.Mouse(s["BtnB"].transform.position);
		// The point is offset (30, 20) from BtnC's centre and must still fall inside BtnD, which
		// now covers the same area.
		Commands.Mouse(s["BtnC"].transform.position + new Vector3(30, 20, 0));

		Assert.Equal(new[] { "BtnD" }, pressed);
	}

	/// <summary>
	/// BtnA to BtnF behave as one radio group. Clicking BtnC turns BtnA off, and a second click on
	/// BtnC leaves it on. The toggles flip on each click: TglBtnB, clicked twice, ends off, and
	/// TglBtnA, clicked once, ends on.
	/// </summary>
	[Fact]
	public void RadioGroupKeepsOneButtonOnAndTogglesFlipOnTheirOwn()
	{
		UIButtonsScreen s = BootDemo<UIButtonsScreen>();

		Run("click BtnA");
		Run("click BtnC");
		Run("click BtnC");
		Run("click TglBtnA");
		Run("click TglBtnB");
		Run("click TglBtnB");

		Assert.Equal(new[] { false, false, true, false, false, false }, new[] { "BtnA", "BtnB", "BtnC", "BtnD", "BtnE", "BtnF" }.Select(n => s[n].isOn));
		Assert.True(s["TglBtnA"].isOn);
		Assert.False(s["TglBtnB"].isOn);
	}

	[Fact]
	public void OptionsSlidersSaveTheirSettingsApplyThemAtOnceAndShowThemOnOpening()
	{
		Progression p = BootGame();
		Run("click BtnOptions");
		UIOptions o = p.options;
		AudioSource music = ((SpinOrDieMusicPlayer)Object.FindObjectOfType(typeof(SpinOrDieMusicPlayer))).audio;

		// The music source only takes the new volume after a frame. SoundManager's own source
		// already reads 0.6 right after the SliderMusicKnob drag, while the music source needs one
		// more frame.
		Run("drag CMSliderMusicKnob -150 0");
		Player.Frame();
		Assert.Equal(0.3f, music.volume, 3);
		Run("drag SliderMusicKnob -60 0");
		Assert.Equal(0.6f, SoundManager.instance.audio.volume, 3);
		Player.Frame();
		Assert.Equal(0.6f, music.volume, 3);
		Run("drag SliderSFXKnob -150 0");
		Run("drag SliderSpeedFactorKnob 150 0");
		Run("drag MouseSensitivityKnob 150 0");
		Run("drag MouseInversionKnob -300 0");
		Run("drag MouseScrollInversionKnob -300 0");
		// Leaving with BtnGoBack and opening again checks that the sliders are set from the saved
		// values when the screen opens, not only that the values were saved.
		Run("click BtnGoBack");
		Run("click BtnOptions");

		Assert.Equal(0.5f, PlayerPrefs.GetFloat("SFX Volume"), 3);
		Assert.Equal(0.5f, AudioListener.volume, 3);
		Assert.Equal(1.25f, SliderSpeedFactor.SpeedFactor, 3);
		Assert.Equal(5.5f, PlayerPrefs.GetFloat("Mouse Sensitivity"), 3);
		Assert.Equal(-1, PlayerPrefs.GetInt("InvertY"));
		Assert.Equal(-1, PlayerPrefs.GetInt("InvertScroll"));
		Assert.Equal(0.6f, PlayerPrefs.GetFloat("Music Volume"), 3);
		// CMSliderMusicKnob was dragged to 0.3 earlier, yet it reads 0.6 here. The later
		// SliderMusicKnob drag saved 0.6 under Music Volume, and that saved value is what the
		// slider shows on reopening.
		Assert.Equal(0.6f, ((MUISlider)o["CMSliderMusicKnob"]).GetScrollValue(), 3);
		Assert.Equal(0.5f, ((MUISlider)o["SliderSFXKnob"]).GetScrollValue(), 3);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void SliderKnobTravelsItsLengthLessItsWidthAndClampsToZeroAndOne()
	{
		Progression p = BootGame();
		Run("click BtnOptions");
		MUISlider knob = (MUISlider)p.options["SliderSpeedFactorKnob"];
		// The knob's travel is 260 units, so SetScrollValue(0.25) moves it 65 from
		// originalPosition.x. A 600-unit drag overshoots and clamps at 1 (start + 260) and saves 1
		// under Speed Factor. A drag of -30 from there then gives 0.9.
		float start = knob.originalPosition.x;

		knob.SetScrollValue(0.25f);
		Assert.Equal(start + 260 * 0.25f, knob.transform.localPosition.x, 3);
		Run("drag SliderSpeedFactorKnob 600 0");
		Assert.Equal(1f, knob.GetScrollValue());
		Assert.Equal(start + 260, knob.transform.localPosition.x, 3);
		Assert.Equal(1f, PlayerPrefs.GetFloat("Speed Factor"));
		Run("drag SliderSpeedFactorKnob -30 0");
		Assert.Equal(0.9f, knob.GetScrollValue(), 3);
	}

	[Fact]
	public void CMSliderMusicFindsItsMusicSourceBeforeTheSliderFirstReportsItsValue()
	{
		TestPlayer.Boot("dialogs");
		Player.Frames(2);
		PlayerPrefs.SetFloat("Music Volume", 0.25f);
		// The volume is saved before the slider exists. The group is built inactive and activated
		// only after CMSliderMusic has its music_object. The source must then hold 0.25 straight
		// away, with no frame run, so the component finds its source before the slider first
		// reports a value.
		AudioSource source = Build.Object<AudioSource>("Music", null);
		GameObject group = Build.Object("Setting", null);
		group.active = false;
		Ui.Slider(group.transform, "Knob", 0, 0, 300);
		group.AddComponent<CMSliderMusic>().music_object = source.transform;

		group.active = true;

		Assert.Equal(0.25f, source.volume);
	}

	[Fact]
	public void AboutCreditsAndMoreGamesOpenFromTheMenusAndGoBack()
	{
		Progression p = BootGame();

		// Each switch is checked right after the click with no frame in between, so showing the
		// new screen and hiding the old one must both happen during the click itself.
		Run("click BtnAbout");
		Assert.True(Visible(p.About));
		Assert.False(Visible(p.mainScreen));
		Run("click BtnCredits");
		Assert.True(Visible(p.Credits));
		Assert.False(Visible(p.About));
		Run("click BtnGoBack");
		Assert.True(Visible(p.mainScreen));
		Assert.False(Visible(p.Credits));
		Run("click BtnAbout");
		Run("click BtnGoBack");
		Run("click BtnMoreGames");
		Assert.True(Visible(p.moreGames));
		Run("click BtnGoBack");
		Assert.True(Visible(p.mainScreen));
		Assert.False(Visible(p.moreGames));
	}

	[Fact]
	public void TextWrapsAlignsClipsAndShowsWhatSetTextAndReplacePut()
	{
		UITextScreen s = BootDemo<UITextScreen>();
		Rect left = s["TextLeft"].GetScreenBounds(), center = s["TextCenter"].GetScreenBounds(), right = s["TextRight"].GetScreenBounds();

		// Bounds are centred on 0. The left-aligned text starts near -140, the right-aligned text
		// ends near 140, and the centred text has xMin + xMax near zero. TextClipped is expected
		// to be cut to a top edge between 1 and 30 and a left edge between 0 and 1.
		Assert.InRange(left.height, 45f, 80f);
		Assert.InRange(left.xMin, -140f, -139f);
		Assert.InRange(right.xMax, 139f, 140f);
		Assert.InRange(center.xMin + center.xMax, -1f, 1f);
		Assert.InRange(s["TextClipped"].GetScreenBounds().yMax, 1f, 30f);
		Assert.InRange(s["TextClipped"].GetScreenBounds().xMin, 0f, 1f);

		s["Title"].SetText("Set by code");
		s["TextLeft"].replacementKey = "body";
		// TextLeft is given the key body first, so this replacement pass puts 42 into it. After
		// one frame the screen dump must show that value and the text set on Title.
		Util.DoReplacements(s.transform, "body", 42);
		Player.Frame();
		Assert.Contains("Title: Set by code", Screen());
		Assert.Contains("TextLeft: 42", Screen());
	}

	[Fact]
	public void BitmapTextWrapsAtItsWidthAndShrinksToFitItsHeight()
	{
		TestPlayer.Boot("dialogs");
		Player.Frames(2);
		string words = "Ride dodge and collect diamonds pedal to go faster";
		BitmapText text = new BitmapText { font = BitmapFonts.instance.GetFont(Ui.FontName), width = 200 };
		// The buffers are sized at four vertices and six triangle indices per character, one quad
		// each.
		Vector3[] vertices = new Vector3[words.Length * 4];
		int[] triangles = new int[words.Length * 6];

		text.UpdateMeshBuffers(words, 0, 0, vertices, new Vector2[vertices.Length], new Color[vertices.Length], triangles);
		Rect wrapped = text.nonClippedBounds;
		text.height = 60;
		text.UpdateMeshBuffers(words, 0, 0, vertices, new Vector2[vertices.Length], new Color[vertices.Length], triangles);
		Rect shrunk = text.nonClippedBounds;

		Assert.InRange(wrapped.width, 150f, 200f);
		Assert.InRange(wrapped.height, 150f, 200f);
		Assert.InRange(shrunk.height, 40f, 70f);
	}

	/// <summary>
	/// Builds a BitmapText with the given box and lays out the text with the overload that takes no
	/// buffers. Callers read the quads from t.vertices afterwards.
	/// </summary>
	static BitmapText Digits(float width, float height, string text)
	{
		BitmapText t = new BitmapText { font = BitmapFonts.instance.GetFont(Ui.FontName), width = width, height = height };
		t.UpdateMeshBuffers(text, 0, 0);
		return t;
	}

	/// <summary>
	/// Width in x of the c-th character's quad, vertex 3 minus vertex 0, with four vertices per
	/// character. The tests take a zero width as a character left out of the layout.
	/// </summary>
	static float QuadWidth(BitmapText t, int c) { return t.vertices[c * 4 + 3].x - t.vertices[c * 4].x; }

	[Fact]
	public void BitmapTextWrapsAWordWhoseFirstLetterDoesNotFitAndKeepsAFirstLineTallerThanItsHeight()
	{
		TestPlayer.Boot("dialogs");
		Player.Frames(2);
		// In "00 00" at width 50, character 4, the last 0, gets a quad that sits lower than
		// character 0, so the second word went to a new line. With height 10 the first line is
		// still drawn although it is taller than 10, and the wrapped word is not.
		BitmapText wrapped = Digits(50, 0, "00 00");
		Assert.True(QuadWidth(wrapped, 4) > 0);
		Assert.True(wrapped.vertices[4 * 4].y < wrapped.vertices[0].y);

		BitmapText low = Digits(50, 10, "00 00");
		Assert.True(QuadWidth(low, 0) > 0);
		Assert.Equal(0, QuadWidth(low, 4));
	}

	[Fact]
	public void BitmapTextPoolHoldsLongWrappedTextAfterLineCountsAndSelectionFollowsCharacters()
	{
		TestPlayer.Boot("dialogs");
		Player.Frames(2);
		BitmapText t = Digits(200, 0, "");
		string words = "Ride dodge and collect diamonds pedal to go faster";
		int lines = t.GetNumLines(words);
		// Thirty-one counts of the same words must all agree, so counting lines must not disturb
		// what later counts or layouts get.
		for (int i = 0; i < 30; i++) Assert.Equal(lines, t.GetNumLines(words));

		string zeros = new string('0', 60);
		// Sixteen words of 60 zeros joined by spaces make 16 × 60 + 15 = 975 characters. At width
		// 1800 the last of them must still get a quad, so the text must fit in full.
		string sixteen = string.Join(" ", Enumerable.Repeat(zeros, 16));
		t.width = 1800;
		t.UpdateMeshBuffers(sixteen, 0, 0);
		Assert.True(QuadWidth(t, sixteen.Length - 1) > 0);

		foreach (string text in new[] { "0 00", "000000 00" })
		{
			t.width = 50;
			t.UpdateMeshBuffers(text, 0, 0);
			// Selecting the last two characters must span from vertex 0 of the first selected quad
			// to vertex 2 of the last. In "000000 00" those two characters sit on the wrapped
			// line.
			Rect[] selected = t.GetSelectionRectangles(text, text.Length - 2, text.Length, t.vertices, 0);
			Assert.Equal(t.vertices[(text.Length - 2) * 4].x, selected[0].xMin);
			Assert.Equal(t.vertices[(text.Length - 1) * 4 + 2].x, selected[0].xMax);
		}
	}

	[Fact]
	public void TextMeshUVsAreTheGlyphRegionsOfTheFont()
	{
		BitmapTextRenderer title = (BitmapTextRenderer)BootDemo<UITextScreen>()["Title"];
		Vector2[] uv = title.transform.FindChild("uiText").GetComponent<MeshFilter>().sharedMesh.uv;
		Rect t = BitmapFonts.instance.GetFont(Ui.FontName).GetCharInfo('T').UVRegion;

		// The font's UV rect is flipped in y in the mesh: vertex 0 takes (xMin, 1 - yMin) and
		// vertex 2 takes (xMax, 1 - yMax) of the glyph for T, the title's first character.
		Assert.Equal(new Vector2(t.xMin, 1 - t.yMin), uv[0]);
		Assert.Equal(new Vector2(t.xMax, 1 - t.yMax), uv[2]);
	}

	[Fact]
	public void ButtonTextClearedAndSetAgainKeepsTheAllStatesChild()
	{
		BootDemo<UIButtonsScreen>();
		// The prefab button has custom bounds off and a uiBtnAllStates child holding a 200 by 80
		// image. Clearing the text for a frame and setting it again must keep that child, so the
		// button still measures 200 wide and its label reads Again.
		MUIButton b = (MUIButton)Object.Instantiate(Build.Prefab(() =>
		{
			MUIButton prefab = Ui.Button(null, "BtnIcon", "Go", 0, -250);
			prefab.SetCustomBounds(false, 0, 0, 0, 0);
			Ui.Image(Build.Object("uiBtnAllStates", prefab.transform).transform, "Icon", 0, 0, 200, 80);
			return prefab;
		}));
		Player.Frames(2);

		b.SetDefaultButtonText("");
		Player.Frame();
		b.SetDefaultButtonText("Again");
		Player.Frames(2);

		Assert.Equal("Again", Ui.Label(b).text);
		Assert.Equal(200f, b.GetScreenBounds().width);
	}

	[Fact]
	public void SpriteBoundsWithAnOverrideHoldingNoImageSizesItsColliderFromTheChildImage()
	{
		TestPlayer.Boot("dialogs");
		Player.Frames(2);
		// overideImageObject points at a child with no image. The collider must then take its 100
		// by 40 size from the MUIImage child, and muiimage must be that same component.
		MUISpriteBounds sb = (MUISpriteBounds)Object.Instantiate(Build.Prefab(() =>
		{
			MUISpriteBounds prefab = Build.Object<MUISpriteBounds>("Sized", null);
			Ui.Image(prefab.transform, "Image", 0, 0, 100, 40);
			prefab.overideImageObject = Build.Object("Plain", prefab.transform).transform;
			return prefab;
		}));
		Player.Frames(2);

		Assert.Same(sb.GetComponentInChildren<MUIImage>(), sb.muiimage);
		Assert.Equal(new Vector3(100, 40, 0), sb.boxCollider.size);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void ListWithoutClippingIsOnePageAndPagingDragEnds()
	{
		MUIList list = (MUIList)BootDemo<UIListsScreen>()["VerticalList"];
		Vector3 p = list.transform.position + new Vector3(100, -100, 0);

		// The steps run on a background thread joined with a 10 s limit, so a paging or layout
		// loop that never ends fails the test instead of hanging the run. The final GetCurrentPage
		// call is inside the thread so that it also runs under the limit.
		System.Threading.Thread run = new System.Threading.Thread(() =>
		{
			// With clippingHeight 0 the whole list is one page, so after the paged drag it must
			// still report page 0.
			list.clippingHeight = 0;
			list.GetComponent<MUIListScroller>().scrollByPage = true;
			Player.Frames(2);
			Commands.Mouse(p, p + new Vector3(0, 20, 0), p + new Vector3(0, 40, 0));
			Player.Frames(10);
			list.GetCurrentPage();
		}) { IsBackground = true };
		run.Start();
		bool ended = run.Join(10000);

		Assert.True(ended);
		Assert.Equal(0, list.GetCurrentPage());
	}

	[Fact]
	public void ListDraggedWhileTheGameIsPausedKeepsItsScrollValue()
	{
		MUIList list = (MUIList)BootDemo<UIListsScreen>()["VerticalList"];
		// Even with time stopped, a 60-unit drag must move the list, and the 30 frames after
		// release must leave it at 60/300 = 0.2.
		Time.timeScale = 0;
		Vector3 p = list.transform.position + new Vector3(100, -100, 0);

		Commands.Mouse(p, p + new Vector3(0, 20, 0), p + new Vector3(0, 40, 0), p + new Vector3(0, 60, 0));
		Player.Frames(30);

		Assert.Equal(60f / 300, list.GetScrollValue(), 3);
	}

	[Fact]
	public void RowOfAListWithoutScrollerPressedAndDraggedLosesThePressOnceAndTheHitListStaysAfterRelease()
	{
		MUIList list = (MUIList)BootDemo<UIListsScreen>()["VerticalList"];
		// With the scroller removed, the row's Background is made to take input. A 15-unit drag
		// starting on it must give one MouseUp followed by one MouseLeave. After a further frame,
		// the first entry of allMouseOverElements must still contain the list.
		Object.DestroyImmediate(list.GetComponent<MUIListScroller>());
		MUIElement row = ((MUIScreen)list.GetElement(1))["Background"];
		row.acceptsInput = true;
		List<MUIEvent> seen = new List<MUIEvent>();
		row.AddCallback((x, ev) => { if (ev == MUIEvent.MouseUp || ev == MUIEvent.MouseLeave) seen.Add(ev); return false; });
		Vector3 p = list.transform.position + new Vector3(100, -75, 0);

		Commands.Mouse(p, p + new Vector3(0, 5, 0), p + new Vector3(0, 10, 0), p + new Vector3(0, 15, 0));
		Assert.Equal(new[] { MUIEvent.MouseUp, MUIEvent.MouseLeave }, seen);

		Player.Frame();
		Assert.Contains(list, MUISystem.instance.allMouseOverElements[0]);
	}

	[Fact]
	public void ScaledListKeepsItsStackedBoundsInWorldUnits()
	{
		BootGame();
		MUIList list = Ui.List(null, "Tiles", -400, 0, 300, 120);
		list.type = ListType.Horizontal;
		list.transform.localScale = new Vector3(0.5f, 0.5f, 1);
		Player.Frames(2);
		// At scale 0.5, three 120-wide tiles are still expected to give MUIMultiBounds a size of
		// 360 by 120, the same as the unscaled list in the test below.
		for (int i = 0; i < 3; i++) list.AddListElement(Ui.Panel("Tile" + i, 120, 120).gameObject);
		Player.Frames(2);

		Bounds stacked = list.GetComponentInChildren<MUIMultiBounds>().bounds;
		Assert.Equal(new Vector2(360, 120), new Vector2(stacked.size.x, stacked.size.y));
	}

	[Fact]
	public void ListRowsFollowOneAnotherAreClippedToTheViewAndScrollByDragAndMomentum()
	{
		MUIList list = (MUIList)BootDemo<UIListsScreen>()["VerticalList"];
		MUIScreen first = (MUIScreen)list.GetElement(0), last = (MUIScreen)list.GetElement(11);

		// Row centres start 25 below the list position and are 50 apart, so row 11 sits 25 + 11 ×
		// 50 = 575 below. Before scrolling, row 0 is fully shown and row 11 is clipped to zero
		// height.
		Assert.Equal(list.transform.position.y - 25 - 11 * 50, last.transform.position.y, 3);
		Assert.Equal(50f, first["Background"].GetScreenBounds().height);
		Assert.Equal(0f, last["Background"].GetScreenBounds().height);
		Vector3 p = list.transform.position + new Vector3(100, -100, 0);
		Commands.Mouse(p, p + new Vector3(0, 20, 0), p + new Vector3(0, 40, 0), p + new Vector3(0, 60, 0));
		float released = list.GetScrollValue();
		Player.Frames(60);

		// At release the 60-unit drag gives 60/300 = 0.2. Momentum then carries the list to the
		// end within 60 frames, where row 0 is clipped away and row 11 is fully shown.
		Assert.Equal(60f / 300, released, 3);
		Assert.Equal(1f, list.GetScrollValue());
		Assert.Equal(0f, first["Background"].GetScreenBounds().height);
		Assert.Equal(50f, last["Background"].GetScreenBounds().height);
	}

	[Fact]
	public void HorizontalListStacksAddedRowsSideBySide()
	{
		BootGame();
		MUIList list = Ui.List(null, "Tiles", -400, 0, 300, 120);
		list.type = ListType.Horizontal;
		Player.Frames(2);
		for (int i = 0; i < 3; i++) list.AddListElement(Ui.Panel("Tile" + i, 120, 120).gameObject);
		Player.Frames(2);

		Bounds stacked = list.GetComponentInChildren<MUIMultiBounds>().bounds;
		// Three 120-wide tiles in a 300-wide list at x = -400 stack to 360 wide. Their centres
		// fall at -400 + 60 = -340, then -220 and -100, and the list can scroll 360 - 300 = 60.
		Assert.Equal(new Vector2(360, 120), new Vector2(stacked.size.x, stacked.size.y));
		Assert.Equal(new[] { -340f, -220f, -100f }, Enumerable.Range(0, 3).Select(i => list.GetDynamicElement(i).transform.position.x));
		Assert.Equal(60, list.GetMaxScrollOffset());
	}

	[Theory]
	[InlineData(typeof(UIButtonsScreen))]
	[InlineData(typeof(UIListsScreen))]
	[InlineData(typeof(UITextScreen))]
	[InlineData(typeof(UIAnchoringScreen))]
	[InlineData(typeof(UIWindowsScreen))]
	public void DemoScreenGoesBackToTheExampleMainScreen(System.Type screenClass)
	{
		// Each demo screen, booted on its own, must hide itself and show UIExampleMain's main
		// screen when BtnGoBack is clicked.
		TestPlayer.Boot("mui-demo", screenClass.Name);
		TestPlayer.RunUntil(() => Object.FindObjectOfType(screenClass) != null);
		Player.Frames(2);
		MUIScreen demo = (MUIScreen)Object.FindObjectOfType(screenClass);

		Run("click BtnGoBack");

		Assert.False(Visible(demo));
		Assert.True(Visible(UIExampleMain.instance.mainScreen));
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void WindowButtonsResizeTheTestWindow()
	{
		MUIScreen window = (MUIScreen)BootDemo<UIWindowsScreen>()["TestWindow"];

		// Window bounds are centred on the origin, so a 400 by 500 window spans from (-200, -250).
		Run("click BtnButton400x500");
		Assert.Equal(new Rect(-200, -250, 400, 500), window.GetScreenBounds());
		Run("click BtnButton500x300");
		Assert.Equal(new Rect(-250, -150, 500, 300), window.GetScreenBounds());
	}

	[Fact]
	public void DialogTesterShowsItsDialogsOneAtATimeAndTheirButtonsRunTheCallbacks()
	{
		TestPlayer.Boot("dialogs");
		List<string> log = new List<string>();
		System.Action<string> add = log.Add;
		// The handler is removed in finally, so it is taken off even when an assertion inside
		// fails.
		Debug.logged += add;
		try
		{
			Player.Frames(30);
			// The status message shows within 30 frames and is gone 3 seconds later.
			Assert.Contains("Message: Status test", Screen());
			Player.Wait(3);
			Assert.DoesNotContain("Status test", Screen());
			string[] presses = { "BtnCancel", "BtnOk", "BtnOk", "BtnOk", "BtnCancel", "BtnOk", "BtnOk", "BtnOk" };
			foreach (string press in presses)
			{
				// Before each press, exactly one visible screen whose name ends in Dialog(Clone)
				// must exist. By the expected log, the eight presses answer a two-button,
				// two-button, one-button, one-button sequence of dialogs, twice over.
				Assert.Single(Object.FindObjectsOfType(typeof(MUIScreen)), o => Visible((MUIScreen)o) && o.name.EndsWith("Dialog(Clone)"));
				Run("click " + press);
			}
		}
		finally { Debug.logged -= add; }

		Assert.Equal(new[] { "TwoButtonCancel", "TwoButtonOk", "OneButtonOk", "OneButtonOk", "TwoButtonCancel", "TwoButtonOk", "OneButtonOk", "OneButtonOk" },
			log.FindAll(l => l.StartsWith("One") || l.StartsWith("Two")));
		Assert.DoesNotContain("Dialog(Clone)", Screen());
	}

	[Fact]
	public void NotificationsCloseAfterTheirTimeAndTheNextOneOpens()
	{
		TestPlayer.Boot("dialogs");
		TestPlayer.RunUntil(() => MasterObject.initialized);
		NotificationManager n = NotificationManager.instance;

		// Both notifications are queued at once. Only the first shows after a frame. After
		// NotificationTime plus 0.1 s it has closed and the second is up, and after a second such
		// wait no dialog is active.
		n.DoNotification("ChallengeEntry", new Dictionary<string, object> { { "heading", "First" } });
		n.DoNotification("ChallengeEntry", new Dictionary<string, object> { { "heading", "Second" } });
		Player.Frame();
		Assert.Contains("Heading: First", Screen());
		Player.Wait(n.NotificationTime + 0.1f);
		Assert.Contains("Heading: Second", Screen());
		Assert.DoesNotContain("Heading: First", Screen());
		Player.Wait(n.NotificationTime + 0.1f);
		Assert.False(n.DialogActive());
		Assert.DoesNotContain("ChallengeEntry", Screen());
	}

	[Fact]
	public void ScreenEffectFromThePoolRunsItsStartAndLoopThenGoesBackAfterItsLifetime()
	{
		TestPlayer.Boot("dialogs");
		TestPlayer.RunUntil(() => MasterObject.initialized);
		Transform prefab = Build.Prefab(() =>
		{
			ScreenEffect fx = Build.Object<ScreenEffect>("Sparkle", null);
			Animation anim = fx.gameObject.AddComponent<Animation>();
			anim.AddClip(new AnimationClip { length = 0.5f }, "In");
			anim.AddClip(new AnimationClip { length = 1f }, "Loop");
			fx.startAnim = "In";
			fx.loopAnim = "Loop";
			return fx.transform;
		});

		// The In clip lasts 0.5 s and Loop lasts 1 s. By 1.2 s In has given way to Loop, and by
		// 2.2 s the effect is inactive, in line with the 2 passed last here. Pool.Instantiate on
		// the same prefab then returns the very same transform, so the effect went back to the
		// pool.
		UIEffects.instance.AddEffect(prefab, ScreenEffectDepth.Default_50m, 0.5f, 0.5f, 2f);
		Transform effect = ((ScreenEffect)Object.FindObjectOfType(typeof(ScreenEffect))).transform;
		Player.Frame();
		Assert.True(effect.animation.IsPlaying("In"));
		Assert.True(UIEffects.instance.fxCamera.enabled);
		Player.Wait(1.2f);
		Assert.True(effect.animation.IsPlaying("Loop"));
		Player.Wait(1f);

		Assert.False(effect.gameObject.active);
		Assert.Same(effect, Pool.Instantiate(prefab, Vector3.zero, Quaternion.identity));
	}
}
