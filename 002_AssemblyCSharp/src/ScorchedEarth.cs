/*
 * Shows a scorch mark at a given position. It plays an in animation, holds for a set time, plays
 * an out animation and then destroys its own object.
 */
using UnityEngine;
using System.Collections;

public class ScorchedEarth : MonoBehaviour
{
    public PackedSprite sprite;

    void Awake()
    {
        sprite.Hide(true);
    }

    public void Scorch(Vector3 firePosition, float holdTime)
    {
        transform.position = firePosition;
        StartCoroutine(Scorching(holdTime));
    }

	IEnumerator Scorching(float holdTime)
    {
		sprite.Hide(false);

		// Each wait uses its clip's own length, so the total lifetime is the in length plus
		// holdTime plus the out length.
		float animationLength = sprite.GetAnim("ScorchIn").GetLength();
		sprite.PlayAnim("ScorchIn");

		yield return new WaitForSeconds(animationLength);

		sprite.PlayAnim("ScorchHold");

		yield return new WaitForSeconds(holdTime);

		animationLength = sprite.GetAnim("ScorchOut").GetLength();
		sprite.PlayAnim("ScorchOut");

		yield return new WaitForSeconds(animationLength);

		sprite.Hide(true);
		InstantiateUtility.Destroy(gameObject);
    }
}
