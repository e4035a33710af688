/*
 * Defines the editor-facing parameter types that the loading system stores by name. Each one holds
 * a single value, draws an inline editor row through EditorUtilWrapper, writes itself to a JSON
 * node and is rebuilt by a static FromJson. The JSON node uses "N" for the name and "P" for the
 * value as a string, and the two enum kinds add "T" for the type's full name. Every GUI method
 * brackets its controls with BeginHorizontal/BeginTempIndent and the matching End calls, and those
 * must stay balanced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

using Util;
using Math;

namespace Loading
{
    /// <summary>
    /// Edits and stores an AABBox as four floats: left, right, top and bottom.
    /// </summary>
    public class LoadableAABBox : LoadableParam<AABBox>
    {
        /// <summary>
        /// The `new` keyword hides the base's static CreateInstance, so this returns a
        /// LoadableAABBox. Name, default and callback are stored by the base's init.
        /// </summary>
        public new static LoadableAABBox CreateInstance(string loadParamName, AABBox defaultVal, Action<object, AABBox> loadCallback)
        {
            var newLoadable = new LoadableAABBox();
            newLoadable.init(loadParamName, defaultVal, loadCallback);
            return newLoadable;
        }

        //virtual
        protected override void doOnGUI()
        {
            EditorUtilWrapper.BeginHorizontal();
            EditorUtilWrapper.IndentedPrefixLabel(name_);
            EditorUtilWrapper.BeginTempIndent();

            // Each label is sized to the width of its own text, so all the remaining width goes to
            // the four ExpandWidth float fields that follow.
            EditorUtilWrapper.LabelField(new GUIContent("Left"), GUILayout.Width(GUI.skin.label.CalcSize(new GUIContent("Left")).x));
            param_.l_ = EditorUtilWrapper.FloatField(param_.l_, GUILayout.ExpandWidth(true));
            EditorUtilWrapper.LabelField(new GUIContent("Right"), GUILayout.Width(GUI.skin.label.CalcSize(new GUIContent("Right")).x));
            param_.r_ = EditorUtilWrapper.FloatField(param_.r_, GUILayout.ExpandWidth(true));
            EditorUtilWrapper.LabelField(new GUIContent("Top"), GUILayout.Width(GUI.skin.label.CalcSize(new GUIContent("Top")).x));
            param_.t_ = EditorUtilWrapper.FloatField(param_.t_, GUILayout.ExpandWidth(true));
            EditorUtilWrapper.LabelField(new GUIContent("Bottom"), GUILayout.Width(GUI.skin.label.CalcSize(new GUIContent("Bottom")).x));
            param_.b_ = EditorUtilWrapper.FloatField(param_.b_, GUILayout.ExpandWidth(true));

            EditorUtilWrapper.EndTempIndent();
            EditorUtilWrapper.EndHorizontal();
        }

        //virtual
        protected override JsonNode doToJson()
        {
            var jsonData = Json.Create();
            jsonData["N"] = (JsonNode)name_;
            // The box is written through AABBox.ToString and read back through AABBox.Parse, so
            // those two must accept each other's format.
            jsonData["P"] = (JsonNode)param_.ToString();
            return jsonData;
        }

        public static Loadable FromJson(JsonNode data, bool loadForEditor)
        {
            // The loaded instance gets only a name and a value. The loadForEditor flag does not
            // change the result.
            return new LoadableAABBox() { param_ = AABBox.Parse((string)data["P"]), name_ = (string)data["N"] };
        }
    }

    public class LoadableBool : LoadableParam<bool>
    {
        public new static LoadableBool CreateInstance(string loadParamName, bool defaultVal, Action<object, bool> loadCallback)
        {
            var newLoadable = new LoadableBool();
            newLoadable.init(loadParamName, defaultVal, loadCallback);
            return newLoadable;
        }

        //virtual
        protected override void doOnGUI()
        {
            EditorUtilWrapper.BeginHorizontal();
            EditorUtilWrapper.IndentedPrefixLabel(name_);
            EditorUtilWrapper.BeginTempIndent();

            // The toggle's return value replaces the stored flag on every GUI pass.
            param_ = EditorUtilWrapper.Toggle(param_);

            EditorUtilWrapper.EndTempIndent();
            EditorUtilWrapper.EndHorizontal();
        }

        //virtual
        protected override JsonNode doToJson()
        {
            var jsonData = Json.Create();
            jsonData["N"] = (JsonNode)name_;
            // bool.ToString writes "True" or "False", and Boolean.Parse in FromJson accepts those
            // back.
            jsonData["P"] = (JsonNode)param_.ToString();
            return jsonData;
        }

        public static Loadable FromJson(JsonNode data, bool loadForEditor)
        {
            return new LoadableBool() { param_ = Boolean.Parse((string)data["P"]), name_ = (string)data["N"] };
        }
    }

    public class LoadableColor : LoadableParam<Color>
    {
        public new static LoadableColor CreateInstance(string loadParamName, Color defaultVal, Action<object, Color> loadCallback)
        {
            var newLoadable = new LoadableColor();
            newLoadable.init(loadParamName, defaultVal, loadCallback);
            return newLoadable;
        }

        //virtual
        protected override void doOnGUI()
        {
            EditorUtilWrapper.BeginHorizontal();
            EditorUtilWrapper.IndentedPrefixLabel(name_);
            EditorUtilWrapper.BeginTempIndent();

            // The color picker can set alpha too, but the slider below overwrites the alpha in the
            // same pass.
            param_ = EditorUtilWrapper.ColorField(param_, GUILayout.ExpandWidth(true));
            EditorUtilWrapper.LabelField(new GUIContent("A"), GUILayout.Width(GUI.skin.label.CalcSize(new GUIContent("A")).x));
            // Alpha is shown as a 0–100 percentage and stored as 0–1. For example, an alpha of 0.5
            // shows as 50, and moving the slider to 75 stores 0.75.
            param_.a = EditorUtilWrapper.Slider(param_.a * 100.0f, 0.0f, 100.0f, GUILayout.MaxWidth(150)) / 100.0f;

            EditorUtilWrapper.EndTempIndent();
            EditorUtilWrapper.EndHorizontal();
        }

        //virtual
        protected override JsonNode doToJson()
        {
            var jsonData = Json.Create();
            jsonData["N"] = (JsonNode)name_;
            // Saves the integer form of ColorUtil.ToARGB as text. FromJson reads it back with
            // ColorUtil.Parse, so the two must agree.
            jsonData["P"] = (JsonNode)(ColorUtil.ToARGB(param_).ToString());
            return jsonData;
        }

        public static Loadable FromJson(JsonNode data, bool loadForEditor)
        {
            return new LoadableColor() { param_ = ColorUtil.Parse((string)data["P"]), name_ = (string)data["N"] };
        }
    }
    /// <summary>
    /// Stores a CustomEnum value by its name string, and keeps the value type as both a Type and
    /// its full name so that JSON can rebuild the type. The callback is stored untyped and
    /// recovered through a reflected generic helper.
    /// </summary>
    public class LoadableCustomEnum : Loadable
    {
        string valueName_;
        string typeAsString_;
        Type valueType_;
        /// <summary>
        /// Holds an Action&lt;object, T&gt; for the value type. FromJson never sets it, so only
        /// instances made by CreateInstance carry a callback.
        /// </summary>
        object loadCallback_;
        /// <summary>
        /// Index 0 is the "---Select ...---" placeholder and the sorted names follow it. Popup
        /// indexes refer to this list.
        /// </summary>
        List<string> enumNames_;

        public static LoadableCustomEnum CreateInstance<T>(string loadParamName, T defaultVal, Action<object, T> loadCallback)
        {
            // Builds CustomEnum<T>, the closed generic type. The assert requires T to derive from
            // it, and System.Diagnostics.Debug.Assert only runs in DEBUG builds.
            Type customEnumType = typeof(CustomEnum<>).MakeGenericType(new[] {typeof(T)});
            System.Diagnostics.Debug.Assert(customEnumType.IsAssignableFrom(typeof(T)), "Must use a CustomEnum type with this Loadable object");
            var newLoadable = new LoadableCustomEnum();
            newLoadable.name_ = loadParamName;
            newLoadable.valueType_ = typeof(T);
            // A null default becomes "", which getValue later turns back into null. Otherwise the
            // name comes from CustomEnum<T>'s static GetName.
            newLoadable.valueName_ = defaultVal == null ? "" : (ReflectionUtil.Invoke(customEnumType.GetMethod("GetName"), null, defaultVal) as string);
            newLoadable.typeAsString_ = newLoadable.valueType_.FullName;
            newLoadable.loadCallback_ = loadCallback;
            newLoadable.initEnumNames();

            return newLoadable;
        }

        // System Calls
        public LoadableCustomEnum() : base("") { }
        /// <summary>
        /// Uses this instance's callback with the value from valueLoadable. A loadable made by
        /// CreateInstance can therefore apply a value that FromJson read. loadHelper is made
        /// generic over valueType_ so the callback can be cast back.
        /// </summary>
        public override void load(object target, Loadable valueLoadable)
        {
            LoadableCustomEnum loadableCustomEnum = (LoadableCustomEnum)valueLoadable;
            ReflectionUtil.Invoke(ReflectionUtil.GetAnyMethod(GetType(), "loadHelper", typeof(object), GetType()).MakeGenericMethod(valueType_), this, target, loadableCustomEnum);
        }
        /// <summary>
        /// The cast to Action&lt;object, T&gt; gives null if the stored delegate was built for a
        /// different T.
        /// </summary>
        public void loadHelper<T>(object target, LoadableCustomEnum valueLoadable)
        {
            T value = (T)valueLoadable.getValue();
            Action<object, T> realLoadCallback = loadCallback_ as Action<object, T>;
            realLoadCallback(target, value);
        }
        //Common
        // optional
        public override IEnumerable<VoidType> iterativeLoad(object target, Loadable valueLoadable)
        {
            // Does the same work as load, but yields between the reflection steps so a caller can
            // spread it over several iterations. The callback only runs once the enumeration is
            // driven to its end.
            LoadableCustomEnum loadableCustomEnum = (LoadableCustomEnum)valueLoadable;
            MethodInfo loadHelperMethod = ReflectionUtil.GetAnyMethod(GetType(), "loadHelper", typeof(object), GetType());
            yield return null;
            MethodInfo loadHelperMethodForValueType = loadHelperMethod.MakeGenericMethod(valueType_);
            yield return null;
            ReflectionUtil.Invoke(loadHelperMethodForValueType, this, target, loadableCustomEnum);
        }

        //virtual
        public override bool isDefault(Loadable defaultLoadable)
        {
            // Two values count as equal when their name strings match, so "" matches only another
            // unset value.
            LoadableCustomEnum realDefaultLoadable = (LoadableCustomEnum)defaultLoadable;
            return valueName_ == realDefaultLoadable.valueName_;
        }
        protected override bool doIsSameType(Loadable other)
        {
            LoadableCustomEnum otherAsLoadableCustomEnum = other as LoadableCustomEnum;
            // Compares type names instead of Type objects, because an instance from FromJson may
            // not have resolved valueType_ yet.
            return otherAsLoadableCustomEnum.typeAsString_ == typeAsString_;
        }
        protected override void doOnGUI()
        {
            // Builds the name list lazily, which also covers instances that came from FromJson.
            initEnumNames();

            // A name that is not in the list, including "", falls back to index 0, so the popup
            // shows the placeholder.
            int index = enumNames_.IndexOf(valueName_);
            if (index < 0)
            {
                index = 0;
            }

            EditorUtilWrapper.BeginHorizontal();
            EditorUtilWrapper.IndentedPrefixLabel(name_);
            EditorUtilWrapper.BeginTempIndent();
            index = EditorUtilWrapper.Popup(index, enumNames_.ToArray());
            EditorUtilWrapper.EndTempIndent();
            EditorUtilWrapper.EndHorizontal();

            // Choosing the placeholder (index 0) clears the value to "". For example, with list
            // [placeholder, "a", "b"], index 2 stores "b".
            if (index > 0)
            {
                valueName_ = enumNames_[index];
            }
            else
            {
                valueName_ = "";
            }
        }
        public override object getValue()
        {
            // Resolves the Type from its saved full name once, then keeps it.
            if (valueType_ == null) // in the case of fromJson()
            {
                valueType_ = ReflectionUtil.GetTypeFromFullName(typeAsString_);
            }

            if (valueName_ == "")
            {
                return null;
            }
            else
            {
                // Parses the value through the type's static Parse(string), found by reflection
                // and called with a null target.
                MethodInfo parseMethod = ReflectionUtil.GetAnyMethod(valueType_, "Parse", typeof(string));
                return ReflectionUtil.Invoke(parseMethod, null, valueName_);
            }
        }
        void initEnumNames()
        {
            // Rebuilds when the list is missing or holds only the placeholder. If GetNames returns
            // no names, this therefore runs on every call.
            if (enumNames_ == null || enumNames_.Count <= 1) // there's always the ---Select--- entry
            {
                enumNames_ = new List<string>();
                if (valueType_ == null) // in the case of fromJson()
                {
                    valueType_ = ReflectionUtil.GetTypeFromFullName(typeAsString_);
                }
                Type customEnumType = typeof(CustomEnum<>).MakeGenericType(new[] { valueType_ });

                // The placeholder goes in first, so the real names start at index 1.
                enumNames_.Add("---Select " + valueType_.Name + "---");
                MethodInfo getNamesMethod = customEnumType.GetMethod("GetNames");
                List<string> methodResult = ReflectionUtil.Invoke(getNamesMethod, null) as List<string>;
                // Names end up in ordinal string order after the placeholder.
                methodResult.Sort((string lhs, string rhs) => { return lhs.CompareTo(rhs); });
                // For example, GetNames returning ["b", "a"] gives [placeholder, "a", "b"].
                enumNames_.AddRange(methodResult);
            }
        }

        protected override JsonNode doToJson()
        {
            JsonNode jsonData = Json.Create();
            jsonData["N"] = (JsonNode)name_;
            jsonData["P"] = (JsonNode)valueName_;
            // The type name is saved so FromJson can restore valueType_ later.
            jsonData["T"] = (JsonNode)typeAsString_;
            return jsonData;
        }
        public static Loadable FromJson(JsonNode data, bool loadForEditor)
        {
            // Only the strings are restored here. valueType_ and enumNames_ are filled on first
            // use by getValue, doOnGUI or initEnumNames.
            return new LoadableCustomEnum() { valueName_ = (string)data["P"], name_ = (string)data["N"], typeAsString_ = (string)data["T"] };
        }
    }
    public class LoadableDouble : LoadableParam<double>
    {
        public new static LoadableDouble CreateInstance(string loadParamName, double defaultVal, Action<object, double> loadCallback)
        {
            var newLoadable = new LoadableDouble();
            newLoadable.init(loadParamName, defaultVal, loadCallback);
            return newLoadable;
        }

        //virtual
        protected override void doOnGUI()
        {
            EditorUtilWrapper.BeginHorizontal();
            EditorUtilWrapper.IndentedPrefixLabel(name_);
            EditorUtilWrapper.BeginTempIndent();

            // The edit goes through a float, so only a value the user enters is rounded to float
            // precision. For example 0.1 becomes about 0.100000001490116.
            float entered = EditorUtilWrapper.FloatField((float)param_);
            // Checking GUI.changed leaves an unedited double as it was, without a round trip
            // through float.
            if (GUI.changed)
            {
                param_ = entered;
            }

            EditorUtilWrapper.EndTempIndent();
            EditorUtilWrapper.EndHorizontal();
        }

        //virtual
        protected override JsonNode doToJson()
        {
            var jsonData = Json.Create();
            jsonData["N"] = (JsonNode)name_;
            jsonData["P"] = (JsonNode)param_.ToString();
            return jsonData;
        }

        public static Loadable FromJson(JsonNode data, bool loadForEditor)
        {
            // Double.Parse reads back the string that double.ToString wrote in doToJson.
            return new LoadableDouble() { param_ = Double.Parse((string)data["P"]), name_ = (string)data["N"] };
        }
    }
    /// <summary>
    /// Stores a regular .NET enum value by its name and its type's full name. It works like
    /// LoadableCustomEnum but uses Enum.Parse instead of a reflected Parse method.
    /// </summary>
    public class LoadableEnum : Loadable
    {
        string valueName_;
        string typeAsString_;
        Type valueType_;
        object loadCallback_;

        public static LoadableEnum CreateInstance<T>(string loadParamName, T defaultVal, Action<object, T> loadCallback)
        {
            var newLoadable = new LoadableEnum();
            newLoadable.name_ = loadParamName;
            newLoadable.valueType_ = typeof(T);
            // For an enum, ToString gives the member name, which Enum.Parse accepts in getValue
            // and doOnGUI.
            newLoadable.valueName_ = defaultVal == null ? "" : defaultVal.ToString();
            newLoadable.typeAsString_ = newLoadable.valueType_.FullName;
            newLoadable.loadCallback_ = loadCallback;

            return newLoadable;
        }

        // System Calls
        public LoadableEnum() : base("") { }
        public override void load(object target, Loadable valueLoadable)
        {
            LoadableEnum loadableEnum = (LoadableEnum)valueLoadable;
            // As with the custom enum, the callback comes from this instance and the value comes
            // from valueLoadable. loadHelper is closed over valueType_ by reflection.
            ReflectionUtil.Invoke(ReflectionUtil.GetAnyMethod(GetType(), "loadHelper", typeof(object), GetType()).MakeGenericMethod(valueType_), this, target, loadableEnum);
        }
        public void loadHelper<T>(object target, LoadableEnum valueLoadable)
        {
            T value = (T)valueLoadable.getValue();
            Action<object, T> realLoadCallback = loadCallback_ as Action<object, T>;
            realLoadCallback(target, value);
        }

        //virtual
        public override bool isDefault(Loadable defaultLoadable)
        {
            LoadableEnum realDefaultLoadable = (LoadableEnum)defaultLoadable;
            // Equality is by name string, so the same member always gives the same name.
            return valueName_ == realDefaultLoadable.valueName_;
        }
        protected override bool doIsSameType(Loadable other)
        {
            LoadableEnum otherAsLoadableEnum = other as LoadableEnum;
            return otherAsLoadableEnum.typeAsString_ == typeAsString_;
        }
        protected override void doOnGUI()
        {
            // An instance from FromJson has only typeAsString_, so the Type is looked up from it
            // here.
            if (valueType_ == null) // in the case of fromJson()
            {
                valueType_ = ReflectionUtil.GetTypeFromFullName(typeAsString_);
            }
            // Turns the stored name back into an Enum so EnumPopup can show the current member.
            Enum theEnum = Enum.Parse(valueType_, valueName_) as Enum;

            EditorUtilWrapper.BeginHorizontal();
            EditorUtilWrapper.IndentedPrefixLabel(name_);
            EditorUtilWrapper.BeginTempIndent();
            theEnum = EditorUtilWrapper.EnumPopup(theEnum);
            EditorUtilWrapper.EndTempIndent();
            EditorUtilWrapper.EndHorizontal();

            // Writes the chosen member back as its name, which keeps the stored form a string.
            valueName_ = theEnum.ToString();
        }
        public override object getValue()
        {
            if (valueType_ == null) // in the case of fromJson()
            {
                valueType_ = ReflectionUtil.GetTypeFromFullName(typeAsString_);
            }

            if (valueName_ == "")
            {
                return null;
            }
            else
            {
                // Returns the boxed enum value, which loadHelper casts to T.
                return Enum.Parse(valueType_, valueName_);
            }
        }

        protected override JsonNode doToJson()
        {
            JsonNode jsonData = Json.Create();
            jsonData["N"] = (JsonNode)name_;
            jsonData["P"] = (JsonNode)valueName_;
            jsonData["T"] = (JsonNode)typeAsString_;
            return jsonData;
        }
        public static Loadable FromJson(JsonNode data, bool loadForEditor)
        {
            // Restores only strings. valueType_ is resolved on first use.
            return new LoadableEnum() { valueName_ = (string)data["P"], name_ = (string)data["N"], typeAsString_ = (string)data["T"] };
        }
    }
    public class LoadableFloat : LoadableParam<float>
    {
        public new static LoadableFloat CreateInstance(string loadParamName, float defaultVal, Action<object, float> loadCallback)
        {
            var newLoadable = new LoadableFloat();
            newLoadable.init(loadParamName, defaultVal, loadCallback);
            return newLoadable;
        }

        //virtual
        protected override void doOnGUI()
        {
            EditorUtilWrapper.BeginHorizontal();
            EditorUtilWrapper.IndentedPrefixLabel(name_);
            EditorUtilWrapper.BeginTempIndent();

            // The field's return value replaces the float on every GUI pass.
            param_ = EditorUtilWrapper.FloatField(param_);

            EditorUtilWrapper.EndTempIndent();
            EditorUtilWrapper.EndHorizontal();
        }

        //virtual
        protected override JsonNode doToJson()
        {
            var jsonData = Json.Create();
            jsonData["N"] = (JsonNode)name_;
            jsonData["P"] = (JsonNode)param_.ToString();
            return jsonData;
        }

        public static Loadable FromJson(JsonNode data, bool loadForEditor)
        {
            // float.Parse reads back the string that float.ToString wrote in doToJson.
            return new LoadableFloat() { param_ = float.Parse((string)data["P"]), name_ = (string)data["N"] };
        }
    }

    /// <summary>
    /// Draws a foldout header with the given group name. Its value is the open or closed state, and
    /// load does nothing.
    /// </summary>
    public class LoadableFoldoutBegin : Loadable
    {
        /// <summary>
        /// True when the foldout is expanded. It is the value saved under "P".
        /// </summary>
        internal bool foldout_;

        public static LoadableFoldoutBegin CreateInstance(string groupName, bool defaultFoldout)
        {
            var retVal = new LoadableFoldoutBegin();
            retVal.init(groupName, defaultFoldout);
            return retVal;
        }
        LoadableFoldoutBegin() : base("") { }
        void init(string loadParamName, bool foldout)
        {
            name_ = loadParamName;
            foldout_ = foldout;
        }

        // loadableEntry methods
        public override bool isDefault(Loadable defaultLoadable)
        {
            LoadableFoldoutBegin defaultAsFoldout = (LoadableFoldoutBegin)defaultLoadable;
            // The entry counts as default when the open state matches the default's.
            return foldout_ == defaultAsFoldout.foldout_;
        }
        public override void load(object target, Loadable valueLoadable)
        {
        }
        public override object getValue()
        {
            return foldout_;
        }

        // This loadable's methods
        protected override void doOnGUI()
        {
            // Clicking the header flips the state, and the result is stored for the next pass.
            foldout_ = EditorUtilWrapper.Foldout(foldout_, name_);
        }

        protected override JsonNode doToJson()
        {
            var node = Json.Create();
            node["N"] = (JsonNode)name_;
            node["P"] = (JsonNode)foldout_.ToString();
            return node;
        }

        public static Loadable FromJson(JsonNode data, bool loadForEditor)
        {
            LoadableFoldoutBegin loadable = new LoadableFoldoutBegin();
            loadable.name_ = (string)data["N"];
            // The saved open state is only restored for the editor. Otherwise foldout_ stays at
            // bool's default, false.
            if (loadForEditor)
            {
                loadable.foldout_ = bool.Parse((string)data["P"]);
            }
            return loadable;
        }
    }

    public class LoadableFoldoutEnd : Loadable
    {
        public static LoadableFoldoutEnd CreateInstance()
        {
            return new LoadableFoldoutEnd();
        }
        LoadableFoldoutEnd() : base("") { }

        // loadableEntry methods
        public override bool isDefault(Loadable defaultLoadable)
        {
            // The end marker is always default so it is not serialized.
            return true; // always default so it's not serialized
        }
        public override void load(object target, Loadable valueLoadable)
        {
        }
        public override object getValue()
        {
            return null;
        }

        // This loadable's methods
        protected override void doOnGUI()
        {
        }

        protected override JsonNode doToJson()
        {
            // The marker carries no data, so an empty node is enough.
            return Json.Create();
        }

        public static Loadable FromJson(JsonNode data, bool loadForEditor)
        {
            return new LoadableFoldoutEnd();
        }
    }

    /// <summary>
    /// Stores a GameObject as its asset path string, not as the object itself. The object is loaded
    /// from that path when it is needed.
    /// </summary>
    public class LoadableGameObject : Loadable
    {
        protected string param_;
        protected Action<object, GameObject> loadCallback_ = null;
        /// <summary>
        /// Caches the object shown in the object field, so the asset is not loaded again on every
        /// GUI pass.
        /// </summary>
        GameObject guiGameObject_;

        public static LoadableGameObject CreateInstance(string loadParamName, GameObject defaultVal, Action<object, GameObject> loadCallback)
        {
            // A null default is stored as an empty path.
            return new LoadableGameObject() { name_ = loadParamName, param_ = defaultVal == null ? "" : EditorUtilWrapper.GetAssetPath(defaultVal), loadCallback_ = loadCallback };
        }

        // Loadable methods
        protected LoadableGameObject() : base("") { }
        public override bool isDefault(Loadable defaultLoadable)
        {
            LoadableGameObject defaultAsLoadable = (LoadableGameObject)defaultLoadable;
            return param_ == defaultAsLoadable.param_;
        }
        public override void load(object target, Loadable valueLoadable)
        {
            LoadableGameObject loadableGameObject = (LoadableGameObject)valueLoadable;
            // Loads the asset named by valueLoadable's path and passes it to this instance's
            // callback. FromJson never sets loadCallback_, so this needs an instance made by
            // CreateInstance.
            loadCallback_(target, EditorUtilWrapper.LoadAssetAtPath<GameObject>(loadableGameObject.param_));
        }
        public override object getValue()
        {
            // Returns null for an unset path without asking the asset loader.
            if (param_ == null || param_ == "")
            {
                return null;
            }
            return EditorUtilWrapper.LoadAssetAtPath<GameObject>(param_);
        }

        protected override void doOnGUI()
        {
            // Loads the cached object only when there is a path and nothing is cached yet.
            if (guiGameObject_ == null && param_ != null && param_ != "")
            {
                guiGameObject_ = EditorUtilWrapper.LoadAssetAtPath<GameObject>(param_);
                if (guiGameObject_ == null)
                {
                    param_ = ""; // Value is bad. Set to empty so it won't get serialized.
                }
            }

            EditorUtilWrapper.BeginHorizontal();
            EditorUtilWrapper.IndentedPrefixLabel(name_);

            EditorUtilWrapper.BeginTempIndent();
            guiGameObject_ = EditorUtilWrapper.ObjectField(guiGameObject_, typeof(GameObject), false) as GameObject;
            EditorUtilWrapper.EndTempIndent();

            // Only updates the path when the GUI reported a change. Clearing the field stores ""
            // instead of a path.
            if (GUI.changed)
            {
                param_ = guiGameObject_ == null ? "" : EditorUtilWrapper.GetAssetPath(guiGameObject_);
            }

            EditorUtilWrapper.EndHorizontal();
        }

        protected override JsonNode doToJson()
        {
            var node = Json.Create();
            node["N"] = (JsonNode)name_;
            // A null path is written as "", so the "P" entry is always a string.
            node["P"] = (JsonNode)(param_ == null ? "" : param_);
            return node;
        }
        public static Loadable FromJson(JsonNode data, bool loadForEditor)
        {
            // Only the path and name are restored. The GameObject is loaded later by getValue,
            // load or doOnGUI.
            return new LoadableGameObject() { param_ = (string)data["P"], name_ = (string)data["N"] };
        }
    }
    public class LoadableInt : LoadableParam<int>
    {
        public new static LoadableInt CreateInstance(string loadParamName, int defaultVal, Action<object, int> loadCallback)
        {
            var newLoadable = new LoadableInt();
            newLoadable.init(loadParamName, defaultVal, loadCallback);
            return newLoadable;
        }

        //virtual
        protected override void doOnGUI()
        {
            EditorUtilWrapper.BeginHorizontal();
            EditorUtilWrapper.IndentedPrefixLabel(name_);
            EditorUtilWrapper.BeginTempIndent();

            // The field's return value replaces the integer on every GUI pass.
            param_ = EditorUtilWrapper.IntField(param_);

            EditorUtilWrapper.EndTempIndent();
            EditorUtilWrapper.EndHorizontal();
        }

        //virtual
        protected override JsonNode doToJson()
        {
            var jsonData = Json.Create();
            jsonData["N"] = (JsonNode)name_;
            jsonData["P"] = (JsonNode)param_.ToString();
            return jsonData;
        }

        public static Loadable FromJson(JsonNode data, bool loadForEditor)
        {
            // Int32.Parse reads back the decimal string that int.ToString wrote in doToJson.
            return new LoadableInt() { param_ = Int32.Parse((string)data["P"]), name_ = (string)data["N"] };
        }
    }
}
