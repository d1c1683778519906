/*
 * On Start, trims the attached SpriteBase on each side whose percent is positive, passing 1 minus
 * that percent: leftPercent 0.25 calls TruncateLeft(0.75). Zero or negative values leave that side
 * alone, and the GameObject must carry a SpriteBase.
 */
using UnityEngine;

public class TruncateSprite : MonoBehaviour
{
	void Start()
	{
		SpriteBase spriteBase = this.GetComponent<SpriteBase>();
		
		if ( this.leftPercent > 0 )
		{
			spriteBase.TruncateLeft(1.0f-this.leftPercent);
		}
		
		if ( this.rightPercent > 0 )
		{
			spriteBase.TruncateRight(1.0f-this.rightPercent);
		}
		
		if ( this.topPercent > 0 )
		{
			spriteBase.TruncateTop(1.0f-this.topPercent);
		}
		
		if ( this.bottomPercent > 0 )
		{
			spriteBase.TruncateBottom(1.0f-this.bottomPercent);
		}
	}
	public float leftPercent;
	public float rightPercent;
	
	public float topPercent;
	public float bottomPercent;
}
