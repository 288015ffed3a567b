// Small helpers for the scene builders: objects with a RectTransform at a path, texts, images, buttons.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public static partial class Scenes
{
	/// <summary>
	/// Creates the object with a RectTransform, and a null parent leaves it a root object.
	/// SetParent with false keeps the local values as set instead of adjusting them to hold a world
	/// position. The size is set only when w is above zero, so a height given with a w of 0 is
	/// dropped.
	/// </summary>
	static GameObject Go(Object parent, string name, float w = 0, float h = 0)
	{
		var go = new GameObject(name);
		var rt = go.AddComponent<RectTransform>();
		if (parent != null) rt.SetParent(Tf(parent), false);
		if (w > 0) rt.sizeDelta = new Vector2(w, h);
		return go;
	}

	static GameObject Prefab(string name, float w = 0, float h = 0)
	{
		var go = Engine.NewPrefab(name);
		// Keeps a RectTransform the new prefab may already have, else adds one; it is sized as in
		// Go and is never parented.
		var rt = go.GetComponent<RectTransform>() ?? go.AddComponent<RectTransform>();
		if (w > 0) rt.sizeDelta = new Vector2(w, h);
		return go;
	}

	static Canvas Root(string name)
	{
		return Go(null, name).AddComponent<Canvas>();
	}

	static Text Txt(Object parent, string name, string key = null, string text = "")
	{
		var t = Go(parent, name).AddComponent<Text>();
		t.text = text;
		// A non-null key attaches a TextTranslator holding that key; the text argument is only the
		// starting content.
		if (key != null) t.gameObject.AddComponent<TextTranslator>().textKey = key;
		return t;
	}

	static Image Img(Object parent, string name, Sprite sprite = null)
	{
		var i = Go(parent, name).AddComponent<Image>();
		i.sprite = sprite;
		return i;
	}

	static Button Btn(Object parent, string name, UnityAction click, string key = null, string label = null)
	{
		var go = Go(parent, name);
		go.AddComponent<Image>();
		var b = go.AddComponent<Button>();
		if (click != null) b.onClick.AddListener(click);
		// A label child named Text is made only when a key or a label is given, and a key alone
		// starts it empty.
		if (key != null || label != null) Txt(go.transform, "Text", key, label ?? "");
		return b;
	}

	static Animator Anim(Object parent, string name)
	{
		return Go(parent, name).AddComponent<Animator>();
	}

	static ScrollRect Row(Object parent, string name = "Scroll")
	{
		// A 1600 by 600 view whose Content child lays its children out in a row, scrolling
		// horizontally only.
		var s = Go(parent, name, 1600, 600).AddComponent<ScrollRect>();
		var content = Go(s, "Content");
		content.AddComponent<CanvasGroup>();
		content.AddComponent<HorizontalLayoutGroup>();
		s.content = content.GetComponent<RectTransform>();
		s.horizontal = true;
		s.vertical = false;
		return s;
	}

	static InputField Input(Object parent, string name, string hint)
	{
		var f = Go(parent, name).AddComponent<InputField>();
		// The hint is used as the Placeholder's translation key, not as its text.
		Txt(f, "Placeholder", hint);
		return f;
	}

	static void Pointer(GameObject go, Component target, string down, string up)
	{
		var p = go.AddComponent<PointerEvents>();
		p.target = target;
		p.down = down;
		p.up = up;
	}

	// Places the children in a row, a column or a grid, so that the remote's automatic navigation finds its neighbours.
	static void Lay(Object parent, float x, float y, float dx, float dy, int columns = 0)
	{
		var t = Tf(parent);
		// With columns, child i goes to column i % columns and row i / columns: with 3 columns,
		// child 4 lands at (x + dx, y + dy). Without columns every child steps by both dx and dy,
		// so a plain column passes dx 0. Each child must have a RectTransform for the cast.
		for (int i = 0; i < t.childCount; i++)
			((RectTransform)t.GetChild(i)).anchoredPosition = columns > 0 ? new Vector2(x + i % columns * dx, y + i / columns * dy) : new Vector2(x + i * dx, y + i * dy);
	}

	static void At(Object o, float x, float y)
	{
		((RectTransform)Tf(o)).anchoredPosition = new Vector2(x, y);
	}

	static Transform Tf(Object o)
	{
		// Takes a Transform, a GameObject or any Component; any other object fails the cast.
		return o as Transform ?? (o as GameObject)?.transform ?? ((Component)o).transform;
	}

	static Sprite Spr(string name, int w = 64, int h = 64)
	{
		// A blank w by h texture with its pivot at the bottom-left corner; the name is what
		// Describe prints for it.
		var s = Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), Vector2.zero);
		s.name = name;
		return s;
	}

	static T Asset<T>() where T : ScriptableObject
	{
		return ScriptableObject.CreateInstance<T>();
	}
}

// Stands in for a scene's EventTrigger entries: pointer down and up sent by method name to a target.
public class PointerEvents : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
	public Component target;
	/// <summary>
	/// Method names sent to target's GameObject on pointer down and up; target must be set before
	/// either event arrives.
	/// </summary>
	public string down, up;

	public void OnPointerDown(PointerEventData e) { Engine.Send(target.gameObject, down); }

	public void OnPointerUp(PointerEventData e) { Engine.Send(target.gameObject, up); }

	public void OnPointerClick(PointerEventData e) { }
}
