using UnityEngine;

/// <summary>
/// Places its transform at a point of the screen (a corner, an edge's middle or the centre) plus an
/// offset, using the screen size in world units from IglooSceneManager. The screen is centred on
/// the main camera; with the Z up direction (the camera looking down y) x is horizontal and z
/// vertical, and y, the depth, is kept. With Y up, y is vertical and z is kept.
/// </summary>
public class ScreenAnchor : MonoBehaviour
{
	public ScreenAnchorPosition anchorPosition = ScreenAnchorPosition.MiddleCenter;
	public ScreenAnchorUpDirection upDirection = ScreenAnchorUpDirection.Z;
	public Vector3 offset;

	public void AnchorTransform()
	{
		// The enum counts row by row, three to a row, so the column gives -1, 0 or 1 half widths
		// from the centre and the row 1, 0 or -1 half heights.
		float x = ((int)anchorPosition % 3 - 1) * IglooSceneManager.Current.GetScreenWorldWidth() * 0.5f;
		float up = (1 - (int)anchorPosition / 3) * IglooSceneManager.Current.GetScreenWorldHeight() * 0.5f;

		Vector3 center = IglooSceneManager.Current.mainCamera.transform.position;
		Vector3 position = transform.position;

		if (upDirection == ScreenAnchorUpDirection.Z)
		{
			position = new Vector3(center.x + x, position.y, center.z + up);
		}
		else
		{
			position = new Vector3(center.x + x, center.y + up, position.z);
		}

		transform.position = position + offset;
	}
}
