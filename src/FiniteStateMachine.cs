using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Base of the game's state machines over an enum of states. For a state S the subclass may
/// declare parameterless methods S_Start (on entry), S_Update (every frame while the component is
/// enabled) and S_End (on exit), public or not; missing ones are skipped.
/// </summary>
public class FiniteStateMachine<T> : MonoBehaviour where T : struct
{
	class StateHandlers
	{
		public Action start;
		public Action update;
		public Action end;
	}

	private Dictionary<T, StateHandlers> _handlers = new Dictionary<T, StateHandlers>();
	private T _currentState;
	// False until the first assignment, so entering the enum's first value still runs its _Start.
	private bool _hasState = false;

	/// <summary>
	/// Assigning runs the transition at once: the old state's _End, then the new state's _Start.
	/// A handler may assign again; that inner transition completes before the handler goes on.
	/// </summary>
	public T currentState
	{
		get { return _currentState; }
		set
		{
			if (_hasState)
			{
				Call(GetHandlers(_currentState).end);
			}
			_currentState = value;
			_hasState = true;
			Call(GetHandlers(value).start);
		}
	}

	/// <summary>
	/// Handlers are looked up when a state is first used, so assignments made before Start (for
	/// example while the component is disabled) work as well.
	/// </summary>
	protected virtual void Start()
	{
	}

	protected void Update()
	{
		if (_hasState)
		{
			Call(GetHandlers(_currentState).update);
		}
	}

	StateHandlers GetHandlers(T state)
	{
		StateHandlers handlers;
		if (!_handlers.TryGetValue(state, out handlers))
		{
			string stateName = state.ToString();
			handlers = new StateHandlers();
			handlers.start = FindHandler(stateName + "_Start");
			handlers.update = FindHandler(stateName + "_Update");
			handlers.end = FindHandler(stateName + "_End");
			_handlers[state] = handlers;
		}
		return handlers;
	}

	Action FindHandler(string methodName)
	{
		MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
		if (method == null || method.ReturnType != typeof(void))
		{
			return null;
		}
		return (Action)Delegate.CreateDelegate(typeof(Action), this, method);
	}

	static void Call(Action handler)
	{
		if (handler != null)
		{
			handler();
		}
	}
}
