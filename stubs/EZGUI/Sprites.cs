// Stand-in for EZ GUI's sprites (SpriteRoot, SpriteBase, AutoSpriteBase, PackedSprite, UVAnimation): they hold what they are given.
using System.Collections.Generic;
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD { UPPER_LEFT, MIDDLE_LEFT, MIDDLE_CENTER, MIDDLE_RIGHT }

	public float width;
	public float height;
	public Color color = Color.white;
	public ANCHOR_METHOD anchor = ANCHOR_METHOD.MIDDLE_CENTER;
	public float spriteSizeMultiplier = 1f;
	// Share of the sprite kept on each side (1 = whole), as set by the Truncate methods.
	public float leftClipPct = 1f, rightClipPct = 1f, topClipPct = 1f, bottomClipPct = 1f;
	public Rect localClippingRect;
	public Rect pixelCoords;
	[SerializeField] bool hidden;

	public Camera RenderCamera { get; set; }

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	// A sprite draws through a MeshRenderer, which it brings along as EZ GUI's sprites require one.
	void Awake()
	{
		if (GetComponent<Renderer>() == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}
	}

	public void SetColor(Color c) { color = c; }

	public void Hide(bool tf) { hidden = tf; }

	public bool IsHidden() { return hidden; }

	public void SetSize(float w, float h)
	{
		width = w;
		height = h;
	}

	public void Setup(float w, float h) { SetSize(w, h); }

	public void SetAnchor(ANCHOR_METHOD a) { anchor = a; }

	public void SetMaterial(Material mat) { GetComponent<Renderer>().sharedMaterial = mat; }

	public void SetUVsFromPixelCoords(Rect pxCoords) { pixelCoords = pxCoords; }

	public void SetLocalClippingRect(Rect r) { localClippingRect = r; }

	public void Reinitialize() { }

	public void TruncateLeft(float pct) { leftClipPct = pct; }

	public void TruncateRight(float pct) { rightClipPct = pct; }

	public void TruncateTop(float pct) { topClipPct = pct; }

	public void TruncateBottom(float pct) { bottomClipPct = pct; }
}

public class SpriteBase : SpriteRoot
{
}

/// Named animations (scene data). GetAnim of a name the sprite lacks gives it a default animation of
/// that name; PlayAnim of a name it lacks is ignored.
public class AutoSpriteBase : SpriteBase
{
	public List<UVAnimation> animations = new List<UVAnimation>();
	int curAnimIndex = -1;

	public int CurAnimIndex { get { return curAnimIndex; } }

	public UVAnimation GetCurAnim() { return curAnimIndex < 0 ? null : animations[curAnimIndex]; }

	public UVAnimation GetAnim(string name)
	{
		int i = animations.FindIndex(a => a.name == name);
		if (i >= 0)
		{
			return animations[i];
		}
		UVAnimation anim = new UVAnimation(name);
		animations.Add(anim);
		return anim;
	}

	public void PlayAnim(string name) { PlayAnim(name, 0); }

	public void PlayAnim(string name, int frame) { PlayAnim(animations.FindIndex(a => a.name == name), frame); }

	public void PlayAnim(int index) { PlayAnim(index, 0); }

	public void PlayAnim(int index, int frame)
	{
		if (index >= 0 && index < animations.Count)
		{
			curAnimIndex = index;
		}
	}

	public void PauseAnim() { }

	public void RevertToStatic() { curAnimIndex = -1; }
}

public class PackedSprite : AutoSpriteBase
{
}

[System.Serializable]
public class UVAnimation
{
	public string name;
	public int frameCount = 30;
	public float framerate = 30f;

	public UVAnimation(string name) { this.name = name; }

	public int GetFrameCount() { return frameCount; }

	public float GetLength() { return frameCount / framerate; }
}
