/*
 * Checks framework pieces outside of battle: JsonTree path reads, defaults, prototype fallback,
 * writes and a round trip through text; the event service's listener replacement by owner and its
 * removal; and GlobalManager's NextFrame and DelayCall timing after TestGame.Boot.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
	[Fact]
	public void JsonTreeReadsDottedPathsPrototypeAndDefaults()
	{
		JsonTree tree = JsonTree.Parse("{\"a\":{\"b\":{\"c\":3}},\"list\":[1,2],\"s\":\"x\"}");
		Assert.Equal(3, tree.GetInt("a.b.c"));
		// A missing path returns the given default, while missing string and list reads give null
		// and an empty list.
		Assert.Equal(7, tree.GetInt("a.b.missing", 7));
		Assert.Null(tree.GetString("missing"));
		Assert.Empty(tree.GetStringList("missing"));
		Assert.Equal(new List<int> { 1, 2 }, tree.GetIntList("list"));

		// The prototype answers only keys the tree lacks: max_friend comes from it, and s keeps
		// the tree's own x.
		tree.prototype = JsonTree.Create("max_friend", 20, "s", "proto");
		Assert.Equal(20, tree.GetInt("max_friend"));
		Assert.Equal("x", tree.GetString("s"));

		// Setting a dotted path creates the missing d node.
		tree.SetInt("d.e", 5);
		Assert.Equal(5, tree.GetSubJsonTree("d").GetInt("e"));
		Assert.Equal(3, JsonTree.Parse(tree.ToString()).GetInt("a.b.c"));
	}

	[Fact]
	public void EventListenersAreReplacedByOwnerAndRemoved()
	{
		TestGame.Boot();
		EventController events = GlobalManager.instance.eventService;
		object owner = new object();
		List<string> heard = new List<string>();
		events.SetEventListener("e", owner, x => heard.Add("first"));
		// A second listener with the same owner replaces the first; the null-owner listener is
		// kept beside it and reads the fired tree through x.ps.
		events.SetEventListener("e", owner, x => heard.Add("second"));
		CsCallbackFunc free = x => heard.Add("free:" + x.ps.GetInt("n"));
		events.SetEventListener("e", null, free);
		events.FireEvent("e", JsonTree.Create("n", 1));
		Assert.Equal(new List<string> { "second", "free:1" }, heard);

		heard.Clear();
		events.RemoveEventListener("e", null, free);
		// The null-owner listener is removed by its callback, and the owned one by its owner
		// alone.
		events.RemoveEventListener("e", owner, null);
		events.FireEvent("e");
		Assert.Empty(heard);
	}

	[Fact]
	public void DelayCallWaitsItsTime()
	{
		TestGame.Boot();
		List<float> calls = new List<float>();
		float start = Time.time;
		GlobalManager.instance.DelayCall(1, e => calls.Add(Time.time - start));
		GlobalManager.instance.NextFrame(e => calls.Add(-1));
		EngineHost.Frame();
		// After one frame only the NextFrame call has run.
		Assert.Equal(new List<float> { -1 }, calls);
		EngineHost.Frames(40);
		Assert.Equal(2, calls.Count);
		// The one-second delay fires exactly once, between 1 and 1.05 s after it was set.
		Assert.InRange(calls[1], 1f, 1.05f);
	}
}
