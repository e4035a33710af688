/*
 * Runs one global state machine: init stores the constants, keeps the screen awake, sets the frame
 * rate and then runs the registered callbacks; start enters the first state; each update runs the
 * current state's logic and then draws it. When a state switches during update, the onChange
 * override sets a flag, and each newly entered state gets a zero-time logic pass. Graphics are
 * drawn only for the state that is current at the end.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Util;

namespace Glitch {
	public class Engine : StateMachine {
		public static readonly Engine Instance = new Engine();

		EngineState firstState_;
		/// <summary>
		/// Set by onChange and cleared inside update's loop, it tells update that the current state
		/// was replaced.
		/// </summary>
		bool changedState_ = false;
		bool initialized_ = false;
		List<Action> initCallbacks_ = new List<Action>();

		private Engine() {
			// Hide constructor
		}

		protected override void onChange() {
			changedState_ = true;
		}

		/// <summary>
		/// Register callbacks before init, which runs the list once in the order they were added.
		/// </summary>
		public void registerInitCallback(Action callback) {
			initCallbacks_.Add(callback);
		}

		public void init(EngineConstants constants) {
			initialized_ = true;

			EngineConstants.SetEngineConstants(constants);

			UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
			UnityEngine.Application.targetFrameRate = EngineConstants.Instance.TARGET_FRAMERATE;

			foreach (Action a in initCallbacks_) {
				a();
			}
		}

		public void start(EngineState firstState) {
			Debug.Assert(initialized_, "Must start engine before calling update");

			firstState_ = firstState;
			setState(firstState);
			// A zero-time update runs the first state's logic and draws it before any real frame
			// time passes.
			update(0.0f);
		}

		public void update(float elapsedTime) {
			Debug.Assert(initialized_, "Must init engine before calling update");
			Debug.Assert(firstState_ != null, "Must start engine before calling update");

			var state = (EngineState)getCurrentState();
			state.callUpdate(elapsedTime);

			// Chained switches settle within one call: if A switches to B and B switches to C,
			// then B and C each get a zero-time pass.
			while (changedState_) {
				changedState_ = false;
				state = (EngineState)getCurrentState();
				state.callUpdate(0.0f);
			}

			// Graphics get the real elapsed time, even when the logic of the final state only ran
			// with zero.
			state = (EngineState)getCurrentState();
			state.callUpdateGraphics(elapsedTime);
		}
	}

	public class EngineState : State {
		public EngineState() : base() {
			// No Additional Logic required
		}

		internal void callUpdate(float elapsedTime) {
			update(elapsedTime);
		}

		internal void callUpdateGraphics(float elapsedTime) {
			updateGraphics(elapsedTime);
		}

		protected virtual void update(float elapsedTime) {
			// Nothing
		}

		protected virtual void updateGraphics(float elapsedTime) {
			// Nothing
		}
	}
}
