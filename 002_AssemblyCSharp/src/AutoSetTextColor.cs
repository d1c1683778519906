/*
 * Applies one of a fixed set of static colors, chosen by the textColor enum, to the SpriteText
 * component on the same game object. OnSetup and SetColorOnText do the work, and the component is
 * looked up on first use and then cached. Some of the colors are also exposed through static
 * getters for other code.
 */
using UnityEngine;

public class AutoSetTextColor : MonoBehaviour {
	
	public TextColor textColor;
	private SpriteText _text;
	
	private void Awake() {
		
	}
	
	public static Color BrownColor {
		get { return _brownColor; }
	}
	
	public static Color OutlineRed {
		get { return _outlineRed; }
	}
	
	public static Color OutlineBlue {
		get { return _outlineBlue; }
	}
	
	public static Color OutlineBrown {
		get { return _outlineBrown; }
	}
	
	public static Color GrayColor {
		get { return _grayColor; }
	}
	
	/// <summary>
	/// Component values run from 0 to 1 and are shared by every instance; because Color is a
	/// struct, the static getters hand out copies.
	/// </summary>
	static Color _whiteColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	static Color _blackColor = new Color(0f, 0f, 0f, 1f);
	static Color _brownColor = new Color(0.208f, 0.086f, 0f, 1f);
	static Color _darkBrownColor = new Color(0.149f, 0.0627f, 0f, 1f);
	static Color _outlineRed = new Color(0.47058824f, 0.0549019607843137f, 0.0549019607843137f, 1);
	static Color _outlineBlue = new Color(0.043137256f, 0.38431373f, 0.5686275f, 1);
	static Color _outlineDark = new Color(0.3137255f, 0.3137255f, 0.3137255f, 1);
	static Color _outlineGreen = new Color(0f, 0.3137255f, 0f, 1);
	static Color _outlineBrown = new Color(0.45882353f, 0.1882353f, 0f, 1);
	static Color _softBlackColor = new Color(0.0784313753f, 0.0784313753f, 0.0784313753f, 1);
	static Color _grayColor = new Color(0.18431373f, 0.18431373f, 0.18431373f, 1);
	
	public void OnSetup() {
		SetColorOnText();
	}
	
	public void SetColorOnText() {
		// While no SpriteText is found the lookup is retried on every call, and without one
		// nothing happens.
		if (_text == null) {
			_text = this.gameObject.GetComponent<SpriteText>();
		}
		
		if (_text != null) {
			// A TextColor with no branch below leaves the text color unchanged.
			if (textColor == TextColor.White) {
				_text.SetColor(_whiteColor);
			} else if (textColor == TextColor.Black) {
				_text.SetColor(_blackColor);
			} else if (textColor == TextColor.Brown) {
				_text.SetColor(_brownColor);
			} else if (textColor == TextColor.DarkBrown) {
				_text.SetColor(_darkBrownColor);
			} else if (textColor == TextColor.Outline_Red) {
				_text.SetColor(_outlineRed);
			} else if (textColor == TextColor.Outline_Blue) {
				_text.SetColor(_outlineBlue);
			} else if (textColor == TextColor.Outline_Dark) {
				_text.SetColor(_outlineDark);
			} else if (textColor == TextColor.Outline_Green) {
				_text.SetColor(_outlineGreen);
			} else if (textColor == TextColor.Outline_Brown) {
				_text.SetColor(_outlineBrown);
			} else if (textColor == TextColor.SoftBlack) {
				_text.SetColor(_softBlackColor);
			} else if (textColor == TextColor.Gray) {
				_text.SetColor(_grayColor);
			}
		}
	}
}
