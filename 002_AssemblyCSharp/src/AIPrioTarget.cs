/*
 * Reports whether an assigned priority target has been killed; without a target it reports false.
 */
using UnityEngine;

public class AIPrioTarget : MonoBehaviour {

    public UnitBase prioTarget;

    public bool IsPrioTargetDefeated()
    {
		if (prioTarget != null && prioTarget.IsKilled == true)
		{
			return true;
		}
		return false;        		    
    }
}
