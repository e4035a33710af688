/*
 * Builds a value of a reflected type from a list of child loadables, one per parameter of that
 * type, and hands it to a typed callback. It also keeps that list aligned when the type's
 * parameters change, draws the children in an editor GUI, and saves or restores them as JSON. The
 * generic helpers are bound to the runtime type by reflection, so each public entry point resolves
 * a MethodInfo, calls MakeGenericMethod and invokes it. The iterative variants do the same work in
 * steps: they yield null while in progress and yield the finished result as the first non-null
 * item.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using Util;

namespace Loading {
    // Loadable object
    class LoadableObjectBase : Loadable {
        /// <summary>
        /// Expanded state of this object's editor foldout. CreateInstance sets it to true; FromJson
        /// restores it only when loading for the editor and otherwise leaves it false.
        /// </summary>
        private bool foldout_;
        /// <summary>
        /// Full type name of the value. It is what gets serialized, and it is used to resolve the
        /// generic type argument when valueType_ may not be set.
        /// </summary>
        private string typeAsString_;
        /// <summary>
        /// Resolved type. FromJson does not set it, so isDefault and the update methods resolve it
        /// lazily from typeAsString_ first.
        /// </summary>
        private Type valueType_;
        /// <summary>
        /// Child loadables, index-aligned with the cached loadable parameters of the value type.
        /// getValueHelper pairs the two lists by position.
        /// </summary>
        private List<Loadable> loadables_;
        /// <summary>
        /// Stored untyped as an Action&lt;object,T&gt;. The helpers cast it back once T is known.
        /// </summary>
        private object loadCallback_;

        // static constructors
        public static LoadableObjectBase CreateInstance<T>(
                string loadParamName, Action<object,T> loadCallback) {
            // The parameter list is taken from the cached or the uncached source, depending on
            // LoadableUtil.IsGettingCachedParams at call time.
            var loadable = new LoadableObjectBase();
            loadable.name_ = loadParamName;
            loadable.valueType_ = typeof(T);
            loadable.typeAsString_ = loadable.valueType_.FullName;
            loadable.foldout_ = true;
            loadable.loadCallback_ = loadCallback;
            if (LoadableUtil.IsGettingCachedParams) { 
                loadable.loadables_ = LoadableUtil.GetCachedLoadableParams(
                        loadable.valueType_);
            } else {
                loadable.loadables_ = LoadableUtil.GetLoadableParams(
                        loadable.valueType_);
            }
            return loadable;
        }

        /// <summary>
        /// Name starts empty. The factory methods fill in name_ and the other fields afterwards.
        /// </summary>
        public LoadableObjectBase() : base("") {}

        // overrides for Loadable
        public override void load(object target, Loadable valueLoadable) {
            // `this` supplies the callback and valueLoadable supplies the data. The lookup asks
            // for a loadHelper whose second parameter is this runtime type, then closes it over
            // valueType_.
            var superLoadable = (LoadableObjectBase)valueLoadable;
            MethodInfo method = ReflectionUtil.GetAnyMethod(GetType(),
                    "loadHelper", typeof(object), GetType());
            MethodInfo loadHelper = method.MakeGenericMethod(valueType_);
            ReflectionUtil.Invoke(loadHelper, this, target, superLoadable);
        }

        // helper method for load(). called via reflection because load() 
        // knows the type as runtime but loadHelper knows it at compile-time.
        public void loadHelper<T>(object target, LoadableObjectBase valueLoadable) {
            // Builds the value from the other loadable's children, then passes it to this
            // loadable's callback together with the target.
            var value = (T)valueLoadable.getValue();
            var callback = loadCallback_ as Action<object,T>;
            callback(target, value);
        }

        /// <summary>
        /// Uses typeAsString_ rather than valueType_ for the type argument, so it works on
        /// instances built by FromJson. Every step of the helper is forwarded unchanged.
        /// </summary>
        public override IEnumerable<VoidType> iterativeLoad(object target, Loadable valueLoadable) {
            var superLoadable = (LoadableObjectBase)valueLoadable;
            var iterativeLoadHelperMethod = ReflectionUtil.GetAnyMethod(
                    GetType(), "iterativeLoadHelper");
            var iterativeLoadHelper = iterativeLoadHelperMethod.MakeGenericMethod(ReflectionUtil.GetTypeFromFullName(typeAsString_));
            var iterativeLoadHelperEnum = ((IEnumerable<VoidType>)ReflectionUtil.Invoke(iterativeLoadHelper, this, target, superLoadable)).GetEnumerator();
            //运行
            while(iterativeLoadHelperEnum.MoveNext()) {
                yield return iterativeLoadHelperEnum.Current;
            }
            yield break;
        }
        
        
        // helper method for iterativeLoad().
        public IEnumerable<VoidType> iterativeLoadHelper<T>(object target, LoadableObjectBase valueLoadable) {
            // If the value enumeration never yields a non-null item, the callback receives
            // default(T).
            T value = default(T);
            var iterativeGetValueEnum = valueLoadable.iterativeGetValue().GetEnumerator();
            while(iterativeGetValueEnum.MoveNext()) {
                var res = iterativeGetValueEnum.Current;
                if (res != null) {
                    value = (T) res;
                    break;
                }
                yield return null;
            }
            // One extra step is yielded before the callback runs, so even an immediate value costs
            // the caller one step.
            yield return null;
            //调用！
            var callback = loadCallback_ as Action<object,T>;
            callback(target, value);
            yield break;
        }

        /// <summary>
        /// The result is the boxed object built by getValueHelper for the type named in
        /// typeAsString_.
        /// </summary>
        public override object getValue() {
            // 在这里使用反射有点微妙，我们使用运行时类型的方法表，然后我们创建一个靴子
            // 泛型类型等于运行时类型的方法，最后调用该泛型方法的静态版本
            // MethodInfo.MakeGenericMethod类似于配合循环使用的分配。当类加载时创建它会更好。
            // 因为编译时LoadableMapBase和LoadableObjectBase将类型擦除为object，所以无法静态创建它。

            MethodInfo method = ReflectionUtil.GetAnyMethod(GetType(), "getValueHelper");
            MethodInfo getValueHelper = method.MakeGenericMethod(
                    ReflectionUtil.GetTypeFromFullName(typeAsString_));
            return ReflectionUtil.Invoke(getValueHelper, this);
        }

        /// <summary>
        /// The cached parameters of T act as setters, and this object's children hold the stored
        /// values. Each setter's load writes its child's value into the shared box.
        /// </summary>
        public object getValueHelper<T>() {
            // Boxed once, so the children write a struct's fields into the value returned.
            object value = ReflectionUtil.CreateDefault<T>();
            var loadables = LoadableUtil.GetCachedLoadableParams(typeof(T));
            // updateLoadables()将loadables列表与valueType_匹配。如果不是这样的话，在这里会出现故障(例如，Debug.Assert会触发)。
            Debug.Assert(loadables.Count == loadables_.Count, 
                    "initOrUpdateLoadables didn't work well if this isn't true");
            // Pairing is by index only, so both lists must share order and count. Debug.Assert
            // checks only the count, and only in debug builds.
            for (int i = 0, n = loadables.Count; i < n; ++i) {
                var subValueLoadable = loadables[i];
                var subKeyLoadable = loadables_[i];
                subValueLoadable.load(value, subKeyLoadable);
            }
            return value;
        }

        public override IEnumerable<object> iterativeGetValue() {
            // 在这里使用反射有点微妙，我们使用运行时类型的方法表，然后我们创建一个靴子
            // 泛型类型等于运行时类型的方法，最后调用该泛型方法的静态版本。
            // MethodInfo.MakeGenericMethod类似于配合循环使用的分配。当类加载时创建它会更好
            // 因为编译时LoadableMapBase和LoadableObjectBase将类型擦除为object，所以无法静态创建它。

            MethodInfo method = ReflectionUtil.GetAnyMethod(GetType(), "iterativeGetValueHelper");
            MethodInfo iterativeGetValueHelper = method.MakeGenericMethod(
                    ReflectionUtil.GetTypeFromFullName(typeAsString_));
            // Each step of the helper is re-yielded, so the caller sees the same nulls and the
            // same final value.
            var loadCoroutine = ((IEnumerable<object>)ReflectionUtil.Invoke(iterativeGetValueHelper, this)).GetEnumerator();
            while(loadCoroutine.MoveNext()) {
                yield return loadCoroutine.Current;
            }
        }

        /// <summary>
        /// Consumers such as iterativeLoadHelper take the first non-null item as the result. Every
        /// intermediate yield is therefore null, and the box itself is yielded only at the end.
        /// </summary>
        public IEnumerable<object> iterativeGetValueHelper<T>() {
            object value = ReflectionUtil.CreateDefault<T>();
            yield return null;
            var loadables = LoadableUtil.GetCachedLoadableParams(typeof(T));
            yield return null;
            // updateLoadables()将loadables列表与valueType_匹配。如果不是这样的话，在这里会出现故障(例如，Debug.Assert会触发)。
            Debug.Assert(loadables.Count == loadables_.Count, 
                    "initOrUpdateLoadables didn't work well if this isn't true");
            // Each child's iterativeLoad runs to completion before the next child starts. Every
            // step costs one null yield, so the field order of the type is preserved.
            for (int i = 0, n = loadables.Count; i < n; ++i) {
                var subValueLoadable = loadables[i];
                var subKeyLoadable = loadables_[i];
                var iterativeLoadCo = subValueLoadable.iterativeLoad(value, subKeyLoadable).GetEnumerator();
                //运行协程
                while(iterativeLoadCo.MoveNext()) {
                    yield return null;
                }
            }
            // The box is yielded only after every child has written into it.
            yield return value;
        }

        /// <summary>
        /// Children are compared by position only.
        /// </summary>
        public override bool isDefault(Loadable defaultLoadable) {
            if (valueType_ == null) {
                valueType_ = ReflectionUtil.GetTypeFromFullName(typeAsString_);
            }
            var superDefaultLoadable = (LoadableObjectBase)defaultLoadable;
            int n = loadables_.Count;
            // The count check in the loop condition stops the comparison when the lists differ in
            // length. For example, with 3 children against 2, no child is compared.
            for (int i = 0; n == superDefaultLoadable.loadables_.Count && i < n; ++i) {
                var loadable = loadables_[i];
                var defaultChild = superDefaultLoadable.loadables_[i];
                if (!loadable.isDefault(defaultChild)) {
                    return false;
                }
            }
            // True only when the counts match and no child reported a difference. Unequal counts
            // return false.
            return n == superDefaultLoadable.loadables_.Count;
        }

        /// <summary>
        /// Two object loadables count as the same type exactly when their stored full type names
        /// are equal strings.
        /// </summary>
        protected override bool doIsSameType(Loadable other) {
            var super = other as LoadableObjectBase;
            return super.typeAsString_ == typeAsString_;
        }

        public override void updateLoadable() {
            if (valueType_ == null) {
                valueType_ = ReflectionUtil.GetTypeFromFullName(typeAsString_);
            }
            // 获取运行时类型的“加载器”，以便了解类型的属性
            var newLoadables = (LoadableUtil.IsGettingCachedParams ?
                    LoadableUtil.GetCachedLoadableParams(valueType_) // get cached loadable from cached Util
                    : LoadableUtil.GetLoadableParams(valueType_));
            // Rebuilds the children to follow the current parameter list, keeping old children
            // whose name and type still match so their stored values survive. For example, with
            // old [a:int, b:string] and new [b:string, c:float], the result is [old b, new c], and
            // a is dropped.
            for (int count = newLoadables.Count, j = 0; j < count; ++j) {
                Loadable newParam = newLoadables[j];
                for (int n = loadables_.Count, k = 0; k < n; ++k) {
                    Loadable oldParam = loadables_[k];
                    // 选取参数名相同的参数
                    if (oldParam != null && oldParam.name_ == newParam.name_) {
                        //检查负载是否为相同类型，否则将操纵覆盖领域描述项类型
                        if (oldParam.isSameType(newParam)) {
                            // The kept child is updated recursively before it replaces the fresh
                            // entry, so nested object types are realigned too.
                            oldParam.updateLoadable();
                            newLoadables[j] = oldParam;
                            loadables_.RemoveAt(k);
                        }
                        // The search stops at the first child with the same name even when its
                        // type differs. In that case the fresh parameter stays and the old child
                        // is discarded when the list is replaced.
                        break;
                    }
                }
            }
            // Old children never matched by name are lost here. The order now follows the new
            // parameter list.
            loadables_ = newLoadables;
        }

        /// <summary>
        /// Same matching as updateLoadable. The nested update of a kept child is driven step by
        /// step, with one null yield per step.
        /// </summary>
        public override IEnumerable<VoidType> iterativeUpdateLoadables() {
            if (valueType_ == null) {
                valueType_ = ReflectionUtil.GetTypeFromFullName(typeAsString_);
            }
            // 获取运行时类型的“加载器”，以便了解类型的属性
            var newLoadables = (LoadableUtil.IsGettingCachedParams ?
                    LoadableUtil.GetCachedLoadableParams(valueType_) // get cached loadable from cached Util
                    : LoadableUtil.GetLoadableParams(valueType_));
            for (int count = newLoadables.Count, j = 0; j < count; ++j) {
                Loadable newParam = newLoadables[j];
                for (int n = loadables_.Count, k = 0; k < n; ++k) {
                    Loadable oldParam = loadables_[k];
                    // -选取参数名相同的参数
                    if (oldParam != null && oldParam.name_ == newParam.name_) {
                        //检查负载是否为相同类型，否则将操纵覆盖领域描述项类型
                        if (oldParam.isSameType(newParam)) {
                            // The kept child finishes its own update before it is placed into the
                            // new list and removed from the old one.
                            var coro = oldParam.iterativeUpdateLoadables().GetEnumerator();
                            
                            //运行携程
                            while(coro.MoveNext()) {
                                yield return null;
                            }
                            
                            newLoadables[j] = oldParam;
                            loadables_.RemoveAt(k);
                        }
                        break;
                    }
                }
            }
            loadables_ = newLoadables;
        }
        
        /// <summary>
        /// Without a name there is no foldout header, so the children are drawn at the current
        /// indent.
        /// </summary>
        protected override void doOnGUI() {
            if (name_ != null && name_ != "") {
                foldout_ = EditorUtilWrapper.Foldout(foldout_, name_);// 如果名称存在，展示在GUI上
                if (foldout_) {
                    EditorUtilWrapper.IncrementIndent();
                    displayLoadableGUIs();
                    EditorUtilWrapper.DecrementIndent();
                }
            } else {
                displayLoadableGUIs();
            }
        }

        /// <summary>
        /// Foldout markers form nested regions. hide counts how deep the drawing is inside a
        /// collapsed region, and nothing is drawn while it is above zero.
        /// </summary>
        private void displayLoadableGUIs() {
            var parameters = new List<Loadable>(loadables_);
            // create a copy so if there is a change in the GUI, the list can be modified
            int hide = 0;
            foreach (Loadable param in parameters) {
                // Inside a hidden region, each nested begin marker only raises the depth so that
                // the matching end marker can close it.
                if (param is LoadableFoldoutBegin) {
                    if (hide > 0) {
                        hide += 1;
                    } else {
                        var maybeFoldoutBegin = param as LoadableFoldoutBegin;
                        // A collapsed marker draws its own header now, because the hide check
                        // below will skip it. It does not indent, and its matching end marker does
                        // not unindent either.
                        if (!(bool)maybeFoldoutBegin.getValue()) {
                            hide += 1;
                            // An expanded marker indents and is then drawn by the hide check
                            // below.
                            param.OnGUI();
                        } else {
                            EditorUtilWrapper.IncrementIndent();
                        }
                    }
                } else if (param is LoadableFoldoutEnd) {
                    // The end marker that brings hide back to zero is itself drawn by the check
                    // below. For example, with [collapsed Begin, x, Begin, y, End, End, z], x and
                    // y are hidden, and the last End and z are drawn.
                    if (hide > 0) {
                        hide -= 1;  // pop a hide
                    } else {
                        EditorUtilWrapper.DecrementIndent();
                    }
                }
	            // Ordinary parameters are drawn only outside collapsed regions.
	            if (hide == 0) {
	                param.OnGUI();
	            }
	        }
        }

        /// <summary>
        /// Writes the name as N, the children as P, the full type name as T and the foldout state
        /// as F.
        /// </summary>
        protected override JsonNode doToJson() {
            var data = Json.Create();
            data["N"] = name_;
            var jsonLoadables = new JsonArray();
            foreach (var loadable in loadables_) {
                jsonLoadables.Add(loadable.toJson());
            }
            data["P"] = jsonLoadables;
            data["T"] = typeAsString_;
            // bool.ToString gives "True" or "False", which bool.Parse in FromJson reads back.
            data["F"] = foldout_.ToString();
            return data;
        }

        /// <summary>
        /// Writes only children that exist in the default by name, have the same type and differ
        /// from it. Each is serialized relative to its default child, and the array follows the
        /// default's order.
        /// </summary>
        protected override JsonNode doToJson(Loadable defaultLoadable) {
            var data = Json.Create();
            var superDefaultLoadable = (LoadableObjectBase)defaultLoadable;
            data["N"] = name_;
            var jsonLoadables = new JsonArray();
            // The inner search stops at the first child with a matching name. Children that have
            // no counterpart in the default are never written.
            foreach (var dloadable in superDefaultLoadable.loadables_) {
                foreach (var loadable in loadables_) {
                    if (loadable.name_ == dloadable.name_) {
                        if (loadable.isSameType(dloadable)) {
                            if (!loadable.isDefault(dloadable)) {
                                jsonLoadables.Add(loadable.toJson(dloadable));
                            }
                        }
                        break;
                    }
                }
            }
            data["P"] = jsonLoadables;
            data["T"] = typeAsString_;
            data["F"] = foldout_.ToString();
            return data;
        }

        /// <summary>
        /// Rebuilds the object from the N, P, T and F keys. Each child is dispatched through
        /// Loadable.FromJson, and valueType_ is left for lazy resolution.
        /// </summary>
        public static Loadable FromJson(JsonNode data, bool loadForEditor) {
            var loadable = new LoadableObjectBase();
            if (loadForEditor) {
                // F is read only for the editor. Otherwise the foldout stays collapsed.
                loadable.foldout_ = bool.Parse(data["F"]);
            }
            loadable.name_ = data["N"];
            loadable.loadables_ = new List<Loadable>();
            foreach (var jsonLoadable in data["P"].Children) {
                loadable.loadables_.Add(Loadable.FromJson(jsonLoadable, loadForEditor));
            }
            loadable.typeAsString_ = data["T"];
            return loadable;
        }
        
        /// <summary>
        /// Yields null while the children are parsed and then yields the finished loadable as the
        /// only non-null item.
        /// </summary>
        public static IEnumerable<Loadable> IterativeFromJson(JsonNode data, bool loadForEditor) {
            var loadable = new LoadableObjectBase();
            if (loadForEditor) {
                loadable.foldout_ = bool.Parse(data["F"]);
            }
            loadable.name_ = data["N"];
            loadable.loadables_ = new List<Loadable>();
            foreach (var jsonLoadable in data["P"].Children) {
                Loadable child = null;
                // The child's first non-null item is taken as the parsed child. Every item,
                // including that one, costs one null yield.
                var iterativeFromJsonEnum = Loadable.IterativeFromJson(jsonLoadable, loadForEditor).GetEnumerator();
                while(iterativeFromJsonEnum.MoveNext()) {
                    Loadable v = iterativeFromJsonEnum.Current;
                    yield return null;
                    if (v != null) {
                        child = v;
                        break;
                    }
                }
                
                // If the child's parse never produced a non-null item, a null entry is added. The
                // update methods skip null entries when matching by name.
                loadable.loadables_.Add(child);
            }
            loadable.typeAsString_ = data["T"];
            // The finished loadable is the first non-null item, which is how callers recognize the
            // result.
            yield return loadable; 
            
            yield break;
        }
    } // end LoadableObjectBase
} // end Loading namespace
