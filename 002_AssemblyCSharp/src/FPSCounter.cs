/*
 * Averages frames per second over windows of updateInterval seconds and shows both that average
 * and the lowest window average seen, on a SpriteText or else a TextMesh on the same object.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
	float fps;
	SpriteText _spriteText;
	TextMesh _textMesh;
	
	public float updateInterval = 0.5F;
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	private float lowestFps = 9999F;
	
	
	void	Start()
	{
		_spriteText = GetComponent<SpriteText>();
		if(_spriteText == null)
		{
			_textMesh = GetComponent<TextMesh>();
		}
		
	    timeleft = updateInterval;  
	}
	
	void	Update()
	{
		timeleft -= Time.deltaTime;
	    // With timeScale 1 and 0.02 s frames, each frame adds 50, so 25 frames in 0.5 s average
	    // 50.
	    accum += Time.timeScale/Time.deltaTime;
	    ++frames;
		
		// Touching with two or more fingers resets the lowest value.
		if(Input.touchCount > 1)
		{
			lowestFps = 9999f;
		}

	    if( timeleft <= 0.0 )
	    {
			fps = accum/frames;
			
			if(fps < lowestFps)
			{
				lowestFps = fps;
			}
			
			string runs = string.Format("{0:F2} FPS      {1:F2}",fps, lowestFps);
			// Dots become colons, for example "59:94 FPS".
			runs = runs.Replace(".", ":");
			if(_spriteText != null)
			{
				_spriteText.Text = runs;
			}
			if(_textMesh != null)
			{
				_textMesh.text = runs;
			}
			
			
			timeleft = updateInterval;
			accum = 0;
			frames = 0;
		}
	}

	public float GetFPS()
	{
		return fps;
	}
}
