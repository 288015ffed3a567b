// The start: loads Splash, runs frames and reads typed commands, one a line, from standard input.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public static class Program
{
	/// <summary>
	/// Printed for any unknown command word.
	/// </summary>
	const string Usage = "commands: show | tap PATH | down PATH | up PATH | type PATH TEXT | slide PATH VALUE | drag PATH DX DY | key NAME"
		+ " | touch down|move X Y | touch up | axis NAME VALUE | wait SECONDS | quit";

	/// <summary>
	/// touching holds while a finger is down; touchBegan and touchEnded last only until the next
	/// Frame reports them.
	/// </summary>
	static bool touching, touchBegan, touchEnded;
	static Vector2 touchAt;

	public static void Main()
	{
		// The engine is reset, then RegisterAll builds the shared prefabs and registers the
		// scenes, which must exist before Splash can load.
		Engine.Reset();
		Scenes.RegisterAll();
		Engine.LoadScene("Splash");
		var lines = new BlockingCollection<string>();
		// Console.ReadLine blocks, so a background thread queues the lines while the main loop
		// keeps running frames; as a background thread it does not keep the process alive.
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		while (!Engine.QuitRequested)
		{
			// A failing command or frame prints its message, the inner exception's when there is
			// one, and the loop goes on.
			try
			{
				// Waits up to 33 milliseconds for a line and runs one frame on a timeout; the loop
				// ends once input is finished and the queue drained.
				if (lines.TryTake(out var line, 33))
				{
					if (line.Trim() == "quit") break;
					Run(line.Trim());
					// Up to three frames follow each command so its effects play out before the
					// next line is read.
					for (int i = 0; i < 3 && !Engine.QuitRequested; i++) Frame();
				}
				else if (lines.IsCompleted) break;
				else Frame();
			}
			catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
		}
	}

	public static void Frame()
	{
		if (touching || touchEnded)
		{
			// Ended wins over Began, which wins over Moved. After touch down 10 20 the next frame
			// sends Began at (10, 20) and later frames send Moved; after touch up one frame sends
			// Ended, and then no touch is set.
			var phase = touchEnded ? TouchPhase.Ended : touchBegan ? TouchPhase.Began : TouchPhase.Moved;
			Engine.SetTouches(new Touch { fingerId = 0, position = touchAt, phase = phase });
			touchBegan = touchEnded = false;
		}
		Engine.Frame();
	}

	public static void Run(string line)
	{
		// A # starts a comment that runs to the end of the line.
		if (line.Contains('#')) line = line.Substring(0, line.IndexOf('#')).Trim();
		if (line.Length == 0) return;
		// A missing argument throws on w[1] and the like, and Main reports it.
		var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (w[0])
		{
			case "show":
				Console.WriteLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ", time " + Time.time.ToString("0.0", CultureInfo.InvariantCulture));
				foreach (var root in Engine.Roots()) Show(root.transform, 0);
				break;
			case "tap":
				var tapped = Find(w[1]);
				// The Began touch uses the last touch position, not the object's place.
				Engine.SetTouches(new Touch { position = touchAt, phase = TouchPhase.Began });
				Engine.Tap(tapped);
				break;
			case "down":
				Pointer(Find(w[1]), true);
				break;
			case "up":
				Pointer(Find(w[1]), false);
				break;
			case "type":
				var field = Find(w[1]).GetComponent<InputField>();
				// The text is everything after the first occurrence of the path in the line, so
				// type A/Name hello world gives hello world; onEndEdit then fires as when editing
				// ends.
				field.text = line.Substring(line.IndexOf(w[1]) + w[1].Length).Trim();
				field.onEndEdit.Invoke(field.text);
				break;
			case "slide":
				Slide(Find(w[1]), float.Parse(w[2], CultureInfo.InvariantCulture));
				break;
			case "drag":
				Drag(Find(w[1]), new Vector2(float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture)));
				break;
			case "key":
				// Key names match ignoring case; arrow keys also move the selection, and other
				// keys pass (0, 0) so Move does nothing.
				var key = Enum.Parse<KeyCode>(w[1], true);
				Engine.PressKey(key);
				Move(key == KeyCode.LeftArrow ? -1 : key == KeyCode.RightArrow ? 1 : 0, key == KeyCode.DownArrow ? -1 : key == KeyCode.UpArrow ? 1 : 0);
				break;
			case "axis":
				float v = float.Parse(w[2], CultureInfo.InvariantCulture);
				Engine.SetAxis(w[1], v);
				// An axis at or beyond 0.5 either way moves one step: Horizontal 0.7 moves right,
				// 0.3 does not, and other axis names move nothing.
				if (Math.Abs(v) >= 0.5f) Move(w[1] == "Horizontal" ? Math.Sign(v) : 0, w[1] == "Vertical" ? Math.Sign(v) : 0);
				break;
			case "touch":
				if (w[1] == "up") { touching = false; touchEnded = true; break; }
				// Only the first down or move after an up begins a touch; later ones just move it.
				touchBegan = !touching;
				touching = true;
				touchAt = new Vector2(float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture));
				break;
			case "wait":
				// Runs frames until game time reaches the end, with 0.001 of slack for rounding;
				// Frame must advance Time.time for this loop to finish.
				float end = Time.time + float.Parse(w[1], CultureInfo.InvariantCulture);
				while (Time.time < end - 0.001f && !Engine.QuitRequested) Frame();
				break;
			default:
				Console.WriteLine(Usage);
				break;
		}
	}

	// Stands in for the input module's move event: the selection follows the selectable's navigation, else the nearest
	// interactable selectable that way on the same canvas root, as Unity's automatic navigation picks it.
	static void Move(int x, int y)
	{
		var from = EventSystem.current?.currentSelectedGameObject?.GetComponent<Selectable>();
		if (from == null || x == 0 && y == 0) return;
		var nav = from.navigation;
		// An explicit neighbour on the navigation is used as it is, and the search below is
		// skipped.
		Selectable next = x < 0 ? nav.selectOnLeft : x > 0 ? nav.selectOnRight : y > 0 ? nav.selectOnUp : nav.selectOnDown;
		float best = 0;
		foreach (var s in next != null ? new Selectable[0] : UnityEngine.Object.FindObjectsOfType<Selectable>())
		{
			Vector2 d = Pos(s.transform) - Pos(from.transform);
			// The score is dot over squared distance, which rewards both nearness and alignment:
			// moving right, (100, 0) scores 0.01 and (200, 100) scores 200 / 50000 = 0.004, so the
			// first wins.
			float dot = x * d.x + y * d.y, score = dot / (d.x * d.x + d.y * d.y);
			// Candidates need a positive dot, so they lie ahead, and a score above the best so
			// far, which starts at 0.
			if (s == from || s.transform.root != from.transform.root || dot <= 0 || !s.IsInteractable() || !s.isActiveAndEnabled || score <= best) continue;
			best = score;
			next = s;
		}
		if (next != null) next.Select();
	}

	static Vector2 Pos(Transform t)
	{
		var p = Vector2.zero;
		// Sums anchored positions up to the root, ignoring anchors, pivots and scale; every
		// ancestor must be a RectTransform.
		for (; t != null; t = t.parent) p += ((RectTransform)t).anchoredPosition;
		return p;
	}

	// PATH is a slash path from a root object, e.g. MainMenu/Categories/Learn; a number picks a child by its index.
	public static GameObject Find(string path)
	{
		var parts = path.Split('/');
		// Roots are tried last first, so a later root with the same name wins; when the path
		// breaks under one root the next is tried, and the exception follows only when none
		// matches.
		foreach (var root in Engine.Roots().Where(r => r.name == parts[0]).Reverse())
		{
			var t = root.transform;
			for (int i = 1; i < parts.Length && t != null; i++)
			{
				var children = Enumerable.Range(0, t.childCount).Select(t.GetChild).ToList();
				// An active child of that name beats an inactive one; only when no child has the
				// name is the part read as an index, as in Popups/0.
				t = children.FirstOrDefault(c => c.name == parts[i] && c.gameObject.activeSelf) ?? children.FirstOrDefault(c => c.name == parts[i])
					?? (int.TryParse(parts[i], out int n) && n < children.Count ? children[n] : null);
			}
			if (t != null) return t.gameObject;
		}
		throw new Exception("no object at " + path);
	}

	// A finger held on the object (down) or lifted from it (up): its pointer down or up handlers.
	static void Pointer(GameObject go, bool down)
	{
		var data = new PointerEventData(EventSystem.current);
		// Handlers are called directly with fresh event data and no raycast, so the object need
		// not be visible or on top.
		if (down) foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
		else foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
	}

	// A finger on the slider: pointer down, the value moved, pointer up.
	static void Slide(GameObject go, float value)
	{
		Pointer(go, true);
		// Setting value clamps it to the slider's range and fires onValueChanged, so slide PATH 70
		// on the timer slider gives 60.
		go.GetComponent<Slider>().value = value;
		Pointer(go, false);
	}

	// A finger dragged across a scroll view: begin, one move of that delta, end.
	static void Drag(GameObject go, Vector2 delta)
	{
		// Only delta is set, and position keeps its default.
		var data = new PointerEventData(EventSystem.current) { delta = delta };
		foreach (var h in go.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
		foreach (var h in go.GetComponents<IDragHandler>()) h.OnDrag(data);
		foreach (var h in go.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
	}

	static void Show(Transform t, int depth)
	{
		// An inactive object hides itself and its whole subtree.
		if (!t.gameObject.activeSelf) return;
		Console.WriteLine(new string(' ', depth * 2) + t.name + Describe(t.gameObject));
		for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), depth + 1);
	}

	static string Describe(GameObject go)
	{
		var s = new StringBuilder();
		// Lists components whose types come from GameController's assembly; Button comes from
		// Unity's UI assembly, so it is added by name.
		var project = go.GetComponents<MonoBehaviour>().Where(c => c.GetType().Assembly == typeof(GameController).Assembly).Select(c => c.GetType().Name);
		if (go.GetComponent<Button>() != null) project = project.Append("Button");
		if (project.Any()) s.Append(" [" + string.Join(",", project) + "]");
		var rt = go.GetComponent<RectTransform>();
		// Zero coordinates are left out.
		if (rt != null && rt.anchoredPosition.x != 0) s.Append(" x=" + rt.anchoredPosition.x.ToString("0", CultureInfo.InvariantCulture));
		if (rt != null && rt.anchoredPosition.y != 0) s.Append(" y=" + rt.anchoredPosition.y.ToString("0", CultureInfo.InvariantCulture));
		var text = go.GetComponent<Text>();
		if (text != null) s.Append(" \"" + text.text.Replace("\n", "\\n") + "\"" + Tint(text.color));
		var image = go.GetComponent<Image>();
		if (image != null)
		{
			// An unnamed sprite is shown by its size, such as 64x64.
			if (image.sprite != null) s.Append(" sprite=" + (image.sprite.name != "" ? image.sprite.name : image.sprite.rect.width + "x" + image.sprite.rect.height));
			s.Append(Tint(image.color));
			// Fill is shown only strictly between 0 and 1.
			if (image.fillAmount > 0 && image.fillAmount < 1) s.Append(" fill=" + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
		}
		var raw = go.GetComponent<RawImage>();
		if (raw != null && raw.texture != null) s.Append(" texture=" + raw.texture.width + "x" + raw.texture.height);
		var slider = go.GetComponent<Slider>();
		if (slider != null) s.Append(" value=" + slider.value.ToString(CultureInfo.InvariantCulture) + " of " + slider.maxValue.ToString(CultureInfo.InvariantCulture));
		var input = go.GetComponent<InputField>();
		if (input != null) s.Append(" input=\"" + input.text + "\"");
		var scroll = go.GetComponent<ScrollRect>();
		if (scroll != null && scroll.vertical) s.Append(" v=" + scroll.verticalNormalizedPosition.ToString("0.00", CultureInfo.InvariantCulture));
		var group = go.GetComponent<CanvasGroup>();
		// A CanvasGroup is shown only when it differs from full alpha and interactable.
		if (group != null && (group.alpha < 1 || !group.interactable)) s.Append(" alpha=" + group.alpha.ToString(CultureInfo.InvariantCulture) + (group.interactable ? "" : " noninteractable"));
		var animator = go.GetComponent<Animator>();
		if (animator != null)
		{
			if (animator.lastTrigger != null) s.Append(" trigger=" + animator.lastTrigger);
			foreach (var b in animator.bools) s.Append(" " + b.Key + "=" + b.Value);
			if (animator.speed != 1) s.Append(" speed=" + animator.speed.ToString("0.00", CultureInfo.InvariantCulture));
		}
		foreach (var audio in go.GetComponents<AudioSource>()) s.Append(" volume=" + audio.volume.ToString("0.00", CultureInfo.InvariantCulture) + (audio.isPlaying ? " playing" : ""));
		var selectable = go.GetComponent<Selectable>();
		if (selectable != null && !selectable.interactable) s.Append(" disabled");
		if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == go) s.Append(" (selected)");
		return s.ToString();
	}

	static string Tint(Color c)
	{
		// White is omitted, and other colours print with up to two decimals, so red prints
		// (1,0,0,1).
		return c == Color.white ? "" : string.Format(CultureInfo.InvariantCulture, " color=({0:0.##},{1:0.##},{2:0.##},{3:0.##})", c.r, c.g, c.b, c.a);
	}
}
