using System.Collections.Generic;
using Util;

namespace Limbo {
	/// <summary>
	/// An object that goes on updating in limbo until its update returns false.
	/// </summary>
	public interface IUpdatedObjectConditional : IFreeable {
		bool update(float elapsedTime);
	}

	public interface IFinishableObject : IFreeable {
		bool isFinished();
		void finish();
	}

	public interface IFadableObject : IFreeable {
		float getAlpha();
		void setAlpha(float alpha);
	}

	/// <summary>
	/// Holds objects handed over to it that must go on updating until they are done, then frees
	/// them. An object sent in during a frame is first updated on the next update.
	/// </summary>
	public class LimboMgr : IFreeable {
		List<IUpdatedObjectConditional> updatedObjs_ = new List<IUpdatedObjectConditional>();

		public void sendUpdatedObj(IUpdatedObjectConditional obj) {
			updatedObjs_.Add(obj);
		}

		public void update(float elapsedTime) {
			foreach (IUpdatedObjectConditional obj in updatedObjs_.ToArray()) {
				if (!obj.update(elapsedTime)) {
					updatedObjs_.Remove(obj);
					obj.free();
				}
			}
		}

		public void free() {
			foreach (IUpdatedObjectConditional obj in updatedObjs_) {
				obj.free();
			}
			updatedObjs_.Clear();
		}
	}
}
