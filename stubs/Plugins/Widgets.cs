// Stand-in for NGUI's widgets, panels, root, anchors, scroll view and progress bar: they keep what is set.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UISprite : UIWidget { }

public class UITexture : UIWidget { public Texture mainTexture; }

public class UILabel : UIWidget
{
	public string text = "";
	public Font trueTypeFont;
	public static void OnFontChanged(Font font) { } // labels draw nothing, so there is nothing to rebuild
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f, x, y, width, height;
	public Vector2 clipOffset;
	public void SetRect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public class UIRoot : MonoBehaviour { public int activeHeight = 720; }

public class UIAnchor : MonoBehaviour
{
	public enum Side { TopLeft, Top, TopRight }
	public Side side;
}

public class UIProgressBar : MonoBehaviour
{
	float v = 1f;
	public float value { get { return v; } set { v = Mathf.Clamp01(value); } }
}

public class UIScrollView : MonoBehaviour
{
	// Keeps the panel's view centre (clipOffset) within the span of the widgets it scrolls, moving the content to match.
	public bool RestrictWithinBounds(bool instant)
	{
		UIPanel panel = GetComponent<UIPanel>();
		float x0 = float.MaxValue, x1 = float.MinValue, y0 = float.MaxValue, y1 = float.MinValue;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			Vector3 p = transform.InverseTransformPoint(w.transform.position);
			x0 = Mathf.Min(x0, p.x); x1 = Mathf.Max(x1, p.x); y0 = Mathf.Min(y0, p.y); y1 = Mathf.Max(y1, p.y);
		}
		if (x0 > x1) return false;
		Vector2 c = panel.clipOffset, d = new Vector2(Mathf.Clamp(c.x, x0, x1) - c.x, Mathf.Clamp(c.y, y0, y1) - c.y);
		panel.clipOffset = c + d;
		transform.localPosition -= new Vector3(d.x, d.y, 0f);
		return d != Vector2.zero;
	}
}
