/*
 * Builds the UI object trees in code, as scene and prefab files would hold them. GameUi builds the
 * race level's screens under Progression, and DemoUi builds the MUI demo screens under
 * UIExampleMain plus a Bootstrap whose start screen is a separately built prefab. UiPrefabs builds
 * the dialogs, list rows, hints and icons that MasterPrefab hands to DialogManager and
 * AssetManager. Screens are made with small shared builders (Menu, Demo, Value, Login, Prompts),
 * so one name such as "DiamondsCurrentTotal" or "BtnGoBack" recurs on several screens. Art and
 * sound come from Importer, which caches them by name, so repeated builds reuse the same texture
 * or clip.
 */
using UnityEngine;

/// <summary>
/// The race level's UI: MUISystem, the QuaveRex screen settings, and Progression with the screens
/// it holds, each with the elements its code names. Screens start switched off; Progression shows
/// the main screen once spawning is done.
/// </summary>
public static class GameUi
{
	public static void Build()
	{
		Ui.System();
		QuaveRexScreenManager qr = global::Build.Object<QuaveRexScreenManager>("QuaveRexScreenManager", null);
		// The indicator texture's size matches the image (48 x 96); Importer.Texture keeps the
		// first size asked for under a name.
		qr.upDownIndicator = Ui.Image(qr.transform, "UpDownIndicator", 440, 0, 48, 96, Importer.Texture("UpDownIndicator", 48, 96)).transform;
		Progression p = global::Build.Object<Progression>("Progression", null);
		Transform t = p.transform;
		// Each builder parents its screen under Progression's transform, and what Progression
		// keeps is the result of Ui.Off.
		p.mainScreen = Ui.Off(MainScreen(t));
		p.objectives = Ui.Off(Objectives(t));
		p.stats = Ui.Off(Stats(t));
		p.store = Ui.Off(Store(t));
		p.options = Ui.Off(Options(t));
		// More Games and Credits have no builder of their own: Menu with a fixed body gives them
		// just a title, a body text and the back button.
		p.moreGames = Ui.Off(Menu<UIMoreGames>(t, "More Games", "More rides are on the way."));
		p.results = Ui.Off(Results(t));
		p.inGame = Ui.Off(InGame(t));
		p.About = Ui.Off(About(t));
		p.Credits = Ui.Off(Menu<UICredits>(t, "Credits", "Made by the game team."));
		p.Pause = Ui.Off(Pause(t));
		p.Tutorial = Ui.Off(Tutorial(t));
	}

	/// <summary>UIMainScreen with the menu buttons, both login buttons, the controller hint and the version.</summary>
	public static UIMainScreen MainScreen(Transform parent)
	{
		// Public because DemoUi.Build reuses it for UIExampleMain's main screen, so both scenes
		// carry the same element names.
		UIMainScreen s = Ui.Screen<UIMainScreen>(parent, "UIMainScreen");
		Transform t = s.transform;
		// The four main buttons form a column 80 units apart (140, 60, -20, -100); the narrower
		// 200-wide ones form two rows at -180 and -260 with x at -300, 0 or 300.
		Ui.Button(t, "BtnPlay", "Play", 0, 140);
		Ui.Button(t, "BtnObjectives", "Objectives", 0, 60);
		Ui.Button(t, "BtnStore", "Store", 0, -20);
		Ui.Button(t, "BtnOptions", "Options", 0, -100);
		Ui.Button(t, "BtnTutorial", "Tutorial", -300, -180, 200);
		Ui.Button(t, "BtnMoments", "Moments", 300, -180, 200);
		Ui.Button(t, "BtnStats", "Stats", -300, -260, 200);
		Ui.Button(t, "BtnAbout", "About", 0, -260, 200);
		Ui.Button(t, "BtnMoreGames", "More Games", 300, -260, 200);
		Login(t);
		// The hint image sits at (160, 140), level with BtnPlay at (0, 140), and
		// ButtonIconSwitcher goes on that image's own object with its two textures.
		ButtonIconSwitcher hint = Ui.Image(t, "PlayButtonHint", 160, 140, 48, 48).gameObject.AddComponent<ButtonIconSwitcher>();
		hint.textureForBGHW_1 = Ui.Art(Importer.Texture("BGHW1Button", 48, 48));
		hint.textureForBGHW_2 = Ui.Art(Importer.Texture("BGHW2Button", 48, 48));
		// The text starts empty; VersionString is added to the same object that holds the
		// bottom-left text.
		Ui.Text(t, "VersionString", "", -460, -300, TextAlignment.Left).gameObject.AddComponent<VersionString>();
		return s;
	}

	static void Login(Transform t)
	{
		// Both login buttons share one 200 x 50 spot at (360, 280); MainScreen, Results and Pause
		// each call this, so all three carry the same pair of names.
		Ui.Button(t, "BGButtonLogin", "Log In", 360, 280, 200, 50);
		Ui.Button(t, "BGButtonLoggedIn", "Account", 360, 280, 200, 50);
	}

	/// <summary>A menu screen with its title, an optional text and the back button.</summary>
	static T Menu<T>(Transform parent, string title, string body = null) where T : MUIScreen
	{
		// The object is named after the screen type, so Menu<UIAbout> makes an object called
		// "UIAbout".
		T s = Ui.Screen<T>(parent, typeof(T).Name);
		Ui.Text(s.transform, "Title", title, 0, 280);
		// Without a body no "Body" element is made at all; Objectives, Stats, Store and Options
		// pass none.
		if (body != null) Ui.Text(s.transform, "Body", body, 0, 100, TextAlignment.Center, 700);
		Ui.Button(s.transform, "BtnGoBack", "Back", -380, 280, 160, 50);
		return s;
	}

	/// <summary>A label and the value text the code fills by name.</summary>
	static void Value(Transform t, string name, string label, float x, float y)
	{
		// The label is right-aligned to end 20 units left of x and the value left-aligned from 20
		// units right of it; "Distance" gives "DistanceLabel" and a value text "Distance" that
		// starts as "0".
		Ui.Text(t, name + "Label", label, x - 20, y, TextAlignment.Right);
		Ui.Text(t, name, "0", x + 20, y, TextAlignment.Left);
	}

	static UIAbout About(Transform parent)
	{
		UIAbout s = Menu<UIAbout>(parent, "About", "Ride, dodge and collect diamonds. Pedal to go faster.");
		Ui.Button(s.transform, "BtnCredits", "Credits", 0, -200);
		return s;
	}

	static UIObjectives Objectives(Transform parent)
	{
		UIObjectives s = Menu<UIObjectives>(parent, "Objectives");
		// Store's list uses the same rectangle (-400, 220, 800 x 460) and passes
		// IN_GAME_CURRENCY_STORE_LIST instead of CHALLENGE_LIST.
		Ui.List(s.transform, "ObjectivesList", -400, 220, 800, 460, JsonAssetDictionary.CHALLENGE_LIST);
		return s;
	}

	static UIStats Stats(Transform parent)
	{
		UIStats s = Menu<UIStats>(parent, "Stats");
		// names and labels are parallel and indexed by names.Length, so labels needs at least as
		// many entries; rows fall 60 units each from y 180, the seventh landing at -180.
		string[] names = { "DiamondsCurrentTotal", "TotalGamesTotal", "TotalDistanceTotal", "TotalDiamondsTotal", "TotalFinishesTotal", "TotalRoundVictories", "AvgDistance" };
		string[] labels = { "Diamonds", "Games", "Distance", "Diamonds collected", "Finishes", "Victories", "Average distance" };
		for (int i = 0; i < names.Length; i++) Value(s.transform, names[i], labels[i], 0, 180 - i * 60);
		return s;
	}

	static UIStore Store(Transform parent)
	{
		UIStore s = Menu<UIStore>(parent, "Store");
		// The diamond total sits top right, opposite the back button, under the same name used on
		// Stats, Results and Pause.
		Value(s.transform, "DiamondsCurrentTotal", "Diamonds", 300, 280);
		Ui.List(s.transform, "StoreList", -400, 220, 800, 460, JsonAssetDictionary.IN_GAME_CURRENCY_STORE_LIST);
		return s;
	}

	static UIOptions Options(Transform parent)
	{
		UIOptions s = Menu<UIOptions>(parent, "Options");
		Transform t = s.transform;
		// The seven settings are stacked 70 units apart, from y 180 down to -240.
		Setting<SliderMusic>(t, "SliderMusic", "Music", 180);
		Setting<SliderSFX>(t, "SliderSFX", "Sound Effects", 110);
		Setting<SliderSpeedFactor>(t, "SliderSpeedFactor", "Speed", 40);
		Setting<MouseSensitivity>(t, "MouseSensitivity", "Mouse Sensitivity", -30);
		Setting<MouseInversion>(t, "MouseInversion", "Invert Mouse", -100);
		Setting<MouseScrollInversion>(t, "MouseScrollInversion", "Invert Scroll", -170);
		Setting<CMSliderMusic>(t, "CMSliderMusic", "Music Player", -240);
		return s;
	}

	/// <summary>A slider setting: heading (key "sliderheading"), knob, and the fit device's button hints.</summary>
	static T Setting<T>(Transform parent, string name, string heading, float y) where T : SliderBase
	{
		// One MUIObject carries both the SliderBase subclass and QuaveRexSlider, and the heading,
		// knob and hint objects are its children.
		MUIObject group = Ui.Element<MUIObject>(parent, name, 0, y);
		T setting = group.gameObject.AddComponent<T>();
		setting.heading = heading;
		// The heading text ends 40 units left of the group's centre and the knob starts 20 units
		// right of it.
		Ui.Key(Ui.Text(group.transform, name + "Heading", heading, -40, 0, TextAlignment.Right), "sliderheading");
		Ui.Slider(group.transform, name + "Knob", 20, 0, 300);
		QuaveRexSlider hints = group.gameObject.AddComponent<QuaveRexSlider>();
		// The three indicators are bare objects; QuaveRexSlider takes only their transforms.
		hints.upIndicator = global::Build.Object("UpIndicator", group.transform).transform;
		hints.downIndicator = global::Build.Object("DownIndicator", group.transform).transform;
		hints.backIndicator = global::Build.Object("BackIndicator", group.transform).transform;
		// backText starts empty, placed to the right of the knob at x 380.
		hints.backText = Ui.Text(group.transform, name + "BackText", "", 380, 0, TextAlignment.Left);
		return setting;
	}

	static UIResults Results(Transform parent)
	{
		// Built with Ui.Screen rather than Menu, so Results has no BtnGoBack; its buttons are
		// Retry, MainMenu and the one named "Store".
		UIResults s = Ui.Screen<UIResults>(parent, "UIResults");
		Transform t = s.transform;
		Ui.Text(t, "Title", "Results", 0, 280);
		Value(t, "Distance", "Distance", -250, 200);
		Value(t, "TimeBonus", "Time bonus", -250, 150);
		Value(t, "TotalScore", "Score", -250, 100);
		Value(t, "DiamondsCurrentTotal", "Diamonds", 250, 200);
		Value(t, "NextRaceVar", "Next race in", 250, 150);
		Ui.List(t, "RankList", -400, 60, 800, 280);
		Ui.Button(t, "Retry", "Retry", -300, -270, 200);
		Ui.Button(t, "MainMenu", "Main Menu", 0, -270, 200);
		Ui.Button(t, "Store", "Share", 300, -270, 200);
		Login(t);
		// Each rank row is a prefab 800 wide, matching RankList's width; the Rank text is centred
		// on numberBG at x -358.
		s.listPrefab = global::Build.Prefab(() =>
		{
			MUIScreen row = Ui.Panel("ResultsEntry", 800, 50);
			Ui.Image(row.transform, "ResultsElemBackgroundActive", 0, 0, 800, 50);
			Ui.Image(row.transform, "numberBG", -358, 0, 60, 40);
			Ui.Text(row.transform, "Rank", "", -358, 0);
			Ui.Text(row.transform, "Name", "", -300, 0, TextAlignment.Left);
			Ui.Text(row.transform, "Time", "", 380, 0, TextAlignment.Right);
			return row.transform;
		});
		// MotionBlur is made at the root, not under the Results screen, and deactivated straight
		// away.
		s.MotionBlur = global::Build.Object("MotionBlur", null);
		s.MotionBlur.active = false;
		// A one-second silent clip, cached by name like every Importer clip.
		s.resultsOn = Importer.Clip("ResultsOn", 1f);
		return s;
	}

	/// <summary>The race HUD, with the UIInGameHud texts inside it.</summary>
	static UIInGame InGame(Transform parent)
	{
		UIInGame s = Ui.Screen<UIInGame>(parent, "UIInGame");
		Transform t = s.transform;
		// The HUD is a screen nested inside UIInGame; only the three Text_ items go under it,
		// while the pause, consumable and revive controls sit directly on UIInGame.
		Transform hud = Ui.Screen<UIInGameHud>(t, "UIInGameHud").transform;
		Ui.Text(hud, "Text_Coins", "0", -380, 280);
		Ui.Text(hud, "Text_Time", "0:00", 0, 280);
		Ui.Text(hud, "Text_Rank", "1 / 1", 380, 280);
		Ui.Button(t, "PauseButton", "II", 420, 200, 80, 80);
		Ui.Button(t, "Btn_100m", "100 m", -380, -200, 160);
		Ui.Text(t, "ConsumableTotal_100m", "0", -380, -260);
		Ui.Button(t, "Btn_500m", "500 m", -180, -200, 160);
		Ui.Text(t, "ConsumableTotal_500m", "0", -180, -260);
		Ui.Button(t, "Btn_Revive", "Revive", 0, -100, 200);
		Ui.Text(t, "Countdown", "", 0, 0);
		// The shadow is offset 2 right and 2 down from the banner (2, 148 against 0, 150), and
		// both texts are stored so that both can be filled.
		s.txtDistanceTravelledShadow = Ui.Text(t, "DistanceBannerShadow", "", 2, 148);
		s.txtDistanceTravelled = Ui.Text(t, "DistanceBanner", "", 0, 150);
		return s;
	}

	static UIPauseMenu Pause(Transform parent)
	{
		UIPauseMenu s = Ui.Screen<UIPauseMenu>(parent, "UIPauseMenu");
		Transform t = s.transform;
		Ui.Text(t, "Title", "Paused", 0, 280);
		Value(t, "DiamondsCurrentTotal", "Diamonds", 0, 200);
		Value(t, "CurrentDistanceTotal", "Distance", 0, 150);
		Value(t, "CurrentPlace", "Place", 0, 100);
		Value(t, "CurrentTime", "Time", 0, 50);
		Ui.Button(t, "BtnResume", "Resume", 0, -40);
		Ui.Button(t, "BtnRestart", "Restart", 0, -120);
		Ui.Button(t, "BtnMainMenu", "Main Menu", 0, -200);
		Login(t);
		return s;
	}

	static UITutorial Tutorial(Transform parent)
	{
		UITutorial s = Ui.Screen<UITutorial>(parent, "UITutorial");
		// Both sets use the same six prompt names with a prefix, e.g. "TutGreat" for
		// RegularElements and "BGTutGreat" for BGelements.
		s.RegularElements = Prompts(s.transform, "", "Swipe right to change lane", "Swipe left to change lane", "Tap or pedal to speed up", "Hold and turn");
		s.BGelements = Prompts(s.transform, "BG", "Press the right button", "Press the left button", "Pedal to speed up", "Hold the brake and turn");
		return s;
	}

	/// <summary>The prompts in UITutorial's order: success, retry, then one per step.</summary>
	static MUIElement[] Prompts(Transform t, string prefix, params string[] steps)
	{
		// The six names are fixed, and steps is read at i - 2, so exactly four steps are used:
		// fewer throws IndexOutOfRangeException, more are ignored.
		string[] names = { "Great", "TryAgain", "SwipeRight", "SwipeLeft", "Tap", "HoldAndTurn" };
		MUIElement[] prompts = new MUIElement[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			// All prompts overlap at (0, 120); the first two get fixed texts, the rest take steps
			// in order.
			prompts[i] = Ui.Text(t, prefix + "Tut" + names[i], i == 0 ? "Great!" : i == 1 ? "Try again" : steps[i - 2], 0, 120);
			// Only Great and TryAgain get TurnElementOffAfterTime, with a time of 3.
			if (i < 2) prompts[i].gameObject.AddComponent<TurnElementOffAfterTime>().time = 3f;
		}
		return prompts;
	}
}

/// <summary>
/// The MUI demo scene: Bootstrap spawns the named demo screen (a prefab) once MasterObject is up;
/// UIExampleMain holds the demo screens, its main screen (a UIMainScreen) and a dialog.
/// </summary>
public static class DemoUi
{
	public static void Build(string screenClass)
	{
		Ui.System();
		Ui.MainCamera();
		UIExampleMain main = global::Build.Object<UIExampleMain>("UIExampleMain", null);
		Transform t = main.transform;
		// The same screen builders as the race UI, parented under UIExampleMain and each passed
		// through Ui.Off.
		main.mainScreen = Ui.Off(GameUi.MainScreen(t));
		main.buttonsScreen = Ui.Off(Buttons(t));
		main.listsScreen = Ui.Off(Lists(t));
		main.textScreen = Ui.Off(Texts(t));
		main.anchoringScreen = Ui.Off(Anchoring(t));
		main.windowsScreen = Ui.Off(Windows(t));
		main.dialog = Ui.Off(Dialog(t));
		// The start screen is a second, separate copy built as a root prefab; an unknown
		// screenClass makes Screen throw with the list of valid names.
		global::Build.Object<Bootstrap>("Bootstrap", null).startScreen = global::Build.Prefab(() => Screen(screenClass, null));
		// Renaming drops the "(Clone)" suffix that Instantiate adds, so the object keeps the name
		// MasterObject.
		Object.Instantiate(Resources.Load("Prefabs/MasterObject")).name = "MasterObject";
	}

	static MUIScreen Screen(string screenClass, Transform parent)
	{
		switch (screenClass)
		{
			case "UIButtonsScreen": return Buttons(parent);
			case "UIListsScreen": return Lists(parent);
			case "UITextScreen": return Texts(parent);
			case "UIAnchoringScreen": return Anchoring(parent);
			case "UIWindowsScreen": return Windows(parent);
		}
		// Only the five demo screens can be chosen; the main screen and the dialog are not in the
		// list.
		throw new System.ArgumentException("no demo screen " + screenClass + "; demo screens: UIButtonsScreen, UIListsScreen, UITextScreen, UIAnchoringScreen, UIWindowsScreen");
	}

	static T Demo<T>(Transform parent, string title) where T : MUIScreen
	{
		T s = Ui.Screen<T>(parent, typeof(T).Name);
		Ui.Text(s.transform, "Title", title, 0, 280);
		// Demo is Menu without the body text.
		Ui.Button(s.transform, "BtnGoBack", "Back", -380, 280, 160, 50);
		return s;
	}

	/// <summary>A radio group BtnA..BtnF and toggles TglBtnA..TglBtnC.</summary>
	static UIButtonsScreen Buttons(Transform parent)
	{
		UIButtonsScreen s = Demo<UIButtonsScreen>(parent, "Buttons");
		// 'A' + i gives the letters A to F at x = -250 + i * 100, so A sits at -250 and F at 250;
		// the three toggles sit at -220, 0 and 220.
		for (int i = 0; i < 6; i++) Ui.Button(s.transform, "Btn" + (char)('A' + i), ((char)('A' + i)).ToString(), -250 + i * 100, 100, 80, 60);
		for (int i = 0; i < 3; i++) Ui.Button(s.transform, "TglBtn" + (char)('A' + i), "Toggle " + (char)('A' + i), -220 + i * 220, -60, 200, 60);
		return s;
	}

	/// <summary>A vertical list of 12 template rows and a horizontal list of 8 tiles, both dragged.</summary>
	static UIListsScreen Lists(Transform parent)
	{
		UIListsScreen s = Demo<UIListsScreen>(parent, "Lists");
		MUIList rows = Ui.List(s.transform, "VerticalList", -400, 220, 500, 300);
		// Row spacing 50 equals the row height, so the rows touch; the 120-wide tiles are spaced
		// 130, leaving a 10-unit gap.
		rows.listElement = Row("ListRow", 500, 50);
		rows.numElements = 12;
		rows.elementSpacing = 50;
		MUIList tiles = Ui.List(s.transform, "HorizontalList", -400, -120, 800, 120);
		// Only the tile list sets its type; the row list keeps whatever MUIList starts with.
		tiles.type = ListType.Horizontal;
		tiles.listElement = Row("ListTile", 120, 120);
		tiles.numElements = 8;
		tiles.elementSpacing = 130;
		return s;
	}

	static Transform Row(string name, int w, int h)
	{
		return global::Build.Prefab(() =>
		{
			MUIScreen row = Ui.Panel(name, w, h);
			// The label shows the prefab's own name, "ListRow" or "ListTile".
			Ui.Text(row.transform, "Label", name, 0, 0);
			return row.transform;
		});
	}

	/// <summary>Wrapped, aligned and clipped text.</summary>
	static UITextScreen Texts(Transform parent)
	{
		UITextScreen s = Demo<UITextScreen>(parent, "Text");
		string words = "Bitmap text wraps at its width, keeps its alignment and can be clipped to a rectangle.";
		Ui.Text(s.transform, "TextLeft", words, -300, 180, TextAlignment.Left, 280);
		Ui.Text(s.transform, "TextCenter", words, 0, 180, TextAlignment.Center, 280);
		Ui.Text(s.transform, "TextRight", words, 300, 180, TextAlignment.Right, 280);
		// The 400-wide text gets a 200 x 30 clip rectangle at (0, 0).
		Ui.Text(s.transform, "TextClipped", words, 0, -120, TextAlignment.Left, 400).clipRect = new Rect(0, 0, 200, 30);
		return s;
	}

	/// <summary>Elements placed at the corners, edges and centre of the screen.</summary>
	static UIAnchoringScreen Anchoring(Transform parent)
	{
		UIAnchoringScreen s = Demo<UIAnchoringScreen>(parent, "Anchoring");
		string[] names = { "TopRight", "Left", "Center", "Right", "BottomLeft", "Bottom", "BottomRight" };
		// xs and ys are parallel to names: x is -440, 0 or 440 and y is 280, 0 or -280.
		float[] xs = { 440, -440, 0, 440, -440, 0, 440 };
		float[] ys = { 280, 0, 0, 0, -280, -280, -280 };
		for (int i = 0; i < names.Length; i++) Ui.Image(s.transform, "Anchor" + names[i], xs[i], ys[i], 60, 60);
		return s;
	}

	/// <summary>TestWindow, a window screen the two buttons resize.</summary>
	static UIWindowsScreen Windows(Transform parent)
	{
		UIWindowsScreen s = Demo<UIWindowsScreen>(parent, "Windows");
		Ui.Button(s.transform, "BtnButton400x500", "400 x 500", -300, -260, 220);
		Ui.Button(s.transform, "BtnButton500x300", "500 x 300", 300, -260, 220);
		// TestWindow is a nested screen created 300 x 300, with a single text at its centre.
		MUIScreen window = Ui.Screen<MUIScreen>(s.transform, "TestWindow", 300, 300);
		Ui.Text(window.transform, "WindowText", "A window", 0, 0);
		return s;
	}

	static MUIScreen Dialog(Transform parent)
	{
		MUIScreen d = Ui.Screen<MUIScreen>(parent, "Dialog", 520, 280, -50);
		// The background image has the same 520 x 280 size as the dialog screen.
		Ui.Image(d.transform, "Background", 0, 0, 520, 280);
		Ui.Text(d.transform, "DialogTitleText", "", 0, 100);
		Ui.Text(d.transform, "DialogMessageText", "", 0, 20, TextAlignment.Center, 460);
		return d;
	}
}

/// <summary>UI prefabs shared by scenes: dialogs, notifications, list rows.</summary>
public static class UiPrefabs
{
	/// <summary>
	/// Each of these eleven names becomes a 64 x 64 placeholder texture in Assets.
	/// </summary>
	static readonly string[] Icons = { "IconHeadStart100", "IconHeadStart500", "IconReviveGem", "IconMagnet", "IconInvincibility",
		"IconDoubleDiamonds", "IconMegaDiamond", "IconOdds", "IconBikeBlue", "IconBikeRed", "IconBikeGold" };

	/// <summary>UI assets the AssetManager serves by name: list rows (ChallengeEntry is also the challenge notification), the fit device's button hints, icons.</summary>
	public static Object[] Assets()
	{
		// Seven prefabs come first (ChallengeEntry, the three store rows, the three hints), then
		// the eleven icon textures: eighteen objects in all.
		System.Collections.Generic.List<Object> assets = new System.Collections.Generic.List<Object>
		{
			ChallengeEntry(), StoreRow("PurchasableCountEntry", "BtnBuy", "Buy", 0), StoreRow("UpgradableItemEntry", "BtnUpgrade", "Upgrade", 5),
			StoreRow("EquippableEntry", "BtnEquip", "Select", 0), Hint("BGButtonX"), Hint("BGButtonY"), Hint("BGButtonB")
		};
		foreach (string icon in Icons) assets.Add(Importer.Texture(icon, 64, 64));
		return assets.ToArray();
	}

	static GameObject Hint(string name)
	{
		// The hint is a root image returned as its GameObject, and its texture has the same name
		// as the prefab.
		return Build.Prefab(() => Ui.Image(null, name, 0, 0, 48, 48, Importer.Texture(name, 48, 48)).gameObject);
	}

	/// <summary>Objectives row and challenge notification (keys "heading", "details"; "Complete" mark).</summary>
	static GameObject ChallengeEntry()
	{
		return Build.Prefab(() =>
		{
			MUIScreen row = Ui.Panel("ChallengeEntry", 800, 100, 250, -20);
			Ui.Key(Ui.Text(row.transform, "Heading", "", -300, 20, TextAlignment.Left), "heading");
			Ui.Key(Ui.Text(row.transform, "Details", "", -300, -20, TextAlignment.Left, 600), "details");
			// The Complete mark gets no key, unlike the two texts.
			Ui.Image(row.transform, "Complete", 350, 0, 48, 48, Importer.Texture("IconComplete", 48, 48));
			return row.gameObject;
		});
	}

	/// <summary>A store row: icon, header, description, price with its diamond, the buy button, and upgrade pips.</summary>
	static GameObject StoreRow(string name, string button, string label, int upgrades)
	{
		return Build.Prefab(() =>
		{
			Transform t = Ui.Panel(name, 800, 100).transform;
			Ui.Key(Ui.Image(t, "Icon", -350, 0, 80, 80), "icon");
			Ui.Key(Ui.Text(t, "Header", "", -290, 25, TextAlignment.Left), "header");
			Ui.Key(Ui.Text(t, "Description", "", -290, -15, TextAlignment.Left, 400), "description");
			Ui.Key(Ui.Image(t, "MoneyIcon", 150, 25, 32, 32, Importer.Texture("IconDiamond", 32, 32)), "money_icon");
			Ui.Key(Ui.Text(t, "Price", "", 180, 25, TextAlignment.Left), "price");
			Ui.Key(Ui.Text(t, "Count", "", 150, -25, TextAlignment.Left), "count");
			// UpgradableItemEntry, with five pips, gets images at x 150, 174, 198, 222 and 246
			// with keys upgrade0 to upgrade4; the other rows pass 0 and get none.
			for (int i = 0; i < upgrades; i++) Ui.Key(Ui.Image(t, "Upgrade" + i, 150 + i * 24, -25, 20, 20, Importer.Texture("IconUpgradePip", 20, 20)), "upgrade" + i);
			Ui.Key(Ui.Button(t, button, label, 320, 0, 140), "button");
			return t.gameObject;
		});
	}

	static Transform Dialog(string name, int h, params string[] buttons)
	{
		return Build.Prefab(() =>
		{
			MUIScreen d = Ui.Panel(name, 520, h, 0, -50);
			// With no buttons (StatusDialog) there is no title and the message is centred at y 0;
			// otherwise the title sits at h / 2 - 40, which is 100 for h = 280.
			if (buttons.Length > 0) Ui.Key(Ui.Text(d.transform, "Title", "", 0, h / 2 - 40), "title");
			Ui.Key(Ui.Text(d.transform, "Message", "", 0, buttons.Length > 0 ? 20 : 0, TextAlignment.Center, 460), "message");
			for (int i = 0; i < buttons.Length; i++)
			{
				// Any label other than "OK" is treated as the cancel button, in both its key and
				// its object name.
				string key = buttons[i] == "OK" ? "ok" : "cancel";
				// A single button is centred; two go at x -130 and 130. The button row sits at -h
				// / 2 + 50, which is -90 for h = 280.
				MUIButton b = Ui.Key(Ui.Button(d.transform, buttons[i] == "OK" ? "BtnOk" : "BtnCancel", buttons[i], buttons.Length == 1 ? 0 : -130 + 260 * i, -h / 2 + 50, 200), key + "_button");
				// The button's label is keyed without an underscore ("okbuttontext"), unlike the
				// button itself ("ok_button").
				Ui.Key(Ui.Label(b), key + "buttontext");
			}
			return d.transform;
		});
	}

	/// <summary>DialogManager's dialogs (keys "message", "title", "ok_button"/"okbuttontext", "cancel_button"/"cancelbuttontext").</summary>
	public static Transform StatusDialog() { return Dialog("StatusDialog", 200); }
	/// <summary>
	/// Each call builds a new prefab; OneButton and TwoButton share the 280 height and differ only
	/// in their buttons.
	/// </summary>
	public static Transform OneButtonDialog() { return Dialog("OneButtonDialog", 280, "OK"); }
	public static Transform TwoButtonDialog() { return Dialog("TwoButtonDialog", 280, "OK", "Cancel"); }
}
