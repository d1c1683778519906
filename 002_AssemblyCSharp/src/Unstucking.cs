/*
 * Offensive state that moves the unit toward a random point level with its home base, then after
 * two seconds returns to whatever state it came from.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Unstucking : OffensiveUnitState
{
	private State _resumeToState;
	
	public Unstucking( LivingUnit unit ) : base( unit )
	{
	}
	

	Vector3 GetRandomBackPosition() {
		// x comes from the home base centre, y keeps the unit's own height, and z is random
		// between -5 and 5.
		return new Vector3 {
			x = unit.ownedByPlayer.homeBase.GetCenterPosition().x,
			y = unit.GetCenterPosition().y,
			z = UnityEngine.Random.Range(-5f,5f)
		};
	}
	
	public override void BeginState(State previousState)
	{
		// The previous state is stored so the coroutine can return to it; the reference is cleared
		// after the return.
		_resumeToState = previousState;
		unit.MoveToPosition( GetRandomBackPosition() );		
		StartCoroutine(ResumePreviousStateCR());
	}
	
	IEnumerator ResumePreviousStateCR() {
		
		yield return new WaitForSeconds(2.0f);
		stateManager.GoToState(_resumeToState);
		_resumeToState = null;
	}
	
	public override void EndState(State newState)
	{
	}
	
}
