/*
 * Base state with empty BeginState and EndState hooks; its coroutine and transition helpers all
 * forward to stateManager, which must be assigned before any of them is called.
 */
using UnityEngine;
using System.Collections;

public class State 
{
	public StateManager stateManager;
	
	public virtual void BeginState(State previousState)
	{
		
	}
	
	public void StartCoroutine(IEnumerator routine)
	{
		this.stateManager.StartCoroutine(routine);
	}
	
	public void StopAllCoroutines()
	{
		this.stateManager.StopAllCoroutines();
	}

	public void GoToState<T>()
	{
		this.stateManager.GoToState<T>();
	}
	
	public void GoToState(State state)
	{
		this.stateManager.GoToState(state);
	}
	
	public virtual void EndState(State newState)
	{
		
	}
}
