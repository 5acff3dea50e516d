using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GuideTests
{
	static GameObject Find(string path)
	{
		return GameHost.FindUIObject(path);
	}

	static string Text(string path)
	{
		return Find(path).GetComponent<UILabel>().text;
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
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
		UITweenMonitor monitor = new UITweenMonitor();
		List<string> calls = new List<string>();
		monitor.Start(go, JsonTree.Create("type", "scale", "duration", 1f, "scale", Vector3.one * 2), () => calls.Add("first"));
		JsonTree group = JsonTree.Create("type", "group", "value", JsonTree.Create(
			"move", JsonTree.Create("type", "position", "duration", 0.5f, "position", new Vector3(100, 0, 0)),
			"fade", JsonTree.Create("type", "alpha", "duration", 1f, "alpha", 0f)));
		monitor.Start(go, group, () => calls.Add("group"));
		EngineHost.Frames(20);
		Assert.Equal(new Vector3(100, 0, 0), go.transform.localPosition);
		Assert.Empty(calls);
		EngineHost.Frames(20);
		Assert.Equal(0f, go.GetComponent<UIWidget>().alpha);
		Assert.Equal(new[] { "group" }, calls);
		Assert.Empty(go.GetComponents<TweenScale>());
		EngineHost.Frames(30);
		Assert.Single(calls);

		monitor.Start(go, JsonTree.Create("type", "rot", "duration", 0f, "rot", Quaternion.identity), () => calls.Add("instant"));
		Assert.Equal(new[] { "group", "instant" }, calls);
	}

	[Fact]
	public void TimeSequenceRunsItsActionsAtTheirDelaysUntilCleared()
	{
		TestGame.Boot();
		TimeSequence ts = new GameObject("ts").AddComponent<TimeSequence>();
		List<string> runs = new List<string>();
		ts.AddDelayedAction(1, "late", (data, no) => runs.Add((string)data + no + "@" + Mathf.RoundToInt(Time.time * 10)));
		ts.AddDelayedAction(0, "now", (data, no) => runs.Add((string)data + no + "@" + Mathf.RoundToInt(Time.time * 10)));
		ts.AddDelayedAction(0.5f, "clear", (data, no) => { runs.Add((string)data + no); ts.Clear(); });
		ts.AddDelayedAction(0.8f, "never", (data, no) => runs.Add((string)data + no));
		float start = Time.time;
		ts.Begin();
		Assert.Equal(new[] { "now1@" + Mathf.RoundToInt(start * 10) }, runs);
		EngineHost.Frames(60);
		Assert.Equal(new[] { "now1@" + Mathf.RoundToInt(start * 10), "clear2" }, runs);
	}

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
		picture.width = 500;
		Assert.Equal(new Vector2(64, 32), picture.localSize);

		TairAnchor anchor = new GameObject("anchored").AddComponent<TairAnchor>();
		anchor.anchorPosition = TairAnchor.AnchorPostion.TopRight;
		anchor.offsetX = -10;
		anchor.anchor_camera = GlobalManager.uiCamera;
		EngineHost.Frame();
		Near(new Vector3(768, 540, 1), anchor.transform.position);

		Camera scene = new GameObject("camera").AddComponent<Camera>();
		scene.transform.position = new Vector3(0, 10, -10);
		scene.transform.LookAt(Vector3.zero);
		GameObject target = new GameObject("slot");
		target.layer = LayerMask.NameToLayer("UI");
		target.transform.position = new Vector3(480, 270, 10);
		ModelFollowUI follower = new GameObject("model").AddComponent<ModelFollowUI>();
		follower.m_target = target.transform;
		follower.myCamera = scene;
		follower.m_scale = 2;
		EngineHost.Frame();
		Assert.Equal(target.transform.position, follower.transform.position);
		Assert.Equal(Vector3.one * 2, follower.transform.localScale);
		Vector3 world = follower.UIWorldPosToWorldPos(target.transform.position);
		Near(new Vector3(0.75f, 0.75f, 10), scene.WorldToViewportPoint(world));

		GameObject parent = new GameObject("tabs");
		for (int i = 0; i < 3; i++)
			new GameObject("tab" + i).transform.SetParent(parent.transform, false);
		parent.transform.GetChild(1).gameObject.AddComponent<ChildStartMutex>();
		EngineHost.Frame();
		Assert.Equal(new[] { false, true, false }, new[] { 0, 1, 2 }.Select(i => parent.transform.GetChild(i).gameObject.activeSelf));
	}
}
