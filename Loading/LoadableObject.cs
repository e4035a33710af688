/*
 * Wraps one inner Loadable under a parameter name and forwards loading, value reads, default
 * checks, updates and GUI drawing to it. CreateInstance picks the inner implementation from the
 * type argument. Methods that take another Loadable cast it to LoadableObject and pass on its
 * inner loadable. JSON stores the name under "N" and the inner loadable under "L", and FromJson
 * and IterativeFromJson read those same keys back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Util;
using Math;

namespace Loading {
	public class LoadableObject : Loadable {
		/// <summary>
		/// Debug.Assert only checks in debug builds, so in a release build a type failing the check
		/// still reaches LoadableObjectBase.
		/// </summary>
		public static LoadableObject CreateInstance<T>(string loadParamName, Action<object,T> loadCallback) {
			LoadableObject lo = new LoadableObject();

			lo.name_ = loadParamName;

			Type t = typeof(T);

			if (LoadableUtil.IsLoadableSubclassedObject(t)) {
				lo.loadable_ = LoadableObjectSuperclass.CreateInstance<T>(loadParamName, loadCallback);
			}
			else {
				Debug.Assert(LoadableUtil.IsLoadableObject(t), "Can't create LoadableObject typed with "+typeof(T).FullName+" as it is missing a GetLoadableParams static function");

				lo.loadable_ = LoadableObjectBase.CreateInstance<T>(loadParamName, loadCallback);
			}

			return lo;
		}

		/// <summary>
		/// The base name is empty; the parameter name is kept in name_, which CreateInstance or
		/// FromJson sets.
		/// </summary>
		public LoadableObject() : base ("") {
		}

		/// <summary>
		/// If assetLoadable is not a LoadableObject, the cast throws InvalidCastException.
		/// </summary>
		override public void load(object target, Loadable assetLoadable) {
			LoadableObject lo = (LoadableObject)assetLoadable;

			loadable_.load(target, lo.loadable_);
		}

		override public IEnumerable<VoidType> iterativeLoad(object target, Loadable assetLoadable) {
			LoadableObject lo = (LoadableObject)assetLoadable;

			foreach (VoidType vt in loadable_.iterativeLoad(target, lo.loadable_))
				yield return vt;
		}

		override public object getValue() {
			return loadable_.getValue();
		}

		override public IEnumerable<object> iterativeGetValue() {
			foreach (object o in loadable_.iterativeGetValue())
				yield return o;
		}

		override public bool isDefault(Loadable defaultLoadable) {
			LoadableObject defaultLo = (LoadableObject)defaultLoadable;

			return loadable_.isDefault(defaultLo.loadable_);
		}

		override protected bool doIsSameType(Loadable other) {
			// When other is not a LoadableObject, otherLo is null and the next line throws.
			LoadableObject otherLo = other as LoadableObject;

			return loadable_.isSameType(otherLo.loadable_);
		}

		override public void updateLoadable() {
			loadable_.updateLoadable();
		}

		override public IEnumerable<VoidType> iterativeUpdateLoadables() {
			return loadable_.iterativeUpdateLoadables();
		}

		override protected void doOnGUI() {
			loadable_.OnGUI();
		}

		override protected JsonNode doToJson() {
			JsonNode jsonObj = Json.Create();

			jsonObj["N"] = name_;

			jsonObj["L"] = loadable_.toJson();

			return jsonObj;
		}

		/// <summary>
		/// Same layout as doToJson(), but the inner loadable is written relative to the default's
		/// inner loadable.
		/// </summary>
		override protected JsonNode doToJson(Loadable defaultLoadable) {
			LoadableObject defaultLo = (LoadableObject)defaultLoadable;

			JsonNode jsonObj = Json.Create();

			jsonObj["N"] = name_;

			jsonObj["L"] = loadable_.toJson(defaultLo.loadable_);

			return jsonObj;
		}

		public static Loadable FromJson(JsonNode data, bool loadForEditor) {
			LoadableObject lo = new LoadableObject();

			lo.name_ = data["N"];
			lo.loadable_ = Loadable.FromJson(data["L"], loadForEditor);

			return lo;
		}

		/// <summary>
		/// Null items from the inner iteration pass through as progress steps. The last non-null
		/// item becomes the wrapped loadable, and the finished object is yielded last.
		/// </summary>
		public static IEnumerable<Loadable> IterativeFromJson(JsonNode data, bool loadForEditor) {
			LoadableObject lo = new LoadableObject();

			lo.name_ = data["N"];
			lo.loadable_ = null;

			foreach (Loadable l in Loadable.IterativeFromJson(data["L"], loadForEditor)) {
				if (l == null) {
					yield return null;

					continue;
				}

				lo.loadable_ = l;
			}

			yield return lo;
		}

		/// <summary>
		/// Every override forwards to this inner loadable.
		/// </summary>
		Loadable loadable_;
	}
}
