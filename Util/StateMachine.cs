using System.Collections.Generic;

namespace Util {

/// <summary>
/// A simple overridable state for use in a state machine.
/// </summary>
public class State {
	internal void callEnter() {
		enter();
	}

	protected virtual void enter() { }

	internal void callExit() {
		exit();
	}

	protected virtual void exit() { }

	internal void callResume() {
		resume();
	}

	protected virtual void resume() { }

	internal void callPause() {
		pause();
	}

	protected virtual void pause() { }
}

/// <summary>
/// A unfancy but simply stack based implimentation of a state machine, to make state
/// management easier for an object.
/// </summary>
public class StateMachine {
	private State top_;
	protected readonly List<State> states_ = new List<State>();

	public StateMachine() {
	}

	protected State getCurrentState() {
		return top_;
	}

	protected virtual void onChange() { }

	/// <summary>
	/// Clears the stack of states and replaces it with the given State
	/// </summary>
	public void setState(State state) {
		// States exit from the top of the stack down to the bottom before the new state enters.
		while (states_.Count > 0) {
			State oldState = states_.Pop();
			oldState.callExit();
		}
		states_.Add(state);
		top_ = state;
		state.callEnter();
		onChange();
	}

	public void popState() {
		// The top state exits, and the one beneath it resumes and becomes current. Popping an
		// empty stack still calls onChange, with no current state.
		if (states_.Count > 0) {
			State oldState = states_.Pop();
			oldState.callExit();
		}
		if (states_.Count > 0) {
			top_ = states_[states_.Count - 1];
			top_.callResume();
		} else {
			top_ = null;
		}
		onChange();
	}

	public void pushState(State state) {
		// The old top is paused before the new state enters, so pause always precedes enter.
		if (states_.Count > 0) {
			top_.callPause();
		}
		states_.Add(state);
		top_ = state;
		top_.callEnter();
		onChange();
	}
}

} // end of namespace
