// Stand-in for EZ GUI's SpriteText: a text label holding its text, colour, anchor, alignment and size.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos { Upper_Left, Upper_Center, Upper_Right, Middle_Left, Middle_Center, Middle_Right, Lower_Left, Lower_Center, Lower_Right }
	public enum Alignment_Type { Left, Right }

	public string text = "";
	public Color color = Color.white;
	public Anchor_Pos anchor = Anchor_Pos.Upper_Left;
	public Alignment_Type alignment = Alignment_Type.Left;
	public float characterSize = 1f;
	public float lineSpacing = 1.1f;
	public float fontSizeMultiplier = 1f;
	[SerializeField] bool hidden;

	public Camera RenderCamera { get; set; }

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public Anchor_Pos Anchor
	{
		get { return anchor; }
		set { SetAnchor(value); }
	}

	// A text draws through a MeshRenderer, which it brings along as EZ GUI's texts require one.
	void Awake()
	{
		if (GetComponent<Renderer>() == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}

	public void Start() { }

	public void SetColor(Color c) { color = c; }

	public void Hide(bool tf) { hidden = tf; }

	public bool IsHidden() { return hidden; }

	public void SetAnchor(Anchor_Pos a) { anchor = a; }

	public void SetAlignment(Alignment_Type a) { alignment = a; }

	public void CalcSize() { }

	public void UpdateCamera() { }

	// No font here: every character is half as wide as the character size (times the multiplier).
	public float GetWidth(string s)
	{
		int longest = 0;
		foreach (string line in (s ?? "").Split('\n'))
		{
			longest = Mathf.Max(longest, line.Length);
		}
		return longest * characterSize * fontSizeMultiplier * 0.5f;
	}

	float TextHeight { get { return (text ?? "").Split('\n').Length * characterSize * fontSizeMultiplier * lineSpacing; } }

	// Corners of the text in local space, placed by the anchor.
	public Vector3 TopLeft
	{
		get
		{
			int col = (int)anchor % 3, row = (int)anchor / 3;
			return new Vector3(-GetWidth(text) * col * 0.5f, TextHeight * row * 0.5f, 0f);
		}
	}

	public Vector3 BottomRight
	{
		get { return TopLeft + new Vector3(GetWidth(text), -TextHeight, 0f); }
	}
}
