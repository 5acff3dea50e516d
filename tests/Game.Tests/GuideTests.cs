/*
 * Drives the guide overlays, the hero dialog, the playground screen and a few layout components
 * through the engine host, and checks what each leaves on screen. Each test boots the game or logs
 * in against a local server, then opens its screen or overlay. It then advances frames with
 * EngineHost.Frame or Frames so that deferred setup and tweens run before the asserts. Widgets are
 * found by slash paths under the UI root. Positions are compared with a small tolerance because
 * they come from camera and anchor arithmetic.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class GuideTests
{
	static GameObject Find(string path)
	{
		return GameHost.FindUIObject(path);
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		// Passes when the two points lie less than 0.01 apart, so positions computed through
		// camera projections still match; on failure the message prints both vectors.
		Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
	}

	[Fact]
	public void GuideClickCoversTheTargetButtonAndClicksItThrough()
	{
		TestGame.Boot();
		GameHost.Run("open PlaygroundUI");
		JsonTree result = null;
		// The guide targets the "play" widget inside PlaygroundUI. The callback keeps the tree the
		// guide ends with, whose "cancel" flag tells a click-through apart from an abandoned
		// guide.
		UIGuideClick.ShowGuideUI(JsonTree.Create("ui", "PlaygroundUI", "widget_path", "play", "words", "guide_click_play", "is_force", true), e => result = e);
		// The overlay lays itself out on the next frame, so no position can be read before it.
		EngineHost.Frame();
		// The clickable button and the highlight cut-out both sit on the target at (300, -200),
		// and the words area sits 100 units higher at (300, -100).
		Near(new Vector3(300, -200, 0), Find("GuideClickUI/Btn").transform.position);
		Assert.Equal(0.5f, Find("GuideClickUI/ModalShade").GetComponent<UISprite>().color.a);
		Near(new Vector3(300, -200, 0), Find("GuideClickUI/ModalShade/Highlight").transform.position);
		Assert.Equal(80, Find("GuideClickUI/ModalShade/Highlight").GetComponent<UISprite>().width);
		Assert.Equal("Tap here to play.", Text("GuideClickUI/Words"));
		Near(new Vector3(300, -100, 0), Find("GuideClickUI/SayArea").transform.position);
		// The overlay's panel must draw above the screen it covers, or the shade would end up
		// beneath the target.
		Assert.True(Find("GuideClickUI").GetComponent<UIPanel>().depth > Find("PlaygroundUI").GetComponent<UIPanel>().depth);

		// A click on the overlay's button closes the overlay and reports no cancel. It also
		// reaches the covered button, whose action sets the item icon checked below.
		GameHost.Run("click GuideClickUI/Btn");
		Assert.False(UIMgr.instance.IsUIActive("GuideClickUI"));
		Assert.False(result.GetBool("cancel"));
		Assert.Equal("item_2001", Find("PlaygroundUI/vb/icon").GetComponent<UISprite>().spriteName);

		// A path that matches no widget ends the guide at once with cancel set, and the overlay is
		// not left open.
		UIGuideClick.ShowGuideUI(JsonTree.Create("ui", "PlaygroundUI", "widget_path", "no_such_button"), e => result = e);
		EngineHost.Frame();
		Assert.False(UIMgr.instance.IsUIActive("GuideClickUI"));
		Assert.True(result.GetBool("cancel"));
	}

	[Fact]
	public void GuideOnACityObjectCoversItAndEnds()
	{
		GameServer server = TestGame.StartServer();
		TestGame.Login(server);
		server.Stop();
		// Without a "ui" key the path names a scene object. This one is placed at viewport (0.75,
		// 0.25), 10 units in front of the main camera.
		new GameObject("fuben").transform.position = GlobalManager.mainCamera.ViewportToWorldPoint(new Vector3(0.75f, 0.25f, 10));
		JsonTree result = null;
		UIGuideClick.ShowGuideUI(JsonTree.Create("widget_path", "fuben", "words", "guide_click_play"), e => result = e);
		EngineHost.Frame();
		// The button lands on the same viewport point seen through the UI camera, so the main
		// camera's projection is carried over into UI space.
		Near(GlobalManager.uiCamera.ViewportToWorldPoint(new Vector3(0.75f, 0.25f, 0)), Find("GuideClickUI/Btn").transform.position);
		GameHost.Run("click GuideClickUI/Btn");
		Assert.False(UIMgr.instance.IsUIActive("GuideClickUI"));
		Assert.False(result.GetBool("cancel"));
	}

	[Fact]
	public void HeroDialogShowsTheConfiguredHeroWithItsTipAndNextClosesIt()
	{
		TestGame.Boot();
		int calls = 0;
		// Camp "2" puts the hero on the enemy side, and action_id picks the animation prefix.
		// is_show_hero_intro brings up the tip panel with the hero's details.
		UIGuideHeroDialog.Say(JsonTree.Create("hero_id", "bahamut", "camp", "2", "words", "guide_hero_talk", "action_id", "Win", "is_show_hero_intro", true), e => calls++);
		EngineHost.Frame();
		Assert.False(Find("HeroDialogUI/MyHero").activeSelf);
		Assert.Equal("Bahamut", Text("HeroDialogUI/EnemyHeroName/name"));
		Assert.Equal("Follow me into battle!", Text("HeroDialogUI/Words"));
		// The preview model is created outside the UI tree, under ModelPreview_2, and shown at 1.5
		// times its size.
		GameObject model = GameObject.Find("ModelPreview_2/hero_bahamut");
		Assert.Equal(Vector3.one * 1.5f, model.transform.localScale);
		Assert.Equal("Win", Find("HeroDialogUI/EnemyHero").GetComponent<XModelPreviewer>().prefixAnimName);

		Assert.Equal("[a336ed]Bahamut[-](Dragon King)", Text("HeroDialogUI/TipPanel/name"));
		Assert.Equal("[a336ed]Epic[-]", Text("HeroDialogUI/TipPanel/HeroQuality"));
		Assert.Equal("Front-line tank", Text("HeroDialogUI/TipPanel/position_desc"));
		Assert.Equal("talent_tank", Find("HeroDialogUI/TipPanel/icon_talent").GetComponent<UISprite>().spriteName);
		Assert.Equal("A dragon who guards the border.", Text("HeroDialogUI/TipPanel/desc"));
		Assert.Equal("Undead Legion", Text("HeroDialogUI/TipPanel/camp"));
		Assert.Equal("hero_bahamut", Find("HeroDialogUI/TipPanel/vb/icon").GetComponent<UISprite>().spriteName);
		// The tip panel starts left of its resting place and slides in; ten frames later it rests
		// at (-250, 100).
		Assert.True(Find("HeroDialogUI/TipPanel").transform.position.x < -250);
		EngineHost.Frames(10);
		Near(new Vector3(-250, 100, 0), Find("HeroDialogUI/TipPanel").transform.position);

		// The next button closes the dialog and calls back exactly once.
		GameHost.Run("click HeroDialogUI/NextBtn");
		Assert.False(UIMgr.instance.IsUIActive("HeroDialogUI"));
		Assert.Equal(1, calls);
	}

	[Fact]
	public void HeroDialogWithoutAHeroShowsTheFirstHeroOfTheBattlesFormation()
	{
		TestGame.Boot();
		// Both sides get the same two heroes. The second side takes a copy so the two players
		// don't share one tree.
		JsonTree team = JsonTree.Create("a1", JsonTree.Create("id", "archer"), "a2", JsonTree.Create("id", "warrior"));
		PlaybackMgr.instance.StartPlayback("playback", JsonTree.Create("seed", 1, "a_player", JsonTree.Create("name", "a", "heros", team), "b_player", JsonTree.Create("name", "b", "heros", team.Clone())));
		EngineHost.Frame();
		// With no hero_id the dialog takes its hero from the running battle. Camp "1" shows it on
		// the player's side, with no enemy model and no tip panel; the expected hero is the one
		// under a2.
		UIGuideHeroDialog.Say(JsonTree.Create("camp", "1", "words", "guide_hero_talk"), e => { });
		EngineHost.Frame();
		Assert.True(Find("HeroDialogUI/MyHero").activeSelf);
		Assert.False(Find("HeroDialogUI/EnemyHero").activeSelf);
		Assert.False(Find("HeroDialogUI/TipPanel").activeSelf);
		Assert.Equal("Warrior", Text("HeroDialogUI/MyHeroName/name"));
		Assert.NotNull(GameObject.Find("ModelPreview_2/hero_warrior"));
	}

	[Fact]
	public void PlaygroundPlayDrivesItsWidgetsOverFrames()
	{
		TestGame.Boot();
		GameHost.Run("open PlaygroundUI");
		// Before play, the grow bar reads 10 of 100 at level 1.
		Assert.Equal("10/100", Text("PlaygroundUI/XGrowProcessBar/value"));
		Assert.Equal("1", Text("PlaygroundUI/XGrowProcessBar/level"));
		// One click starts every animated widget at once, and the next asserts read their state in
		// that same frame: three of the five stars are lit.
		GameHost.Run("click PlaygroundUI/play");
		Assert.Equal(new[] { true, true, true, false, false }, Enumerable.Range(0, 5).Select(i => Find("PlaygroundUI/star/" + i).activeSelf));
		Assert.Equal("1", Find("PlaygroundUI/star/0").GetComponent<UISprite>().spriteName);
		Assert.NotNull(Find("PlaygroundUI/abcd/pointOfInterest"));
		Transform vb = Find("PlaygroundUI/vb").transform;
		// The item box starts scaled above 2 and shrinks to its normal size over the next 16
		// frames. It then shows a glow that is gone 11 frames later.
		Assert.True(vb.localScale.x > 2);
		Assert.Equal("item_2001", Find("PlaygroundUI/vb/icon").GetComponent<UISprite>().spriteName);

		EngineHost.Frames(16);
		Assert.Equal(Vector3.one, vb.localScale);
		Assert.Equal("vb_glow", Find("PlaygroundUI/vb/glow").GetComponent<UISprite>().spriteName);
		EngineHost.Frames(11);
		Assert.False(Find("PlaygroundUI/vb/glow").activeSelf);

		// Forty-three frames after the checkbox is ticked, the bar has passed 100 and moved to
		// level 2 with a cap of 150, showing 102. By then the counter has reached 1254 and the
		// skill list sits on the first layout's slots.
		GameHost.Run("click PlaygroundUI/XCheckbox");
		Assert.True(Find("PlaygroundUI/XCheckbox/check").activeSelf);
		EngineHost.Frames(43);
		Assert.Equal("2", Text("PlaygroundUI/XGrowProcessBar/level"));
		Assert.Equal("102/150", Text("PlaygroundUI/XGrowProcessBar/value"));
		Assert.Equal("1254", Text("PlaygroundUI/counter"));
		Assert.Equal(Enumerable.Range(0, 4).Select(i => Find("PlaygroundUI/layout_1/" + i).transform.position),
			Enumerable.Range(0, 4).Select(i => Find("PlaygroundUI/skill_list/" + i).transform.position));

		// After 160 more frames the point of interest is removed and the skill list has moved onto
		// the second layout's slots.
		EngineHost.Frames(160);
		Assert.Null(Find("PlaygroundUI/abcd/pointOfInterest"));
		Assert.Equal(Enumerable.Range(0, 4).Select(i => Find("PlaygroundUI/layout_2/" + i).transform.position),
			Enumerable.Range(0, 4).Select(i => Find("PlaygroundUI/skill_list/" + i).transform.position));
	}

	[Fact]
	public void GuideDialogShowsTheWordsAndCallsBackOnClose()
	{
		TestGame.Boot();
		int calls = 0;
		UIGuideDialog.ShowGuideDialog(JsonTree.Create("words", "guide_dialog_welcome"), e => calls++);
		EngineHost.Frame();
		Assert.Equal("Welcome to the continent!", Text("GuideDialogUI/Words"));
		GameHost.Run("click GuideDialogUI/SayArea");
		Assert.False(UIMgr.instance.IsUIActive("GuideDialogUI"));
		Assert.Equal(1, calls);
	}

	[Fact]
	public void TweenMonitorCallsBackOnceWhenAllTweensAreDoneAndANewRunClearsTheLast()
	{
		TestGame.Boot();
		GameObject go = new GameObject("tweened");
		go.AddComponent<UIWidget>();
		// One monitor watches one run of tweens and calls its callback once, when all of them are
		// done. Starting it again drops the earlier run together with its callback.
		UITweenMonitor monitor = new UITweenMonitor();
		List<string> calls = new List<string>();
		monitor.Start(go, JsonTree.Create("type", "scale", "duration", 1f, "scale", Vector3.one * 2), () => calls.Add("first"));
		JsonTree group = JsonTree.Create("type", "group", "value", JsonTree.Create(
			"move", JsonTree.Create("type", "position", "duration", 0.5f, "position", new Vector3(100, 0, 0)),
			"fade", JsonTree.Create("type", "alpha", "duration", 1f, "alpha", 0f)));
		// Starting the group replaces the unfinished scale tween, so "first" never fires and no
		// TweenScale stays on the object.
		monitor.Start(go, group, () => calls.Add("group"));
		// After 20 frames the half-second move is done but the one-second fade is not, so the
		// group has not called back yet.
		EngineHost.Frames(20);
		Assert.Equal(new Vector3(100, 0, 0), go.transform.localPosition);
		Assert.Empty(calls);
		EngineHost.Frames(20);
		Assert.Equal(0f, go.GetComponent<UIWidget>().alpha);
		Assert.Equal(new[] { "group" }, calls);
		Assert.Empty(go.GetComponents<TweenScale>());
		// Further frames don't call the group callback a second time.
		EngineHost.Frames(30);
		Assert.Single(calls);

		// A zero-length tween finishes inside Start, so its callback has already run when Start
		// returns.
		monitor.Start(go, JsonTree.Create("type", "rot", "duration", 0f, "rot", Quaternion.identity), () => calls.Add("instant"));
		Assert.Equal(new[] { "group", "instant" }, calls);
	}

	/// <summary>
	/// The texture is 2048 by 1024, a 2:1 aspect. On 1920 by 1080 the height decides: 1080 tall
	/// gives 2160 wide, overflowing the width. On 2560 by 1080 the width decides: 2560 wide gives
	/// 1280 tall. On the 4:3 screen the test expects exactly the screen size and a texture named
	/// after the original with a _pad suffix.
	/// </summary>
	[Theory]
	[InlineData(1920, 1080, 2160, 1080, "")]
	[InlineData(2560, 1080, 2560, 1280, "")]
	[InlineData(1024, 768, 1024, 768, "poster_1_pad")]
	public void AutoFillScreenTextureFillsTheScreenKeepingItsAspect(int screenWidth, int screenHeight, int width, int height, string padTexture)
	{
		TestGame.Boot();
		EngineHost.screenWidth = screenWidth;
		EngineHost.screenHeight = screenHeight;
		GameObject go = new GameObject("poster");
		// The object stays inactive while the component and its texture are set, so the sizing
		// runs when it is enabled, with the texture already in place.
		go.SetActive(false);
		AutoFillScreenTexture poster = go.AddComponent<AutoFillScreenTexture>();
		poster.mainTexture = new Texture2D(2048, 1024) { name = "poster_1" };
		go.SetActive(true);
		Assert.Equal(width, poster.width);
		Assert.Equal(height, poster.height);
		Assert.Equal(padTexture == "" ? "poster_1" : padTexture, poster.mainTexture.name);
	}

	[Fact]
	public void LayoutHelpersPlaceTheirObjects()
	{
		TestGame.Boot();
		GameObject go = new GameObject("picture");
		go.SetActive(false);
		AutoSizeTexture picture = go.AddComponent<AutoSizeTexture>();
		picture.mainTexture = new Texture2D(300, 200);
		go.SetActive(true);
		Assert.Equal(new Vector2(300, 200), picture.localSize);
		picture.mainTexture = new Texture2D(64, 32);
		// Assigning a new texture resizes the widget to that texture, and the width set afterwards
		// does not stick: the size stays 64 by 32.
		picture.width = 500;
		Assert.Equal(new Vector2(64, 32), picture.localSize);

		GameObject parent = new GameObject("tabs");
		for (int i = 0; i < 3; i++)
			new GameObject("tab" + i).transform.SetParent(parent.transform, false);
		// Only the child carrying ChildStartMutex stays active; after one frame its two siblings
		// are switched off.
		parent.transform.GetChild(1).gameObject.AddComponent<ChildStartMutex>();
		EngineHost.Frame();
		Assert.Equal(new[] { false, true, false }, new[] { 0, 1, 2 }.Select(i => parent.transform.GetChild(i).gameObject.activeSelf));
	}
}
