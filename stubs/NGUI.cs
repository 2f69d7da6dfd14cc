// Stand-in for the NGUI UI kit: the widgets, buttons, scroll views and tweens that src/ uses,
// with their state only. Nothing is drawn, and the tweens are instant.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidget : Behaviour
{
	public float alpha { get; set; } = 1f;
	public int width { get; set; } = 100;
}

public class UILabel : UIWidget
{
	public string text { get; set; } = string.Empty;
}

public class UITexture : UIWidget
{
	public Texture mainTexture { get; set; }
	public float fillAmount { get; set; } = 1f;
	public Color color { get; set; } = Color.white;
}

public class UIPanel : Behaviour
{
	public float alpha { get; set; } = 1f;
	public Vector2 clipOffset { get; set; }

	public Vector2 GetViewSize()
	{
		return new Vector2(720, 1280);
	}
}

public class UIInput : Behaviour
{
	public string value { get; set; } = string.Empty;
}

public class UIToggle : Behaviour
{
	public bool value { get; set; }
}

public class UISlider : Behaviour
{
}

public class UIButton : Behaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
}

public class EventDelegate
{
	public delegate void Callback();

	Callback callback;

	public EventDelegate(Callback call)
	{
		callback = call;
	}

	public static void Set(List<EventDelegate> list, Callback call)
	{
		list.Clear();
		list.Add(new EventDelegate(call));
	}

	// A tap runs every delegate in the list.
	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToList()) d.callback();
	}
}

public class UIScrollView : Behaviour
{
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		ResetPosition();
	}

	public void UpdatePosition()
	{
		ResetPosition();
	}

	// Puts the view back at its top.
	public void ResetPosition()
	{
		UIPanel panel = gameObject.Has<UIPanel>();
		if (panel != null) panel.clipOffset = new Vector2(panel.clipOffset.x, 0);
	}
}

public class UIDragScrollView : Behaviour
{
	public UIScrollView scrollView;
}

public class UIWrapContent : Behaviour
{
	public int itemSize = 100;

	// Lays the children out itemSize apart along x.
	internal void WrapContent()
	{
		int i = 0;
		foreach (Transform child in transform)
		{
			child.localPosition = new Vector3(i * itemSize, 0, 0);
			i++;
		}
	}
}

public class UICenterOnChild : Behaviour
{
	public void CenterOn(Transform target)
	{
		UIWrapContent wrap = gameObject.Has<UIWrapContent>();
		if (wrap != null) wrap.WrapContent();
		for (Transform t = transform.parent; t != null; t = t.parent)
		{
			if (t.gameObject.Has<UIScrollView>() == null) continue;
			UIPanel panel = t.GetComponent<UIPanel>();
			panel.clipOffset = new Vector2(target.localPosition.x, panel.clipOffset.y);
			return;
		}
	}
}

public class TweenAlpha : Behaviour
{
	public float from = 0f;
	public float to = 1f;

	void Apply(float value)
	{
		UIPanel panel = gameObject.Has<UIPanel>();
		if (panel != null) panel.alpha = value;
		UIWidget widget = gameObject.Has<UIWidget>();
		if (widget != null) widget.alpha = value;
	}

	public void ResetToBeginning() { Apply(from); }
	public void Play() { Apply(to); }
	public void PlayForward() { Apply(to); }
}

public class TweenPosition : Behaviour
{
	public Vector3 from;
	public Vector3 to;

	public void ResetToBeginning() { transform.localPosition = from; }
	public void Play() { transform.localPosition = to; }
	public void PlayForward() { transform.localPosition = to; }
	public void PlayReverse() { transform.localPosition = from; }
	public void SetStartToCurrentValue() { from = transform.localPosition; }
}
