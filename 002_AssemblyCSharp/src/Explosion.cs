/*
 * Plays a one-shot explosion. Awake hides its sprites. Explode moves the object to the given
 * position, emits one particle, and scales and plays the "Explosion" animation on the main sprite
 * and the optional second sprite, then schedules the object's own destruction. While updateYDepth
 * is set, Update re-applies an above-ground scene depth every frame, measured from
 * yDepthCalculationPoint when one is assigned.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
	public PackedSprite sprite;
	public PackedSprite secondSprite;
	public ParticleSystem explosionParticleSystem;
	public Transform yDepthCalculationPoint;
	public bool updateYDepth = true;

	private void Awake()
	{
		sprite.Hide(true);

		if (secondSprite)
		{
			secondSprite.Hide(true);
		}
	}

	public void Explode() {
		Explode (transform.position);
	}

	private void Update()
	{
		if (updateYDepth)
		{
			if (yDepthCalculationPoint)
			{
				SceneDepths.SetSceneDepth(transform, SceneDepth.AboveGround, yDepthCalculationPoint.position);
			}
			else
			{
				SceneDepths.SetSceneDepth(transform, SceneDepth.AboveGround);
			}
		}
	}

	public void Explode(Vector3 firePosition)
	{
		Explode(firePosition, 1f);
	}

	public void Explode(Vector3 firePosition, float spriteScale)
	{
		if (explosionParticleSystem)
		{
			explosionParticleSystem.Emit(1);
		}

		transform.position = firePosition;

		if (secondSprite)
		{
			secondSprite.transform.position = new Vector3(secondSprite.transform.position.x, secondSprite.transform.position.y, secondSprite.transform.position.z);
		}

		ExplodeSprite(sprite, spriteScale);

		if (secondSprite)
		{
			ExplodeSprite(secondSprite, spriteScale);
		}

		// Destruction waits one second past the main sprite's animation length, so a 0.6 s
		// animation removes the object 1.6 s after Explode.
		InvokeUtility.RunActionDelayed(delegate { InstantiateUtility.Destroy(gameObject); }, sprite.GetAnim("Explosion").GetLength() + 1f, this);
	}

	private void ExplodeSprite(PackedSprite ps, float spriteScale)
	{
		ps.transform.localScale = new Vector3(spriteScale, spriteScale, spriteScale);
		ps.Hide(false);
		ps.PlayAnim("Explosion");
	}
}
