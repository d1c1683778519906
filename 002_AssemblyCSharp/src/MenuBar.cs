/*
 * Lays out a menu bar's action buttons along local z and moves their shared offset parent. The
 * spacing, scale and offset depend on the virtual screen type and on whether all unit slots are
 * used. UpdateAllButtonStates is an empty virtual hook for subclasses, which also inherit the
 * color fields.
 */
using UnityEngine;

using Messages;

public class MenuBar : MonoBehaviour 
{
	public Transform buttonOffsetsTransform;

	public Transform[] buttonPositions;

	protected Color _invisible = new Color(1, 1, 1, 0);
	protected Color _visible = new Color(0.5f, 0.5f, 0.5f, 1);
	protected Color _semiVisible = new Color(1, 1, 1, 0.7f);
	protected Color _availableColor = new Color(0.5f, 0.8f, 1f, 1);
	protected Color _disabledColor = new Color(1, 1, 1, 0.5f);
	
	public virtual void UpdateAllButtonStates()
	{	
	}
	
	/// <summary>
	/// The button at the last index sits at z 0, and each earlier one is placed further negative by
	/// the separation. For example, with all slots used on the three listed screens, four buttons
	/// land at 0, -1.7, -3.4 and -5.1 at scale 0.975, and the offset parent moves to z -0.6.
	/// </summary>
	public void UpdateActionButtonPositionsAndScale(bool usedAllUnitSlots)
	{
		float zPosition = 0;
		float zSeperation = 2;
		float buttonScale = 1;
		float zOffset = 0;
		
		if(usedAllUnitSlots)
		{
			if(MelneVelManager.GetUsedVirtualScreenType() == VirtualScreenType.Web_954x600_HDPI 
			|| MelneVelManager.GetUsedVirtualScreenType() == VirtualScreenType.Web_1024x768_HDPI2
			|| MelneVelManager.GetUsedVirtualScreenType() == VirtualScreenType.IPad)
			{	
				zSeperation = 1.7f;
				buttonScale = 0.975f;
				zOffset = -0.6f;
			}
			else if(MelneVelManager.GetUsedVirtualScreenType() == VirtualScreenType.Web_1280x720_720P) 
			{
				// leave at defaults
			}
		}
		else
		{
			if(MelneVelManager.GetUsedVirtualScreenType() == VirtualScreenType.Web_954x600_HDPI 
			|| MelneVelManager.GetUsedVirtualScreenType() == VirtualScreenType.Web_1024x768_HDPI2
			|| MelneVelManager.GetUsedVirtualScreenType() == VirtualScreenType.IPad)
			{	
				zOffset = -0.85f;
			}
		}
		
		for(int i = buttonPositions.Length - 1; i >= 0; i--)
		{
			Vector3 tempPos = buttonPositions[i].transform.localPosition;
			tempPos.z = zPosition; 
			zPosition -= zSeperation;
			buttonPositions[i].transform.localPosition = tempPos;
			buttonPositions[i].transform.localScale = Vector3.one * buttonScale;
		}
		
		Vector3 tempOffsetPos = buttonOffsetsTransform.transform.localPosition;
		tempOffsetPos.z = zOffset;
		buttonOffsetsTransform.transform.localPosition = tempOffsetPos;
	}
}
