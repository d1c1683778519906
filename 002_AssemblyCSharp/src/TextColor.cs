/// <summary>
/// Named text colour styles, including several outlined variants.
/// </summary>
public enum TextColor
{
	White,
	Black,
	Brown,
	DarkBrown,
	Outline_Red,
	Outline_Blue,
	Outline_Dark,
	Outline_Green,	
	Outline_Brown,
	SoftBlack,
	Gray
}
