/*
 * Keeps one state object per concrete type and switches between them by instance or by type. On
 * each switch it calls EndState on the old state and BeginState on the new one, then raises
 * StateChanged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StateManager : MonoBehaviour {
	public State currentState;
	/// <summary>
	/// Keyed by each state's runtime type, so GoToState&lt;T&gt; needs the exact type and throws
	/// for a type that was never registered.
	/// </summary>
	private Dictionary<Type, State> _states = new Dictionary<Type, State>();

	public event Action<State> StateChanged;

	public string __DEBUG_current_state = String.Empty;

	/// <summary>
	/// This method instantiates and adds a state based on a State Machine,
	/// with the state manager as the child of the owner object.
	/// </summary>
	public static StateManager Create(MonoBehaviour owner, bool setFirstState, params State[] states) {
		var manager = new GameObject("StateManager").AddComponent<StateManager>();
		manager.transform.parent = owner.transform;

		foreach (var state in states) {
			// Two states of the same type throw here, because the dictionary rejects duplicate
			// keys.
			manager._states.Add(state.GetType(), state);
			state.stateManager = manager;
		}
		
		if( setFirstState == true )
		    manager.GoToState( states[0] );
		
		return manager;
	}

	public void GoToState<T>() {
		GoToState(_states[typeof(T)]);
	}

	/// <summary>
	/// The delayed switch is dropped if any state change happens first, because GoToState stops all
	/// coroutines.
	/// </summary>
	public void GoToState<T>(float delay) {
		StartCoroutine(GoToStateCR(typeof(T), delay));
	}

	private System.Collections.IEnumerator GoToStateCR(System.Type type, float delay) {
		yield return new WaitForSeconds( delay );
		
		GoToState( _states[type] );
	}

	public void GoToState(State state) {
		// Switching to the current state does nothing, so no end or begin calls are repeated.
		if (state != currentState) {
			var previousState = currentState;
			var newState = state;
			if (previousState != null)
				previousState.EndState(newState);
			StopAllCoroutines();
			currentState = newState;
			__DEBUG_current_state = currentState.ToString();
			newState.BeginState(previousState);
			if (StateChanged != null)
				StateChanged(newState);
		}
	}

	public bool IsInState<T>() {
		if (currentState.GetType() == typeof(T))
			return true;
		return false;
	}
}
