/*
 * On Awake, hides the note background and every opponent sprite and makes them fully transparent,
 * and both colours use the same grey.
 */
using UnityEngine;

public class WinningOpponent : MonoBehaviour {

	// Assigned in prefab:
	public PackedSprite opponentNoteBg;
	public PackedSprite[] opponentSprites;

	Color _invisible = new Color(0.5f, 0.5f, 0.5f, 0f);
	Color _visible = new Color(0.5f, 0.5f, 0.5f, 1f);

	void Awake() {
		opponentNoteBg.Hide(true);
		opponentNoteBg.SetColor(_invisible);

		foreach (PackedSprite sprite in opponentSprites) {
			sprite.Hide(true);
			sprite.SetColor(_invisible);
		}
	}
}
