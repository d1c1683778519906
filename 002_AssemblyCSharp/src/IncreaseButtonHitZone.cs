/*
 * One second after Start, multiplies each axis of the button's BoxCollider by
 * _sizeIncreasePercentage, so a 1 by 1 by 1 collider becomes 3.15 on each side; without a
 * UIActionBtn or BoxCollider nothing changes.
 */
using UnityEngine;

public class IncreaseButtonHitZone : MonoBehaviour {
 
    private UIActionBtn _actionBtn;

	private float _sizeIncreasePercentage = 3.15f;

    private void Awake()
    {
        _actionBtn = gameObject.GetComponent<UIActionBtn>();
	}

    // Use this for initialization
    void Start() {
		InvokeUtility.RunActionDelayed(() => 
         {
            if (_actionBtn != null)
			{


                BoxCollider bc = _actionBtn.GetComponent<BoxCollider>();
                if (bc != null)
				{
                    Vector3 oldBCSize = bc.size;
                    bc.size = new Vector3(oldBCSize.x * _sizeIncreasePercentage, 
                                          oldBCSize.y * _sizeIncreasePercentage, 
                                          oldBCSize.z * _sizeIncreasePercentage);
				}

			}
		}, 1, this);
		                

	}
	

}
