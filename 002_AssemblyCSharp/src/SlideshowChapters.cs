/*	Slideshow Chapters
 * 	
 * 	Enum used to manage the diferent slideshows of the game
 * */

public enum SlideshowChapters
{
    Intro,
    Chapter1Intro,
    Chapter2Intro,
    Chapter1Outro,
    Chapter2Outro,
	/// <summary>
	/// None is fixed at 99, so new chapters can go before it.
	/// </summary>
	None = 99
}
