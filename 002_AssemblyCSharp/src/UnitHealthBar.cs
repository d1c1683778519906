/*
 * Health bar that finds its green and red child sprites on Awake. It hides them, along with any
 * additional sprites, when the unit is at zero or full health. Otherwise it shows them, with the
 * green sprite truncated to the health fraction.
 */
using UnityEngine;

public class UnitHealthBar : MonoBehaviour {
	
	PackedSprite _healthBarGreen;
	PackedSprite _healthBarRed;
	public PackedSprite[] additionalSprites;
	
	bool _debugAlwaysShowHealthBar = false;
	
	void Awake () {
		// Child objects named HealthBarGreen and HealthBarRed, each with a PackedSprite, are
		// required.
		_healthBarGreen = transform.Find("HealthBarGreen").GetComponent<PackedSprite>();
		_healthBarRed = transform.Find("HealthBarRed").GetComponent<PackedSprite>();
	}
	
	public void Initialize()
	{
		_healthBarGreen.SetColor(new Color(0.5f, 0.5f, 0.5f));
		_healthBarRed.SetColor(new Color(0.5f, 0.5f, 0.5f));
	}
	
	public void UpdateBar(UnitBase unit) {
		// For example, 30 of 120 health gives 0.25. A ratio above 1, or the initial -1 health,
		// also hides the bar.
		float currentHealthRatio = unit.CurrentHealth / unit.MaxHealth;
		if ((currentHealthRatio <= 0 || currentHealthRatio>=1) && ! _debugAlwaysShowHealthBar) {
			_healthBarRed.Hide(true);
			_healthBarGreen.Hide(true);
			foreach (PackedSprite additionalSprite in additionalSprites) {
				additionalSprite.Hide(true);
			}
			return;
		}
		
		// this is to deal with late initializers... and probably not needed
		else if ( _healthBarRed.IsHidden() ) {
			// The red sprite's hidden state stands in for all the sprites when deciding to show
			// them again.
			_healthBarRed.Hide(false);
			_healthBarGreen.Hide(false);
			foreach (PackedSprite additionalSprite in additionalSprites) {
				additionalSprite.Hide(false);
			}
		}
		
		_healthBarGreen.TruncateRight(currentHealthRatio);
	}
}
