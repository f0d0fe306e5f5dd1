// The host's UI assets: the generic popups (GenericPopup, PopupBackgroundNoPause, and the support and share
// popups that MMUIHelpers opens), the menu scene's camera that
// full-screen menu backgrounds switch off, and the builders of the widgets the game's menus hold (buttons, toggles, input
// blockers, swipe and screen zones, drag scrolls with scrolling lists, carousels). Each widget is a UIElement with a
// collider on a UI layer, which UIElementManager's raycast through the UI camera finds; its events are Invokers.
using System;
using UnityEngine;

public static class MenuAssets
{
	/// <summary>
	/// Local z of the popup's blocker. Content is built at z 0, so the blocker sits one unit behind
	/// it and the popup's own colliders are hit first.
	/// </summary>
	const float PopupDepth = 1f;

	static void AddTo(GameAssets.Catalog c)
	{
		c.popups.Add(GenericPopup);
		c.popups.Add(PopupBackgroundNoPause);
		// The four MMUIHelpers buttons share one component. The privacy button instead calls a
		// UIHelper added to the same popup object.
		c.popups.Add(SimplePopup("SupportPopup", (go, content) =>
		{
			var helpers = go.AddComponent<MMUIHelpers>();
			Button("FAQButton", content, new Vector3(-3f, 0.5f, 0f), new Vector2(2.5f, 1f), helpers, "OpenFAQPage");
			Button("EmailButton", content, new Vector3(0f, 0.5f, 0f), new Vector2(2.5f, 1f), helpers, "SendSupportEmail");
			Button("PrivacyButton", content, new Vector3(3f, 0.5f, 0f), new Vector2(2.5f, 1f), go.AddComponent<UIHelper>(), "ShowPrivacyPolicy");
			Button("TwitterButton", content, new Vector3(-1.5f, -1f, 0f), new Vector2(2.5f, 1f), helpers, "OpenTwitterPage");
			Button("FacebookButton", content, new Vector3(1.5f, -1f, 0f), new Vector2(2.5f, 1f), helpers, "OpenFacebookPage");
		}));
		c.popups.Add(SimplePopup("ShareRewardedPopup", (go, content) =>
		{
			Button("ShareButton", content, new Vector3(0f, -1f, 0f), new Vector2(3f, 1f), go.AddComponent<MMUIHelpers>(), "ShareNativeGameLink");
		}));
		// MenuCamera looks up MainMenuBackground in GameAssets.Assets.menus when it runs. That
		// menu must already be listed by then, or Find returns null and GetComponent throws.
		c.menuScene.Add(MenuCamera);
	}

	// The menu scene's own camera (the 3D backdrop of the menus), off while a full-screen menu background covers it.
	static void MenuCamera()
	{
		var camera = GameAssets.Add<Camera>("MenuCamera");
		camera.transform.position = new Vector3(0f, 1f, -8f);
		var disable = camera.gameObject.AddComponent<DisableCameraWhenMenuActive>();
		disable.disableCameraMenus = new[] { GameAssets.Assets.menus.Find(m => m.name == "MainMenuBackground").GetComponent<UIMenu>() };
		disable.camerasToDisable = new[] { camera };
	}

	// A popup prefab on the popup layer: a UIMenu with transitions and a full-screen input blocker behind its content.
	public static GameObject Popup(string name, Action<GameObject> build)
	{
		return GameAssets.Menu(name, go =>
		{
			// Built before the popup's own parts, so it is the first child. At 40 by 40 it covers
			// the screen behind them.
			Blocker("Blocker", go.transform, new Vector3(0f, 0f, PopupDepth), new Vector2(40f, 40f));
			build(go);
			// Runs after build so that every child build added, including buttons that Element put
			// on the UI layer, moves to UIPopup too.
			go.SetLayerRecursively(LayerMask.NameToLayer("UIPopup"));
			// Also after build, so text that build added gets the layout size.
			LayoutTextSize(go);
		});
	}

	// Text at the size the UI is laid out for: the game fits its bubbles to their text (and so places their dismiss
	// buttons) and spaces its lists by it.
	public static void LayoutTextSize(GameObject go)
	{
		// The true includes inactive children, so hidden text is sized as well.
		foreach (var text in go.GetComponentsInChildren<TMPro.TextMeshPro>(true))
		{
			text.fontSize = 2.5f;
		}
	}

	/// <summary>
	/// Each popup is built once, on first read, and the same prefab is returned after that.
	/// </summary>
	static GameObject genericPopup, popupBackground;

	// The plain background popup (BackGroundWithAd); objects naming it among their HideWhenPopupsActive exceptions stay
	// above it.
	public static GameObject PopupBackgroundNoPause
	{
		get { return popupBackground ?? (popupBackground = Popup("PopupBackgroundNoPause", go => go.AddComponent<BackGroundWithAd>())); }
	}

	// GenericPopup: heading, info text in a bubble, left/right or center buttons, a dismiss button and a loading icon.
	public static GameObject GenericPopup
	{
		get { return genericPopup ?? (genericPopup = BuildGenericPopup()); }
	}

	static GameObject BuildGenericPopup()
	{
		return Popup("GenericPopup", go =>
		{
			var popup = go.AddComponent<GenericPopup>();
			var content = GameAssets.Object("Content", go.transform);
			// The background stretches around Content, so it grows with everything placed there.
			popup.background = Bubble("Background", go.transform, content.transform);
			popup.heading = GameAssets.Text("Heading", content.transform);
			popup.heading.transform.localPosition = new Vector3(0f, 2f, 0f);
			popup.info = GameAssets.Text("Info", content.transform);
			popup.textBubbleBackground = Bubble("TextBubble", content.transform, popup.info.transform);
			// Button returns the UIButton, but the popup holds its buttons as UIElements.
			popup.leftButton = Button("LeftButton", content.transform, new Vector3(-2f, -2f, 0f), new Vector2(3f, 1f), popup, "LeftPressed").GetComponent<UIElement>();
			popup.rightButton = Button("RightButton", content.transform, new Vector3(2f, -2f, 0f), new Vector2(3f, 1f), popup, "RightPressed").GetComponent<UIElement>();
			popup.centerButton = Button("CenterButton", content.transform, new Vector3(0f, -2f, 0f), new Vector2(3f, 1f), popup, "CenterPressed").GetComponent<UIElement>();
			// Each label is a child of its button, so it moves and hides with it.
			popup.leftText = GameAssets.Text("Text", popup.leftButton.transform);
			popup.rightText = GameAssets.Text("Text", popup.rightButton.transform);
			popup.centerText = GameAssets.Text("Text", popup.centerButton.transform);
			// Parented to the popup rather than to Content, so this corner cross at (4, 3) stays
			// outside the bubble.
			popup.dismissButton = Button("DismissButton", go.transform, new Vector3(4f, 3f, 0f), new Vector2(1f, 1f), popup, "Dismiss").gameObject;
			popup.loadingIcon = GameAssets.Object("LoadingIcon", content.transform);
		});
	}

	// A SimplePopup: a heading, a close button and the content the build adds, in a bubble, with a dismiss button (the
	// corner cross that Show(true) shows).
	public static GameObject SimplePopup(string name, Action<GameObject, Transform> build)
	{
		return Popup(name, go =>
		{
			var popup = go.AddComponent<SimplePopup>();
			var content = GameAssets.Object("Content", go.transform);
			popup.background = Bubble("Background", go.transform, content.transform);
			popup.heading = GameAssets.Text("Heading", content.transform);
			popup.heading.transform.localPosition = new Vector3(0f, 2f, 0f);
			popup.dismissButton = Button("DismissButton", go.transform, new Vector3(4f, 3f, 0f), new Vector2(1f, 1f), popup, "Dismiss").gameObject;
			// Both the close button and the corner cross call Dismiss.
			Button("CloseButton", content.transform, new Vector3(0f, -2.5f, 0f), new Vector2(3f, 1f), popup, "Dismiss");
			// Runs last and is given Content, so what it adds lies inside the bubble and above the
			// close button.
			build(go, content.transform);
		});
	}

	static StretchyBubbleBackground Bubble(string name, Transform parent, Transform content)
	{
		var bubble = GameAssets.Add<StretchyBubbleBackground>(name, parent);
		bubble.content = content;
		bubble.padding = new Vector3(0.5f, 0.5f, 0f);
		GameAssets.Object("Mesh", bubble.transform, typeof(MeshFilter), typeof(MeshRenderer));
		return bubble;
	}

	// ---- widgets ----

	// An invoker that calls the method on the target component, with the given parameters.
	public static Invoker Event(string name, Component target, string method, params Invoker.Parameter[] parameters)
	{
		// The method is held by name only, so it must match a method on the target's runtime type
		// exactly.
		var listener = new Invoker.Listener
		{
			listener = target.gameObject, listenerTag = "", subListener = target, subListenerTypeName = target.GetType().Name,
			methodName = method, methodNameSimple = method, parameters = parameters, inspectorTagWarning = "",
		};
		return new Invoker(name, true) { listeners = new[] { listener } };
	}

	// A UIElement with a box collider of the given size, on the UI layer, with a flat quad to draw and measure it by.
	public static UIElement Element(string name, Transform parent, Vector3 position, Vector2 size)
	{
		var go = GameAssets.Object(name, parent);
		go.layer = LayerMask.NameToLayer("UI");
		go.transform.localPosition = position;
		// The collider takes the element's size in x and y and is 0.1 deep.
		go.AddComponent<BoxCollider>().size = new Vector3(size.x, size.y, 0.1f);
		Quad(go, size);
		var element = go.AddComponent<UIElement>();
		// Elements get an empty transition list, never a null one.
		element.transitions = new UIElement.UIElementTransition[0];
		return element;
	}

	// A flat quad mesh of the given size, centred on the object, with its renderer.
	public static void Quad(GameObject go, Vector2 size)
	{
		var mesh = new Mesh { name = "Quad" };
		// Half extents. For example, a 3 by 1 button gets corners at x ±1.5 and y ±0.5.
		Vector3 e = new Vector3(size.x, size.y, 0f) * 0.5f;
		mesh.vertices = new[] { new Vector3(-e.x, -e.y, 0f), new Vector3(e.x, -e.y, 0f), new Vector3(-e.x, e.y, 0f), new Vector3(e.x, e.y, 0f) };
		// Vertices 0 to 3 run bottom-left, bottom-right, top-left, top-right. Both triangles are
		// wound clockwise as seen looking along +z.
		mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
		mesh.RecalculateBounds();
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>();
	}

	// A button whose tap calls the method on the target.
	public static UIButton Button(string name, Transform parent, Vector3 position, Vector2 size, Component target, string method, params Invoker.Parameter[] parameters)
	{
		return Tap(Element(name, parent, position, size).gameObject, target, method, parameters);
	}

	public static UIButton Tap(GameObject element, Component target, string method, params Invoker.Parameter[] parameters)
	{
		var button = element.AddComponent<UIButton>();
		button.Renderers = new Renderer[0];
		button.onTappedEvent = Event("On Tapped Event", target, method, parameters);
		return button;
	}

	// A button pressed by a key instead of a touch (e.g. Android's back button, Escape): its release calls the method.
	public static UIButton KeyButton(string name, Transform parent, KeyCode key, Component target, string method)
	{
		// It has no collider or quad, so only its key can press it.
		var button = GameAssets.Add<UIButton>(name, parent);
		button.Renderers = new Renderer[0];
		button.enableKeyCode = true;
		button.keyCode = key;
		button.onUpEvent = Event("On Up Event", target, method);
		return button;
	}

	// Swallows every touch that lands on it (behind popups and panels).
	public static UIBlockInput Blocker(string name, Transform parent, Vector3 position, Vector2 size)
	{
		return Element(name, parent, position, size).gameObject.AddComponent<UIBlockInput>();
	}

	// A toggle cycling through one child object per state; a state off is moved to the Disabled layer.
	public static UIToggle Toggle(string name, Transform parent, Vector3 position, Vector2 size, params string[] states)
	{
		var toggle = Element(name, parent, position, size).gameObject.AddComponent<UIToggle>();
		toggle.toggleStates = Array.ConvertAll(states, state => new UIToggle.ToggleState
		{
			name = state, toggleStateObject = GameAssets.Object(state, toggle.transform), deactivatedLayerMask = LayerMask.GetMask("Disabled"),
		});
		// A new object starts on the Default layer, so the state objects are moved to the toggle's
		// own layer.
		Array.ForEach(toggle.toggleStates, state => state.toggleStateObject.layer = toggle.gameObject.layer);
		return toggle;
	}

	// A swipe zone: dragging across it in the direction fires the activate event once per touch.
	public static UISlideActivate Swipe(string name, Transform parent, Vector3 position, Vector2 size, Vector3 direction, Component target, string method, params Invoker.Parameter[] parameters)
	{
		var swipe = Element(name, parent, position, size).gameObject.AddComponent<UISlideActivate>();
		swipe.activateDirection = direction;
		swipe.onActivateEvent = Event("On Activate Event", target, method, parameters);
		return swipe;
	}

	// A drag scroll: touches on its area (behind its contents) move its contents along the axis, with inertia, and it snaps
	// to landing points.
	public static UIDragScroll DragScroll(string name, Transform parent, Vector3 position, Vector2 visibleSize, Vector3 axis)
	{
		var scroll = GameAssets.Object(name, parent);
		scroll.layer = LayerMask.NameToLayer("UI");
		scroll.transform.localPosition = position;
		var area = scroll.AddComponent<BoxCollider>();
		area.size = new Vector3(visibleSize.x, visibleSize.y, 0.1f);
		// The area is pushed 0.2 behind the contents, so elements at z 0 take touches first and
		// only touches in the gaps start a drag.
		area.center = new Vector3(0f, 0f, 0.2f);
		scroll.AddComponent<UIElement>().transitions = new UIElement.UIElementTransition[0];
		var drag = scroll.AddComponent<UIDragScroll>();
		drag.contents = GameAssets.Object("Contents", scroll.transform).transform;
		drag.scrollAxis = axis;
		// Centred on the scroll object and flat in z.
		drag.visiableArea = new Bounds(Vector3.zero, new Vector3(visibleSize.x, visibleSize.y, 0f));
		return drag;
	}

	// A vertical scrolling list (ScrollingMenu) over a drag scroll; its elements are given at run time (Initialise).
	public static ScrollingMenu ScrollingList(string name, Transform parent, Vector3 position, Vector2 visibleSize)
	{
		var drag = DragScroll(name, parent, position, visibleSize, Vector3.up);
		var menu = drag.gameObject.AddComponent<ScrollingMenu>();
		menu.dragScroll = drag;
		menu.scrollBarLimits = new MinMaxValue(0f, 0f);
		return menu;
	}

	// An element of a scrolling list, measured by its quad.
	public static ScrollingMenuElement ListElement(string name, Transform parent, Vector2 size)
	{
		var go = GameAssets.Object(name, parent);
		Quad(go, size);
		var element = go.AddComponent<ScrollingMenuElement>();
		element.focusedActive = new GameObject[0];
		element.unfocusedActive = new GameObject[0];
		element.dimentsionsExcluded = new GameObject[0];
		return element;
	}

	// A horizontal carousel over a drag scroll; it focuses the element the scroll comes to rest on, which may be any
	// element from the first to the last (its scroll limits are the elements' extents).
	public static Carousel Carousel(string name, Transform parent, Vector3 position, Vector2 visibleSize, float spacing)
	{
		var drag = DragScroll(name, parent, position, visibleSize, Vector3.right);
		// An empty Bounds replaces the visible area that DragScroll set, so the carousel's limits
		// come from its elements.
		drag.visiableArea = new Bounds();
		var carousel = drag.gameObject.AddComponent<Carousel>();
		carousel.dragScroll = drag;
		carousel.elementSpacingVector = new Vector3(spacing, 0f, 0f);
		carousel.tabBackground = GameAssets.Object("TabBackground", drag.transform).transform;
		carousel.activateObject = GameAssets.Object("Background", drag.transform);
		carousel.carouselOnClip = GameAssets.Clip("CarouselOn", 0.3f);
		// The cast assumes AnimatorWith gives an AnimatorControllerStandIn. Any other controller
		// type throws InvalidCastException.
		carousel.animator = GameAssets.AnimatorWith(drag.gameObject, GameAssets.Clip("CarouselDefaultOn", 0.3f), carousel.carouselOnClip);
		((AnimatorControllerStandIn)carousel.animator.runtimeAnimatorController).AddBool("CarouselOn");
		return carousel;
	}

	// An element of a carousel: a button that brings it to the middle; a drag starting on it goes to the carousel.
	public static CarouselElement CarouselItem(string name, Transform parent, Vector2 size)
	{
		var element = Element(name, parent, Vector3.zero, size).gameObject.AddComponent<CarouselElement>();
		// With ignoreInputOnMove set, a touch that moves is not taken as a tap, so the carousel
		// can scroll.
		Tap(element.gameObject, element, "OnClick").ignoreInputOnMove = true;
		return element;
	}
}
