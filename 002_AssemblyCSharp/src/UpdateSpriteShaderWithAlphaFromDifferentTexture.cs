/*
 * Swaps the sprite's material to a given shader and hands it an alpha texture plus a matrix built
 * from the mesh's UVs.
 */
using UnityEngine;

public class UpdateSpriteShaderWithAlphaFromDifferentTexture : MonoBehaviour 
{
	public Shader shaderToUse;
	public Texture2D alphaTexture;
	
	private void Start()
	{
		Initialize();
	}
	
	public void PlayAnim(string anim)
	{
		PackedSprite sprite = gameObject.GetComponent<PackedSprite>();
		if (sprite != null)
		{
			sprite.PlayAnim(anim);
			// Rerun after the animation starts so the matrix follows the mesh's current UVs.
			Initialize();
		}
	}
	
	public void Initialize()
	{
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		
		float width = meshFilter.mesh.uv[3].x - meshFilter.mesh.uv[0].x;
		float height = meshFilter.mesh.uv[0].y - meshFilter.mesh.uv[1].y;
		
		float x = meshFilter.mesh.uv[1].x;
		float y = meshFilter.mesh.uv[1].y;
		
		// For example, uv[0]=(0.25,0.75), uv[1]=(0.25,0.5) and uv[3]=(0.5,0.75) give a width and
		// height of 0.25, a scale of 4 and a translation of (0,−1).
		float scaleX = 1.0f / width;
		float scaleY = 1.0f / height;
		float transX = 1.0f - (scaleX * x);
		float transY = 1.0f - (scaleY * y);
		
		Matrix4x4 matrix = Matrix4x4.TRS(new Vector3(transX, transY, 0), Quaternion.identity, new Vector3(scaleX, scaleY, 1));
		
		Material mat = renderer.material;
		mat.shader = shaderToUse;
		mat.SetTexture("_AlphaTex", alphaTexture);
		mat.SetMatrix("_RotateMatrix", matrix);
	}
}
