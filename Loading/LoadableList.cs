/*
 * Wraps an ordered list of element loadables, all of one element type, so that a List<T> setting
 * can be edited in the Unity inspector, written to JSON and later handed to a typed callback. The
 * class is not generic, so it keeps the element type and the element loadable type both as Type
 * objects and as full-name strings. Every typed operation is reached by closing a generic helper
 * over the element type through reflection. The static factories build the elements from a default
 * list, and the GUI methods edit loadables_ in place while keeping foldouts_ aligned index for
 * index. getValue and load rebuild a List<T> from the elements, and the iterative variants spread
 * that work over steps, yielding null while in progress and a non-null value as the result.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using Util;
using Math;

#endregion

namespace Loading {
  public class LoadableList : Loadable {
    #region Private fields

    /// <summary>
    /// The elements in list order; each one supplies one T of the assembled list.
    /// </summary>
    private List<Loadable> loadables_;
    /// <summary>
    /// Full names of the element type and the element loadable type. These are what gets
    /// serialized; valueType_ and loadableType_ are resolved from them lazily by deserializeTypes.
    /// </summary>
    private String typeAsString_;
    private String loadableAsString_;
    private bool foldout_;
    /// <summary>
    /// Per-element open/closed flags, used only when elements are drawn as LoadableObjects. When
    /// present, it must keep the same length and order as loadables_.
    /// </summary>
    private List<bool> foldouts_;
    private Type valueType_;
    private Type loadableType_;
    /// <summary>
    /// Set when any element button fires during a GUI pass, so at most one move, add or delete
    /// takes effect per pass.
    /// </summary>
    private bool btnPressed_;
    /// <summary>
    /// Holds an Action&lt;object, List&lt;T&gt;&gt; typed as object, because the class is not
    /// generic; the load helpers cast it back once T is known.
    /// </summary>
    private object loadCallback_;

    #endregion

    #region Static fields

    /// <summary>
    /// Created on first use by InitButtonStyles, which showButtons calls.
    /// </summary>
    private static GUIStyle UpButtonStyle = null;
    private static GUIStyle DownButtonStyle = null;
    private static GUIStyle AddButtonStyle = null;
    private static GUIStyle DelButtonStyle = null;

    private static GUIContent MOVE_DOWN_BTN_CONTENT = new GUIContent("▽", "move down");
    private static GUIContent MOVE_UP_BTN_CONTENT = new GUIContent("△", "move up");
    private static GUIContent ADD_BTN_CONTENT = new GUIContent("+", "add");
    private static GUIContent DEL_BTN_CONTENT = new GUIContent("-", "delete");

    /// <summary>
    /// One fixed width shared by all four per-element buttons.
    /// </summary>
    private static GUILayoutOption BTN_WIDTH = GUILayout.Width(20);

    #endregion

    #region Private static methods

    /// <summary>
    /// Each style is built once and then reused. The content offsets shift the single-character
    /// labels sideways within their buttons.
    /// </summary>
    private static void InitButtonStyles() {
      // Initialize styles
      if (DownButtonStyle == null) {
        DownButtonStyle = new GUIStyle(EditorUtilWrapper.miniButtonLeft) {
            alignment = TextAnchor.MiddleCenter,
            contentOffset = Vector2Util.NEG_UNIT_X
        };
      }
      if (UpButtonStyle == null) {
        UpButtonStyle = new GUIStyle(EditorUtilWrapper.miniButtonMid) {
            alignment = TextAnchor.MiddleCenter,
            contentOffset = new Vector2(-1, 1)
        };
      }
      if (AddButtonStyle == null) {
        AddButtonStyle = new GUIStyle(EditorUtilWrapper.miniButtonMid) {
            alignment = TextAnchor.MiddleCenter,
            contentOffset = Vector2Util.NEG_UNIT_X
        };
      }
      if (DelButtonStyle == null) {
        DelButtonStyle = new GUIStyle(EditorUtilWrapper.miniButtonRight) {
            alignment = TextAnchor.MiddleCenter,
            contentOffset = Vector2Util.NEG_UNIT_X * 2
        };
        // Right style is drawn in more to the left, so this vector needs to be twice as much to be centered on new button
      }
    }

    #endregion

    #region Static public methods

    /// <summary>
    /// Chooses the element loadable type by testing T in a fixed order. It first checks exact
    /// primitive, Unity and math types, then enums, then types whose direct base type is a closed
    /// CustomEnum&lt;&gt;, then types that LoadableUtil accepts as loadable objects. Only the
    /// immediate base type is inspected, so a type deriving from CustomEnum&lt;&gt; through an
    /// intermediate class does not match that branch. For any other T the assert fires and null is
    /// returned.
    /// </summary>
    public static LoadableList CreateInstance<T>(String loadParamName, List<T> defaultVal, Action<object, List<T>> loadCallback) {
      LoadableList newInstance = null;

      Type valueType = typeof (T);
      if (valueType == typeof (int)) {
        newInstance = CreateInstance<T, LoadableInt>(loadParamName, defaultVal, loadCallback);
      } else if (valueType == typeof (uint)) {
        newInstance = CreateInstance<T, LoadableUint>(loadParamName, defaultVal, loadCallback);
      } else if (valueType == typeof (float)) {
        newInstance = CreateInstance<T, LoadableFloat>(loadParamName, defaultVal, loadCallback);
      } else if (valueType == typeof (double)) {
        newInstance = CreateInstance<T, LoadableDouble>(loadParamName, defaultVal, loadCallback);
      } else if (valueType == typeof (Color)) {
        newInstance = CreateInstance<T, LoadableColor>(loadParamName, defaultVal, loadCallback);
      } else if (valueType == typeof (String)) {
        newInstance = CreateInstance<T, LoadableString>(loadParamName, defaultVal, loadCallback);
      } else if (valueType == typeof (Range)) {
        newInstance = CreateInstance<T, LoadableRange>(loadParamName, defaultVal, loadCallback);
      } else if (valueType == typeof (AABBox)) {
        newInstance = CreateInstance<T, LoadableAABBox>(loadParamName, defaultVal, loadCallback);
      } else if (valueType == typeof (Vector2)) {
        newInstance = CreateInstance<T, LoadableVector2>(loadParamName, defaultVal, loadCallback);
      } else if (valueType == typeof (Vector3)) {
        newInstance = CreateInstance<T, LoadableVector3>(loadParamName, defaultVal, loadCallback);
      } else if (valueType == typeof (Vector4)) {
        newInstance = CreateInstance<T, LoadableVector4>(loadParamName, defaultVal, loadCallback);
      } else if (valueType == typeof (GameObject)) {
        newInstance = CreateInstance<T, LoadableGameObject>(loadParamName, defaultVal, loadCallback);
      } else if (valueType == typeof (Material)) {
        newInstance = CreateInstance<T, LoadableMaterial>(loadParamName, defaultVal, loadCallback);
      } else if (valueType == typeof (AudioClip)) {
        newInstance = CreateInstance<T, LoadableAudioClip>(loadParamName, defaultVal, loadCallback);
      } else if (valueType.IsEnum) {
        newInstance = CreateInstance<T, LoadableEnum>(loadParamName, defaultVal, loadCallback);
      } else if (valueType.BaseType != null && valueType.BaseType.IsGenericType && valueType.BaseType.GetGenericTypeDefinition() == typeof (CustomEnum<>)) {
        newInstance = CreateInstance<T, LoadableCustomEnum>(loadParamName, defaultVal, loadCallback);
      } else if (LoadableUtil.IsLoadableObject(valueType) || LoadableUtil.IsLoadableSubclassedObject(valueType)) {
        newInstance = CreateInstance<T, LoadableObject>(loadParamName, defaultVal, loadCallback);
      } else {
        // System.Diagnostics.Debug.Assert is compiled in only when DEBUG is defined; either way
        // newInstance stays null.
        System.Diagnostics.Debug.Assert(false, "Must use the CreateInstance<T, LoadableType> variant because it cannot figure out which LoadableType to use");
      }

      return newInstance;
    }

    /// <summary>
    /// Records T and LoadableType both as Type objects and as full names, then wraps each default
    /// value in an element loadable through createNewLoadable. A null default gives an empty list;
    /// otherwise the list starts with defaultVal.Count elements.
    /// </summary>
    public static LoadableList CreateInstance<T, LoadableType>(String loadParamName, List<T> defaultVal, Action<object, List<T>> loadCallback)
        where LoadableType : Loadable {
      LoadableList newInstance = new LoadableList {
          name_ = loadParamName, // This is irrelevant for the container LoadableList
          valueType_ = typeof (T),
          loadableType_ = typeof (LoadableType),
          typeAsString_ = typeof (T).FullName,
          loadableAsString_ = typeof (LoadableType).FullName,
          loadables_ = new List<Loadable>(),
          foldout_ = true,
          loadCallback_ = loadCallback
      };

      if (defaultVal != null) {
        for (int i = 0, length = defaultVal.Count; i < length; ++i) {
          // The elements are appended in order, and createLoadable names each from the current
          // count, so the i-th element gets "Element i+1".
          newInstance.loadables_.Add(newInstance.createNewLoadable(defaultVal[i])); // These are the underlying elements of the list
        }
      }

      return newInstance;
    }

    #endregion

    #region Constructors

    public LoadableList() : base("") {}

    #endregion

    #region Methods

    /// <summary>
    /// Closes loadHelper over the element type and calls it on this instance. The callback
    /// therefore comes from this list, while the values come from valueLoadable. valueType_ is used
    /// directly here, so it must already be resolved.
    /// </summary>
    public override void load(object target, Loadable valueLoadable) {
      LoadableList loadableList = (LoadableList)valueLoadable;
      MethodInfo loadHelper = ReflectionUtil.GetAnyMethod(typeof (LoadableList), "loadHelper", typeof (object), typeof (LoadableList));
      MethodInfo genericLoadHelper = loadHelper.MakeGenericMethod(valueType_);
      ReflectionUtil.Invoke(genericLoadHelper, this, target, loadableList);
    }

    public void loadHelper<T>(object target, LoadableList valueLoadable) {
      List<T> defaultVal = valueLoadable.getValue() as List<T>;
      Action<object, List<T>> loadCallback = loadCallback_ as Action<object, List<T>>;
      // The cast succeeds only when the stored callback was created for the same T that the helper
      // was closed over.
      loadCallback(target, defaultVal);
    }

    /// <summary>
    /// Unlike load, this resolves the element type from typeAsString_, so it does not depend on
    /// valueType_ having been set. Each step of the helper is passed straight through.
    /// </summary>
    public override IEnumerable<VoidType> iterativeLoad(object target, Loadable valueLoadable) {
      MethodInfo loadHelper = ReflectionUtil.GetAnyMethod(GetType(), "iterativeLoadHelper");
      Type valueType = ReflectionUtil.GetTypeFromFullName(typeAsString_);
      MethodInfo genericLoadHelper = loadHelper.MakeGenericMethod(valueType);
      foreach (VoidType voidVal in (IEnumerable<VoidType>)ReflectionUtil.Invoke(genericLoadHelper, this, target, valueLoadable)) {
        yield return voidVal;
      }
      yield break;
    }

    /// <summary>
    /// Drives valueLoadable.iterativeGetValue and yields one null for each unfinished step until
    /// the first non-null result, which is the finished list. For example, two elements that each
    /// take one null step before their value give three yields before the callback runs: two
    /// passed-through nulls plus the extra null after the list is found.
    /// </summary>
    public IEnumerable<VoidType> iterativeLoadHelper<T>(object target, LoadableList valueLoadable) {
      List<T> defaultVal = null;
      foreach (object res in valueLoadable.iterativeGetValue()) {
        if (res != null) {
          defaultVal = res as List<T>;
          break;
        }
        yield return null;
      }
      // One more step is always yielded after the list is obtained, so the callback runs on a
      // later step than the final fetch.
      yield return null;
      Action<object, List<T>> loadCallback = loadCallback_ as Action<object, List<T>>;
      loadCallback(target, defaultVal);
    }

    /// <summary>
    /// Closes getValueHelper over the element type named in typeAsString_ and returns its
    /// List&lt;T&gt; typed as object.
    /// </summary>
    public override object getValue() {
      MethodInfo getValueHelper = ReflectionUtil.GetAnyMethod(GetType(), "getValueHelper");
      MethodInfo genericGetValueHelper = getValueHelper.MakeGenericMethod(ReflectionUtil.GetTypeFromFullName(typeAsString_));
      return ReflectionUtil.Invoke(genericGetValueHelper, this);
    }

    /// <summary>
    /// Builds a fresh List&lt;T&gt; on each call by asking every element for its value in order and
    /// casting it to T. An element whose value is not a T makes the cast throw.
    /// </summary>
    public object getValueHelper<T>() {
      List<T> value = new List<T>();
      foreach (Loadable loadable in loadables_) {
        T val = (T)loadable.getValue();
        value.Add(val);
      }
      return value;
    }

    public override IEnumerable<object> iterativeGetValue() {
      MethodInfo getValueHelper = ReflectionUtil.GetAnyMethod(GetType(), "iterativeGetValueHelper");
      MethodInfo genericGetValueHelper = getValueHelper.MakeGenericMethod(ReflectionUtil.GetTypeFromFullName(typeAsString_));
      foreach (var item in (IEnumerable<object>)ReflectionUtil.Invoke(genericGetValueHelper, this)) {
        yield return item;
      }
      yield break;
    }

    /// <summary>
    /// Runs each element's iterative value in turn. A null from an element is passed on as a
    /// progress step, and a non-null one is cast to T and appended. The list itself is yielded only
    /// once, as the last item, so callers take the first non-null item as the result.
    /// </summary>
    public IEnumerable<object> iterativeGetValueHelper<T>() {
      List<T> value = new List<T>();
      foreach (Loadable loadable in loadables_) {
        foreach (var res in loadable.iterativeGetValue()) {
          if (res == null) {
            yield return null;
          } else {
            value.Add((T)res);
          }
        }
      }
      yield return value;
      yield break;
    }

    /// <summary>
    /// A list is default only when it has the same count as the default list and every element is
    /// default against the element at the same index. The loop stops at the first mismatch; for
    /// example, 3 elements against 2 defaults returns false without comparing any element.
    /// </summary>
    public override bool isDefault(Loadable defaultLoadable) {
      LoadableList defaultLoadableList = (LoadableList)defaultLoadable;
      int length = loadables_.Count;
      int i = 0;
      bool isDefault = length == defaultLoadableList.loadables_.Count;
      for (; isDefault && i < length; ++i) {
        Loadable loadable = loadables_[i];
        Loadable otherLoadable = defaultLoadableList.loadables_[i];
        isDefault = loadable.isDefault(otherLoadable);
      }
      return isDefault;
    }

    /// <summary>
    /// Two lists count as the same type when their element type names match; the element loadable
    /// type is not compared.
    /// </summary>
    protected override bool doIsSameType(Loadable other) {
      LoadableList otherList = other as LoadableList;
      return otherList.typeAsString_ == typeAsString_;
    }

    #endregion

    #region Overridden methods

    public override void updateLoadable() {
      for (int i = 0, length = loadables_.Count; i < length; ++i) {
        loadables_[i].updateLoadable();
      }
    }

    /// <summary>
    /// Runs each element's iterative update to completion before starting the next, yielding one
    /// null for every step of each element.
    /// </summary>
    public override IEnumerable<VoidType> iterativeUpdateLoadables() {
      for (int i = 0, length = loadables_.Count; i < length; ++i) {
        foreach (VoidType rv in loadables_[i].iterativeUpdateLoadables()) {
          yield return null;
        }
      }
      yield break;
    }

    /// <summary>
    /// deserializeTypes runs first because a list read from JSON carries only the type names.
    /// btnPressed_ is cleared at the start of each pass so that one button press can take effect
    /// per pass. LoadableObject elements get a foldout each, while other element types are drawn
    /// one per row.
    /// </summary>
    protected override void doOnGUI() {
      deserializeTypes();

      btnPressed_ = false;
      foldout_ = EditorUtilWrapper.Foldout(foldout_, name_);
      if (foldout_) {
        EditorUtilWrapper.IncrementIndent();
        if (loadableType_ == typeof (LoadableObject)) {
          showAsLoadableObjects();
        } else {
          showAsLoadables();
        }
        showAddElemButton();
        EditorUtilWrapper.DecrementIndent();
      }
    }

    private void showAsLoadableObjects() {
      // The flags are rebuilt, all open, whenever their count no longer matches, as after loading
      // from JSON.
      if (foldouts_ == null || foldouts_.Count != loadables_.Count) {
        foldouts_ = ListUtil.Create(loadables_.Count, true);
      }

      // We don't want to delete objects while iterating elements in a for loop, so we are using copies
      List<bool> foldoutsCopy = new List<bool>(foldouts_);
      // The loop walks a snapshot while the buttons edit loadables_ and foldouts_ directly, so the
      // rest of the pass keeps drawing the rows it started with.
      List<Loadable> loadablesCopy = new List<Loadable>(loadables_);
      for (int i = 0; i < loadablesCopy.Count; ++i) {
        Loadable loadable = loadablesCopy[i];

        EditorUtilWrapper.BeginHorizontal();
        // Labels come from the index because these elements are created with empty names.
        foldoutsCopy[i] = EditorUtilWrapper.Foldout(foldoutsCopy[i], createElemName(i));
        showButtons(i);
        EditorUtilWrapper.EndHorizontal();
        if (foldoutsCopy[i]) {
          EditorUtilWrapper.IncrementIndent();
          loadable.OnGUI();
          EditorUtilWrapper.DecrementIndent();
        }
      }
      // After an add, delete or move, the copy's indices no longer match the list. The toggles
      // made this pass are therefore dropped, and the edited foldouts_ is kept.
      if (!btnPressed_) {
        foldouts_ = foldoutsCopy; // Update foldouts_ if no elements were added/deleted/moved
      }
    }

    private void showAsLoadables() {
      // We don't want to delete elements while iterating elements in a for loop, so we are using a copy
      List<Loadable> loadablesCopy = new List<Loadable>(loadables_);
      // Each element draws its own labelled field, with its four buttons on the same row.
      for (int i = 0; i < loadablesCopy.Count; ++i) {
        Loadable loadable = loadablesCopy[i];

        EditorUtilWrapper.BeginHorizontal();
        loadable.OnGUI();
        showButtons(i);
        EditorUtilWrapper.EndHorizontal();
      }
    }

    /// <summary>
    /// Each button is drawn before its conditions are tested, so every row always lays out four
    /// buttons, even after btnPressed_ is set. Only the first press in a pass acts. Down is ignored
    /// on the last element and up on the first, which keeps the swap indices in range.
    /// </summary>
    private void showButtons(int i) {
      InitButtonStyles();

      if (GUILayout.Button(MOVE_DOWN_BTN_CONTENT, DownButtonStyle, BTN_WIDTH) && !btnPressed_ && i < loadables_.Count - 1) {
        btnPressed_ = true;
        moveElemDown(i);
        // After any structural edit, names are recomputed so they follow positions again.
        resetLoadableNames();
      }
      if (GUILayout.Button(MOVE_UP_BTN_CONTENT, UpButtonStyle, BTN_WIDTH) && !btnPressed_ && i > 0) {
        btnPressed_ = true;
        moveElemUp(i);
        resetLoadableNames();
      }
      if (GUILayout.Button(ADD_BTN_CONTENT, AddButtonStyle, BTN_WIDTH) && !btnPressed_) {
        btnPressed_ = true;
        addElemBefore(i);
        resetLoadableNames();
      }
      if (GUILayout.Button(DEL_BTN_CONTENT, DelButtonStyle, BTN_WIDTH) && !btnPressed_) {
        btnPressed_ = true;
        deleteElemAt(i);
        resetLoadableNames();
      }
    }

    private void showAddElemButton() {
      EditorUtilWrapper.BeginHorizontal();
      const int EXTRA = 4;
      // Leaves a gap of the label width plus EXTRA before the button.
      GUILayout.Space(EditorUtilWrapper.labelWidth + EXTRA);
      GUIContent content = new GUIContent("Add new element to " + name_, "add a new element to the list");
      if (GUILayout.Button(content)) {
        // Appending renames nothing else, because the new element is already named after the last
        // position by createLoadable.
        addElemAtEnd();
      }
      EditorUtilWrapper.EndHorizontal();
    }

    /// <summary>
    /// For example, after deleting the first of three elements, the remaining two are renamed
    /// "Element 1" and "Element 2".
    /// </summary>
    private void resetLoadableNames() {
      if (loadableType_ != typeof (LoadableObject)) {
        // Loadables gui automatically uses the element names, so it is necessary to update those names after moving around elements, LoadableVars gui do not show element names so no need in resetting them
        for (int i = 0, length = loadables_.Count; i < length; ++i) {
          Loadable loadable = loadables_[i];
          loadable.name_ = createElemName(i);
        }
      }
    }

    private String createElemName(int index) {
      return "Element " + (index + 1);
    }

    /// <summary>
    /// Callers only pass an index below the last one. The foldout flags are swapped in step so that
    /// each flag stays with its element.
    /// </summary>
    private void moveElemDown(int index) {
      Loadable temp = loadables_[index];
      loadables_[index] = loadables_[index + 1];
      loadables_[index + 1] = temp;
      if (foldouts_ != null) {
        bool tempFoldout = foldouts_[index];
        foldouts_[index] = foldouts_[index + 1];
        foldouts_[index + 1] = tempFoldout;
      }
    }

    /// <summary>
    /// Callers only pass an index above zero. The foldout flags are swapped in step so that each
    /// flag stays with its element.
    /// </summary>
    private void moveElemUp(int index) {
      Loadable temp = loadables_[index];
      loadables_[index] = loadables_[index - 1];
      loadables_[index - 1] = temp;
      if (foldouts_ != null) {
        bool tempFoldout = foldouts_[index];
        foldouts_[index] = foldouts_[index - 1];
        foldouts_[index - 1] = tempFoldout;
      }
    }

    /// <summary>
    /// The new element is first named from the old count, then resetLoadableNames in showButtons
    /// renames every element by position.
    /// </summary>
    private void addElemBefore(int index) {
      Loadable newLoadable = createNewLoadable();
      loadables_.Insert(index, newLoadable);
      if (foldouts_ != null) {
        foldouts_.Insert(index, true); // Set the new element's foldout to open
      }
    }

    private void addElemAtEnd() {
      Loadable newLoadable = createNewLoadable();
      loadables_.Add(newLoadable);
      if (foldouts_ != null) {
        foldouts_.Add(true); // Set the new element's foldout to open
      }
    }

    /// <summary>
    /// Removes from both lists at the same index so they stay aligned.
    /// </summary>
    private void deleteElemAt(int index) {
      loadables_.RemoveAt(index);
      if (foldouts_ != null) {
        foldouts_.RemoveAt(index);
      }
    }

    private Loadable createNewLoadable() {
      return createNewLoadable(null);
    }

    /// <summary>
    /// Picks the factory by element loadable type, closes it over the element type and invokes it
    /// on this instance with defaultVal. When defaultVal is null and T is a value type, reflection
    /// passes default(T) to the factory.
    /// </summary>
    private Loadable createNewLoadable(object defaultVal) {
      deserializeTypes();

      MethodInfo createLoadable;
      if (loadableType_ == typeof (LoadableObject)) {
        createLoadable = ReflectionUtil.GetAnyMethod(GetType(), "createLoadableObject");
      } else if (loadableType_ == typeof (LoadableCustomEnum)) {
        createLoadable = ReflectionUtil.GetAnyMethod(GetType(), "createLoadableCustomEnum");
      } else {
        createLoadable = ReflectionUtil.GetAnyMethod(GetType(), "createLoadable");
      }
      MethodInfo createLoadableInstance = createLoadable.MakeGenericMethod(valueType_);
      return ReflectionUtil.Invoke(createLoadableInstance, this, defaultVal) as Loadable; // Get the underlying element
    }

    /// <summary>
    /// Each Type is resolved only while it is still null, so the name lookup runs at most once per
    /// field after a successful resolve.
    /// </summary>
    private void deserializeTypes() {
      if (valueType_ == null) {
        valueType_ = ReflectionUtil.GetTypeFromFullName(typeAsString_);
      }
      if (loadableType_ == null) {
        loadableType_ = ReflectionUtil.GetTypeFromFullName(loadableAsString_);
      }
    }

    #endregion

    #region Methods used for reflection

    /// <summary>
    /// Ignores defaultVal and creates the element with an empty name, since object elements are
    /// labelled by index in the GUI.
    /// </summary>
    public Loadable createLoadableObject<T>(T defaultVal) {
      return LoadableObject.CreateInstance<T>("", null);
    }

    /// <summary>
    /// Names the element after the position it would take if appended at the end of the list.
    /// </summary>
    public Loadable createLoadableCustomEnum<T>(T defaultVal) {
      String paramName = createElemName(loadables_.Count);
      return LoadableCustomEnum.CreateInstance<T>(paramName, defaultVal, null);
    }

    /// <summary>
    /// Looks up the static CreateInstance(String, T, Action&lt;object, T&gt;) on the element
    /// loadable type and invokes it with no target and no callback.
    /// </summary>
    public Loadable createLoadable<T>(T defaultVal) {
      MethodInfo createInstance = ReflectionUtil.GetAnyMethod(loadableType_, "CreateInstance", typeof (String), typeof (T), typeof (Action<object, T>));
      Loadable loadable = null;

      // Null check default case
      String paramName = createElemName(loadables_.Count);
      object dval = defaultVal;
      // With no default, a starting value is chosen from the type code: true for bool, the int 0
      // for every numeric and char code, an empty string for strings, and null for anything else.
      if (dval == null) {
        switch (Type.GetTypeCode(valueType_)) {
          case TypeCode.Boolean:
            dval = true;
            break;
          case TypeCode.Byte:
          case TypeCode.SByte:
          case TypeCode.Char:
          case TypeCode.Int16:
          case TypeCode.UInt16:
          case TypeCode.Int32:
          case TypeCode.UInt32:
          case TypeCode.Int64:
          case TypeCode.UInt64:
          case TypeCode.Single:
          case TypeCode.Double:
          case TypeCode.Decimal:
            dval = 0;
            break;
          case TypeCode.String:
            dval = "";
            break;
          default:
            dval = null;
            break;
        }
      }

      loadable = ReflectionUtil.Invoke(createInstance, null, paramName, dval, null) as Loadable;

      return loadable;
    }

    #endregion

    #region Methods used for building serialized structure

    /// <summary>
    /// Writes the name, the element array, both type names and the foldout state under one-letter
    /// keys. The flag is stored as the text from bool.ToString, which bool.Parse reads back in
    /// FromJson.
    /// </summary>
    protected override JsonNode doToJson() {
      JsonNode data = Json.Create();
      data["N"] = name_;
      JsonNode loadablesData = new JsonArray();
      foreach (Loadable loadable in loadables_) {
        loadablesData.Add(loadable.toJson());
      }
      data["P"] = loadablesData;
      data["T"] = typeAsString_;
      data["C"] = loadableAsString_;
      data["F"] = foldout_.ToString();
      return data;
    }

    /// <summary>
    /// Rebuilds the elements from "P" in order, and a missing array gives an empty list. The
    /// foldout state is read only when loading for the editor. The Type fields stay null until
    /// deserializeTypes resolves them from the stored names.
    /// </summary>
    public static Loadable FromJson(JsonNode data, bool loadForEditor) {
      LoadableList newLoadable = new LoadableList {
          loadables_ = new List<Loadable>()
      };
      JsonNode jsonList = data["P"];
      if (jsonList != null) {
        foreach (JsonNode json in jsonList.Children) {
          newLoadable.loadables_.Add(Loadable.FromJson(json, loadForEditor));
        }
      }
      if (loadForEditor) {
        newLoadable.foldout_ = bool.Parse(data["F"]);
      }

      newLoadable.name_ = data["N"];
      newLoadable.typeAsString_ = data["T"];
      newLoadable.loadableAsString_ = data["C"];
      return newLoadable;
    }

    /// <summary>
    /// For each element, passes on a null for every step of its iterative load and keeps that
    /// element's first non-null result. The finished list is yielded once, as the last item.
    /// </summary>
    public static IEnumerable<Loadable> IterativeFromJson(JsonNode data, bool loadForEditor) {
      LoadableList newLoadable = new LoadableList {
          loadables_ = new List<Loadable>()
      };
      JsonNode jsonList = data["P"];
      if (jsonList != null) {
        foreach (JsonNode json in jsonList.Children) {
          Loadable item = null;
          foreach (Loadable l in Loadable.IterativeFromJson(json, loadForEditor)) {
            yield return null;
            if (l != null) {
              item = l;
              break;
            }
          }
          newLoadable.loadables_.Add(item);
        }
      }
      if (loadForEditor) {
        newLoadable.foldout_ = bool.Parse(data["F"]);
      }

      newLoadable.name_ = data["N"];
      newLoadable.typeAsString_ = data["T"];
      newLoadable.loadableAsString_ = data["C"];
      yield return newLoadable;
    }
    #endregion
  }
}
