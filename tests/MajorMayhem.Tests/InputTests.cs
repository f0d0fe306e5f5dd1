// Touches fed to InputManager reach UIElementManager, which raycasts them through the UI camera to the UI widgets.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Touches and keys fed to the engine one frame each, at the screen point of a world position under the UI camera.
public static class Touches
{
	/// <summary>
	/// One frame at 30 frames a second; each touch lasts exactly one step.
	/// </summary>
	const float Frame = 1f / 30f;

	static Vector2 Screen(Vector3 world) => UIMenuManager.UICamera.WorldToScreenPoint(world);

	static void Touch(Vector2 screen, TouchPhase phase, Vector2 delta = default)
	{
		Engine.SetTouches(new Touch { fingerId = 1, position = screen, deltaPosition = delta, phase = phase, tapCount = 1, deltaTime = Frame });
		Engine.Step(Frame);
	}

	public static void Tap(Vector3 world)
	{
		Touch(Screen(world), TouchPhase.Began);
		Touch(Screen(world), TouchPhase.Ended);
	}

	// A finger on a widget: a tap where the input camera that takes the widget's layer sees the centre of its collider.
	public static void Press(Component widget)
	{
		// The first active input camera whose layer mask takes the widget's layer; First throws if
		// there is none.
		var camera = UIElementManager.GetInstance().inputCameras.First(c => c.camera != null && c.camera.isActiveAndEnabled && (c.layers.value & 1 << widget.gameObject.layer) != 0).camera;
		Vector2 screen = camera.WorldToScreenPoint(widget.GetComponent<Collider>().bounds.center);
		// A centre off the screen would miss the widget, so the test fails with its name.
		Assert.True(screen.x >= 0f && screen.x <= UnityEngine.Screen.width && screen.y >= 0f && screen.y <= UnityEngine.Screen.height, widget.name + " is off the screen at " + screen);
		Touch(screen, TouchPhase.Began);
		Touch(screen, TouchPhase.Ended);
	}

	public static void Drag(Vector3 from, Vector3 to, int moves = 6)
	{
		// Began at the start, then equal Moved steps whose deltas run from the previous point,
		// then Ended at the last point.
		Vector2 last = Screen(from);
		Touch(last, TouchPhase.Began);
		for (int i = 1; i <= moves; i++)
		{
			// Points are interpolated in the world, then projected to the screen.
			Vector2 next = Screen(Vector3.Lerp(from, to, (float)i / moves));
			Touch(next, TouchPhase.Moved, next - last);
			last = next;
		}
		Touch(last, TouchPhase.Ended);
	}

	public static void Key(KeyCode key)
	{
		// The key is down for one frame and up for the next.
		Engine.SetKey(key, true);
		Engine.Step(Frame);
		Engine.SetKey(key, false);
		Engine.Step(Frame);
	}
}

// A listener for the widgets' events.
public class Calls : MonoBehaviour
{
	public readonly List<string> made = new List<string>();

	public void Call(string name)
	{
		made.Add(name);
	}
}

public class InputTests : GameTest
{
	static Invoker.Parameter Name(string name) => new Invoker.Parameter { stringParameter = name };

	// A panel of widgets as a menu holds them, put up over the first run's HUD.
	static Calls Panel(System.Action<GameObject, Calls> build)
	{
		Boot(12f);
		var prefab = GameAssets.Menu("TestPanel", go => build(go, go.AddComponent<Calls>()));
		var panel = Object.Instantiate(prefab, UIMenuManager.GetInstance().transform);
		// One frame lets the panel's components start.
		Engine.Step(1f / 30f);
		return panel.GetComponent<Calls>();
	}

	// The title's Start button signs in through the publisher SDK: refused until the agreement is ticked, then the
	// game leaves the title for the map or the armoury. The agreement's links open the user agreement and privacy pages.
	[Fact]
	public void ATapOnTheTitlesStartButtonFiresItsEvent()
	{
		var log = new List<string>();
		// The handler is cleared in finally, so later tests never write to this list.
		Engine.LogHandler = (type, message) => log.Add(message);
		try { StartFromTheTitle(log); }
		finally { Engine.LogHandler = null; }
	}

	void StartFromTheTitle(List<string> log)
	{
		MenuTests.BootToTitle(Restart);
		var title = UIMenuManager.GetInstance().GetMenu("MainMenu").transform;
		var start = title.Find("StartButton");

		Touches.Press(start);
		Engine.Run(0.5f, 1f / 30f);
		// Before the agreement is ticked, Start is refused and the title stays.
		Assert.Contains(log, m => m.StartsWith("GDTYodo1SDK: login refused: Agreement"));
		Assert.Equal("MainMenu", CurrentMenu());

		Touches.Press(title.Find("StartPanel/UserAgreementButton"));
		Touches.Press(title.Find("StartPanel/PrivacyPolicyButton"));
		var pages = log.FindAll(m => m.StartsWith("[Yodo1] openWebPage https://"));
		Assert.Equal(2, pages.Count);
		// The privacy page is the second opened, after the user agreement.
		Assert.Contains("privacy", pages[1]);

		Touches.Press(title.Find("StartPanel/AgreementTickBox"));
		Touches.Press(start);
		Engine.Run(2f, 1f / 30f);
		Assert.NotEqual("MainMenu", CurrentMenu());
	}

	// A tap on an empty spot does nothing; a blocker swallows the touches on what lies under it.
	[Fact]
	public void ATapOnNothingOrOnABlockerFiresNothing()
	{
		var calls = Panel((go, c) =>
		{
			MenuAssets.Button("Covered", go.transform, new Vector3(-3f, 0f, 0f), new Vector2(2f, 2f), c, "Call", Name("covered"));
			MenuAssets.Button("Open", go.transform, new Vector3(3f, 0f, 0f), new Vector2(2f, 2f), c, "Call", Name("open"));
			// The blocker, 3 by 3 at z -0.5, covers the 2 by 2 Covered button.
			MenuAssets.Blocker("Blocker", go.transform, new Vector3(-3f, 0f, -0.5f), new Vector2(3f, 3f));
		});
		// (0, 3) lies clear of every widget.
		Touches.Tap(new Vector3(0f, 3f, 0f));
		Touches.Tap(new Vector3(-3f, 0f, 0f));
		Assert.Empty(calls.made);
		Touches.Tap(new Vector3(3f, 0f, 0f));
		Assert.Equal(new[] { "open" }, calls.made);
	}

	// A drag moves a scrolling list; released, it glides on and snaps to an element; it never leaves its limits.
	[Fact]
	public void ADragScrollsAListAndItSnapsToAnElement()
	{
		Panel((go, c) =>
		{
			var prefab = MenuAssets.ScrollingList("List", go.transform, Vector3.zero, new Vector2(6f, 4f));
			for (int i = 0; i < 5; i++)
			{
				MenuAssets.ListElement("Item" + i, prefab.transform, new Vector2(6f, 2f));
			}
		});
		var list = GameObject.Find("List").GetComponent<ScrollingMenu>();
		list.Initialise(new List<ScrollingMenuElement>(list.GetComponentsInChildren<ScrollingMenuElement>()));
		Engine.Run(0.5f, 1f / 30f);
		var contents = list.dragScroll.contents;
		Assert.Equal(2f, contents.localPosition.y, 2);

		// A 1.5 upward drag from a start of 2 takes the contents past 3.
		Touches.Drag(new Vector3(0f, -1f, 0f), new Vector3(0f, 0.5f, 0f));
		Assert.True(contents.localPosition.y > 3f);
		Engine.Run(1f, 1f / 30f);
		float y = contents.localPosition.y;
		// At rest the contents sit on a multiple of 2, the element height.
		Assert.Equal(Mathf.Round(y / 2f) * 2f, y, 2);
		Assert.True(y >= 4f);

		// A 3.8 drag in two moves flings the list, which ends at its limit of 8.
		Touches.Drag(new Vector3(0f, -1.9f, 0f), new Vector3(0f, 1.9f, 0f), 2);
		Engine.Run(1f, 1f / 30f);
		Assert.Equal(8f, contents.localPosition.y, 2);
	}

	// A swipe along its direction fires a slide zone once; a swipe the other way does not.
	[Fact]
	public void ASwipeUpTriggersTheSlideZone()
	{
		var calls = Panel((go, c) =>
		{
			MenuAssets.Swipe("SwipeUp", go.transform, Vector3.zero, new Vector2(4f, 6f), Vector3.up, c, "Call", Name("up"));
		});
		// The downward swipe comes first and fires nothing.
		Touches.Drag(new Vector3(0f, 1.5f, 0f), new Vector3(0f, -1.5f, 0f));
		Assert.Empty(calls.made);
		Touches.Drag(new Vector3(0f, -1.5f, 0f), new Vector3(0f, 1.5f, 0f));
		Assert.Equal(new[] { "up" }, calls.made);
	}

	// Each tap on a toggle moves to its next state, round to the first; the states off go to the Disabled layer.
	[Fact]
	public void ATapOnAToggleCyclesItsStates()
	{
		Panel((go, c) => MenuAssets.Toggle("Quality", go.transform, Vector3.zero, new Vector2(2f, 1f), "Low", "Medium", "High"));
		var toggle = GameObject.Find("Quality").GetComponent<UIToggle>();
		var states = new List<int>();
		for (int i = 0; i < 3; i++)
		{
			Touches.Tap(toggle.transform.position);
			states.Add(toggle.CurrentToggleStateIndex);
		}
		Assert.Equal(new[] { 1, 2, 0 }, states);
		Assert.Equal(LayerMask.NameToLayer("UI"), toggle.toggleStates[0].toggleStateObject.layer);
		Assert.Equal(LayerMask.NameToLayer("Disabled"), toggle.toggleStates[2].toggleStateObject.layer);
	}

	// A screen zone takes the touches that start inside it and passes the others on to what lies behind.
	[Fact]
	public void AScreenZonePassesTouchesOutsideItOnToWhatLiesBehind()
	{
		var calls = Panel((go, c) =>
		{
			MenuAssets.Button("Left", go.transform, new Vector3(-4f, 0f, 0f), new Vector2(2f, 2f), c, "Call", Name("left"));
			MenuAssets.Button("Right", go.transform, new Vector3(4f, 0f, 0f), new Vector2(2f, 2f), c, "Call", Name("right"));
			// The zone takes touches starting in the right half of the screen, x from 0.5 to 1.
			var zone = MenuAssets.Element("RightHalf", go.transform, new Vector3(0f, 0f, -0.5f), new Vector2(20f, 12f)).gameObject.AddComponent<UIScreenActivateZone>();
			zone.activateZoneMin = new Vector3(0.5f, 0f, 0f);
			zone.activateZoneMax = new Vector3(1f, 1f, 0f);
		});
		// The tap on Right starts inside the zone, so "right" is never recorded.
		Touches.Tap(new Vector3(4f, 0f, 0f));
		Touches.Tap(new Vector3(-4f, 0f, 0f));
		Engine.Step(1f / 30f);
		Touches.Tap(new Vector3(-4f, 0f, 0f));
		Assert.Equal(new[] { "left", "left" }, calls.made);
	}

	// A carousel comes to rest on an element and focuses it; a tap on an element brings it to the middle.
	[Fact]
	public void ACarouselFocusesTheElementItRestsOn()
	{
		Panel((go, c) =>
		{
			// Elements are 3 apart, so element n rests at x = -3n: element 3 at -9.
			var carousel = MenuAssets.Carousel("Carousel", go.transform, Vector3.zero, new Vector2(12f, 3f), 3f);
			for (int i = 0; i < 4; i++)
			{
				MenuAssets.CarouselItem("Item" + i, carousel.transform, new Vector2(2f, 2f));
			}
		});
		var carousel = GameObject.Find("Carousel").GetComponent<Carousel>();
		var items = new List<CarouselElement>(carousel.GetComponentsInChildren<CarouselElement>());
		var focused = new List<int>();
		foreach (var item in items)
		{
			item.onFocus += index => focused.Add(index);
		}
		carousel.Initialise(items);
		Engine.Run(0.5f, 1f / 30f);
		Assert.Equal(new[] { 0 }, focused);

		// A 2.2 drag to the left moves on by one element.
		Touches.Drag(new Vector3(1f, 1.3f, 0f), new Vector3(-1.2f, 1.3f, 0f));
		Engine.Run(1f, 1f / 30f);
		Assert.Equal(-3f, carousel.dragScroll.contents.localPosition.x, 2);
		Assert.Equal(new[] { 0, 1 }, focused);

		Touches.Tap(items[3].transform.position);
		Engine.Run(1f, 1f / 30f);
		Assert.Equal(-9f, carousel.dragScroll.contents.localPosition.x, 2);
		// Only the last focus is checked; the carousel may focus elements it passes.
		Assert.Equal(3, focused[focused.Count - 1]);
	}
}
