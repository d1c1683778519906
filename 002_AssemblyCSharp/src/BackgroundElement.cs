/*
 * Sets a background sprite's depth through SceneDepths at the ground layer, using its position
 * shifted on z by half the sprite height and an adjustable offset. Start applies this once, and a
 * gizmo shows the same point in the editor.
 */
using UnityEngine;

public class BackgroundElement : MonoBehaviour {

	private Transform _spriteTransform;
	private PackedSprite _sprite;
	public float positionForDepthCalculationOffset;
	
	void Awake () {
		_spriteTransform = transform;
		_sprite = gameObject.GetComponent<PackedSprite>();
	}

	void Start () {
		UpdateDepthPosition();
	}
	
	private void UpdateDepthPosition() {
		Vector3 position = this._spriteTransform.position;
		// Example: z 10, sprite height 4 and offset 0.5 give 10 - 2 + 0.5 = 8.5.
		position.z += -(this._sprite.height * 0.5f) + this.positionForDepthCalculationOffset;
		SceneDepths.SetSceneDepth(this._spriteTransform, SceneDepth.OnGround, position);
	}
	
	/// <summary>
	/// Transform and sprite are fetched again here because the editor calls this even when Awake
	/// has not run.
	/// </summary>
	private void OnDrawGizmos()
	{
		// Debug pivot
		this._spriteTransform = transform;
		this._sprite = gameObject.GetComponent<PackedSprite>();
		Vector3 position = this._spriteTransform.position;
		position.z += -(this._sprite.height * 0.5f) + this.positionForDepthCalculationOffset;
		
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(position, 0.1f);
	}
}
