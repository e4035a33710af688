using Util;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Loading {
  // A LoadableObjectSuperclass is a LoadableObject which allows the user to choose the class of the LoadableObject.
  // Instead of getting and setting the value directly, pass in a load callback.
  internal class LoadableObjectSuperclass : Loadable {
    private bool foldout_;

    // The display string of the class type of the child object, or the empty string if
    //   this LoadableObjectSuperclass is not currently displaying a child object.
    private string classAsString_;

    // The FullName of the [JsonSerializable] class type of the child object,
    // or the empty string if this LoadableObjectSuperclass is not currently displaying a child object.
    private string typeAsString_;

    // The type of the Json-serializable object that this wraps.
    private Type valueType_;

    // This type is null if there is no child object (equivalently, classAsString_.Equals("")).
    private Type classType_;
    private Type nextClassType_;

    private object loadCallback_;
    // If there is no child object, loadable_ is null.
    private Loadable loadable_;
    // These two variables are initialized then cached.
    private List<string> classNames_;
    private Dictionary<string, Type> nameToType_;

    #region Creation

    public LoadableObjectSuperclass() : base("") {
    }

    public static LoadableObjectSuperclass CreateInstance<T>(string loadParamName,
        Action<object, T> loadCallback) {
      LoadableObjectSuperclass loadableObjectSuperclass = new LoadableObjectSuperclass();
      loadableObjectSuperclass.name_ = loadParamName;
      loadableObjectSuperclass.valueType_ = typeof(T);
      loadableObjectSuperclass.typeAsString_ = loadableObjectSuperclass.valueType_.FullName;
      loadableObjectSuperclass.classAsString_ = "";

      loadableObjectSuperclass.loadable_ = null;

      loadableObjectSuperclass.loadCallback_ = loadCallback;

      loadableObjectSuperclass.classNames_ = null;
      loadableObjectSuperclass.nameToType_ = null;

      loadableObjectSuperclass.classType_ = null;
      loadableObjectSuperclass.nextClassType_ = null;
      loadableObjectSuperclass.foldout_ = true;

      loadableObjectSuperclass.initTypes();
      return loadableObjectSuperclass;
    }
    #endregion
    #region Load

    private static GUIStyle FoldoutStyle = null;
    private static void InitFoldoutStyle() {
      if (FoldoutStyle == null) {
        FoldoutStyle = new GUIStyle(EditorUtilWrapper.foldout);
        FoldoutStyle.fixedWidth = 150;
      }
    }

    public override void load(object target, Loadable valueLoadable) {
      LoadableObjectSuperclass loadableObjectSuperclass = (LoadableObjectSuperclass)valueLoadable;

      MethodInfo loadMethod =
          ReflectionUtil.GetAnyMethod(GetType(), "loadHelper", typeof(object), GetType());
      // Close the generic helper over the wrapped value type so the stored callback can be cast
      // back to Action<object, T>.
      MethodInfo loadMethodResolved = loadMethod.MakeGenericMethod(valueType_);
      ReflectionUtil.Invoke(loadMethodResolved, this, target, loadableObjectSuperclass);
    }

    public void loadHelper<T>(object target, LoadableObjectSuperclass valueLoadable) {
      // A null child value unboxes to default(T) for reference types; for a value type T the cast
      // throws.
      T val_to_load = ((T)valueLoadable.getValue());
      // The as-cast yields null if valueType_ differs from the T the instance was created with,
      // and the call below then throws.
      Action<object, T> loadCallback =
          loadCallback_ as Action<object, T>;
      loadCallback(target, val_to_load);
    }

    public override IEnumerable<VoidType> iterativeLoad(object target, Loadable valueLoadable) {
      // Yield before any reflection so each step of the load takes one iteration of the caller's
      // loop.
      yield return VoidType.VOID;

      LoadableObjectSuperclass loadableObjectSuperclass = (LoadableObjectSuperclass)valueLoadable;
      // Hack because of generics.
      MethodInfo helperMethodAny =
              ReflectionUtil.GetAnyMethod(GetType(), "iterativeLoadHelper");
      yield return VoidType.VOID;

      // Resolve the type from its stored FullName rather than valueType_, which is not restored by
      // IterativeFromJson.
      Type nonGenericSubType = ReflectionUtil.GetTypeFromFullName(typeAsString_);
      yield return VoidType.VOID;

      MethodInfo helperMethodResolved = helperMethodAny.MakeGenericMethod(nonGenericSubType);
      // Note: Can't use a cast-less invoke because we can only iterate over a non-object return.
      foreach (VoidType voidVal in (IEnumerable<VoidType>)ReflectionUtil.Invoke(helperMethodResolved,
          this, target, loadableObjectSuperclass)) {
        yield return voidVal;
      }
    }

    /// <summary>
    /// Pulls values until the child yields a non-null one; if none arrives, the callback receives
    /// default(T).
    /// </summary>
    public IEnumerable<VoidType> iterativeLoadHelper<T>(object target,
        LoadableObjectSuperclass valueLoadable) {

      T val_to_load = default(T);
      foreach (object resultVal in valueLoadable.iterativeGetValue()) {
        if (resultVal == null) {
          // Wait for value to appear in iterativeGetValue().
          yield return VoidType.VOID;
        }
        else {
          val_to_load = (T)resultVal;
          break;
        }
      }

      Action<object, T> loadCallback =
          loadCallback_ as Action<object, T>;
      loadCallback(target, val_to_load);
    }

    public override object getValue() {
      return loadable_ == null ? null : loadable_.getValue();
    }

    public override IEnumerable<object> iterativeGetValue() {
      if (loadable_ == null) {
        // A lone null tells iterativeLoadHelper no value is coming; it then calls back with
        // default(T).
        yield return null;
      }
      else {
        foreach (object value in loadable_.iterativeGetValue()) {
          yield return value;
        }
      }
    }

    // Subclasses may have a different interpretation of the default.
    // Note this will not stop you from deserializing as default, which is necessary in case
    //   some other Loadable is not default.
    public override bool isDefault(Loadable defaultLoadable) {
      // Any chosen subclass counts as non-default, whatever its own fields hold; defaultLoadable
      // is not consulted.
      return loadable_ == null;
    }

    protected override bool doIsSameType(Loadable other) {
      LoadableObjectSuperclass rhs = other as LoadableObjectSuperclass;
      // The as-cast yields null for another Loadable kind, so callers must pass only this type.
      return rhs.typeAsString_ == typeAsString_;
    }
    #endregion
    #region Update

    // Updates all the subclassed loadable so their values are set correctly.
    public override void updateLoadable() {
      if (loadable_ != null) {
        loadable_.updateLoadable();
      }
    }

    public override IEnumerable<VoidType> iterativeUpdateLoadables() {
      if (loadable_ != null) {
        foreach (VoidType voidVal in loadable_.iterativeUpdateLoadables()) {
          // One empty step per child step, so the caller can spread the update across frames.
          yield return VoidType.VOID;
        }
      }
    }
    #endregion
    #region Json

    protected override JsonNode doToJson() {
      JsonNode data = Json.Create();
      
      // Keys: N name, L child JSON (only when a child exists), C display class, T wrapped type
      // FullName, F foldout as "True"/"False".
      data["N"] = name_;
      if (loadable_ != null) {
        data["L"] = loadable_.toJson();
      }
      data["C"] = classAsString_;
      data["T"] = typeAsString_;
      data["F"] = foldout_.ToString();
      
      return data;
    }

    protected override JsonNode doToJson(Loadable defaultLoadable) {
      JsonNode data = Json.Create();

      data["N"] = name_;
      if (loadable_ != null) {
        // After FromJson both types start null, so resolve them from the stored strings before
        // building the default child.
        if (valueType_ == null || classType_ == null) {
          initTypes();
        }

        // The child is diffed against a fresh default of its own chosen class, not against
        // defaultLoadable.
        Loadable childLoadableDefault = createDefaultChildLoadable();
        data["L"] = loadable_.toJson(childLoadableDefault);
      }
      data["C"] = classAsString_;
      data["T"] = typeAsString_;
      data["F"] = foldout_.ToString();

      return data;
    }

    public new static Loadable FromJson(JsonNode data, bool loadForEditor) {
      LoadableObjectSuperclass loadableObjectSuperclass = new LoadableObjectSuperclass();
      JsonNode childData = data["L"];
      
      loadableObjectSuperclass.name_ = (string)data["N"];
      if (loadForEditor) {
        // Foldout state is editor-only; runtime loads keep false and do not need the F key.
        loadableObjectSuperclass.foldout_ = Boolean.Parse((string)data["F"]);
      }
      loadableObjectSuperclass.loadable_ =
          ((childData == null || childData == "")) ? 
          null : (Loadable.FromJson(childData, loadForEditor));
      
      loadableObjectSuperclass.classAsString_ = (string)data["C"];
      loadableObjectSuperclass.typeAsString_ = (string)data["T"];
      // Older or partial JSON may lack C or T; store "" so string comparisons and lookups never
      // meet null.
      if (loadableObjectSuperclass.classAsString_ == null) {
        loadableObjectSuperclass.classAsString_ = "";
      }
      if (loadableObjectSuperclass.typeAsString_ == null) {
        loadableObjectSuperclass.typeAsString_ = "";
      }

      return loadableObjectSuperclass;
    }

    new public static IEnumerable<Loadable> IterativeFromJson(
        JsonNode data, bool loadForEditor) {

      LoadableObjectSuperclass loadableObjectSuperclass = new LoadableObjectSuperclass();
      JsonNode childData = data["L"];
      
      loadableObjectSuperclass.name_ = (string)data["N"];
      if (loadForEditor) {
        loadableObjectSuperclass.foldout_ = Boolean.Parse((string)data["F"]);
      }
      loadableObjectSuperclass.loadable_ = null;
      if (childData != null && childData != "") {
        foreach (Loadable val in Loadable.IterativeFromJson(childData, loadForEditor)) {
          // Yield before checking so the child's own steps pass out as frames; the first non-null
          // result is the child.
          yield return null;
          if (val != null) {
            loadableObjectSuperclass.loadable_ = val;
            break;
          }
        }
      }
      
      loadableObjectSuperclass.classAsString_ = (string)data["C"];
      loadableObjectSuperclass.typeAsString_ = (string)data["T"];
      if (loadableObjectSuperclass.classAsString_ == null) {
        loadableObjectSuperclass.classAsString_ = "";
      }
      if (loadableObjectSuperclass.typeAsString_ == null) {
        loadableObjectSuperclass.typeAsString_ = "";
      }

      // Null steps mean still working; the final non-null yield is the finished instance.
      yield return loadableObjectSuperclass;
    }
    #endregion
    #region GUI

    protected override void doOnGUI() {

      if (name_ != "") {
        InitFoldoutStyle();

        // A horizontal div containing the foldout/nofoldout and subclass dropdown.
        EditorUtilWrapper.BeginHorizontal();
        
        // With a name the row gets a fixed-width foldout; without one the dropdown stands alone
        // and the child is always shown.
        foldout_ = EditorUtilWrapper.Foldout(foldout_, name_, FoldoutStyle);
        // We always build an offset of 81, which is empirically determined.
        // It just so happens that this makes the non-foldout LoadableObjectSuperclasses
        //   align perfectly with the other gui elements.
        showSubclassDropdown();
        EditorUtilWrapper.EndHorizontal();

        // The child loadable (iff it exists) is the only thing indented.
        if (foldout_) {
          EditorUtilWrapper.IncrementIndent();
          displayLoadableGUI();
          EditorUtilWrapper.DecrementIndent();
        }
      }
      // No foldout arrow.
      else {
        EditorUtilWrapper.BeginHorizontal();
        showSubclassDropdown();
        EditorUtilWrapper.EndHorizontal();
        displayLoadableGUI();
      }
      
    }
    
    // Show the subclass dropdown, which allows you to choose the subclasses.
    private void showSubclassDropdown() {
      // Lazy so instances built from JSON, whose valueType_ starts null, resolve their types on
      // first draw.
      initTypes();
      // -1 if not found.
      int curSubclassIndex = classNames_.IndexOf(classAsString_);
      
      // If curSubclassIndex was not found, pick the first one.
      if (curSubclassIndex < 0) {
        curSubclassIndex = 0;
      }

      // Fixed 81-pixel gap that lines the dropdown up with other GUI rows.
      GUILayout.Space(81);
      // No width to make this as small as possible.
      curSubclassIndex = EditorUtilWrapper.Popup(curSubclassIndex, classNames_.ToArray());

      nextClassType_ = null;
      // Index 0 is the "---Select---" placeholder, so only higher indices name a real class.
      if (curSubclassIndex > 0) {
        classAsString_ = classNames_[curSubclassIndex];
        nextClassType_ = nameToType_[classAsString_];
      }
      // If no subclass selected, reflect this in the data structure and display default string.
      else {
        classAsString_ = "";
      }
    }

    // Creates of clears the associated value of the loadableObject_.
    private void displayLoadableGUI() {
      // Compare against the dropdown's choice; a change discards the old child and builds a
      // default of the new class.
      if (classType_ != nextClassType_) {
        // Want to always force unfold when subclass changes.
        foldout_ = true;
        clearLoadable();
        classType_ = nextClassType_;
        initLoadable();
      }

      // Using the null check since loadableObject can be null if we are in the
      //   'no class chosen' state.
      if (loadable_ != null) {
        loadable_.OnGUI();
      }
    }

    // Some of these fields might be uninitialized, so initialize them.
    private void initTypes() {
      if (classNames_ == null || nameToType_ == null) {
        if (valueType_ == null) {
          valueType_ = ReflectionUtil.GetTypeFromFullName(typeAsString_);
        }

        classNames_ = new List<string>();
        nameToType_ = new Dictionary<string, Type>();
        
        // Entry 0 is the placeholder, never in nameToType_, which keeps indices aligned with
        // showSubclassDropdown.
        classNames_.Add("---Select " + valueType_.Name + " Type---");

        // Add the default type.
        String typeString = valueType_.Name;
        if (LoadableUtil.IsLoadableObject(valueType_)) {
          classNames_.Add(typeString);
          nameToType_.Add(typeString, valueType_);
        }
        List<Type> subclasses = ReflectionUtil.GetSubclasses(valueType_);
        // Sort by short name so dropdown order is stable between sessions.
        subclasses.Sort(
            (lhs, rhs) => {
              return lhs.Name.CompareTo(rhs.Name);
            });

        foreach (Type subclass in subclasses) {
          if (LoadableUtil.IsLoadableObject(subclass) ||
              LoadableUtil.IsLoadableSubclassedObject(subclass)) {
            // The base name is stripped from subclass names; e.g. with base "Enemy", "FastEnemy"
            // shows as "Fast". Two subclasses reducing to the same string make Add throw.
            String subclassString = subclass.Name.Replace(typeString, "");
            classNames_.Add(subclassString);
            nameToType_.Add(subclassString, subclass);
          }
        }

        // If we're constructing from a stored value. If classAsString_ == "", then leave
        //   classType_ null.
        if (classType_ == null && classAsString_ != "") {
          // A stored C must still name a listed class, or the dictionary lookup throws.
          classType_ = nameToType_[classAsString_];
          nextClassType_ = classType_;
        }
      }
    }

    // If loadableObject_ is non-null, sets it to null.
    private void clearLoadable() {
      if (loadable_ != null) {
        loadable_ = null;
      }
    }

    // Creates the default loadable, depending on the subclass.
    // Does nothing if classType_ is null.
    private void initLoadable() {
      if (classType_ != null) {
        loadable_ = createDefaultChildLoadable();
      }
    }

    private Loadable createDefaultChildLoadable() {
      MethodInfo helperMethodAny;
      // The base type itself is created through LoadableObjectBase, subclasses through
      // LoadableObject.
      if (classType_ == valueType_) {
        helperMethodAny = typeof(LoadableObjectBase).GetMethod("CreateInstance");
      }
      else {
        helperMethodAny = typeof(LoadableObject).GetMethod("CreateInstance");
      }
      MethodInfo helperMethodResolved = helperMethodAny.MakeGenericMethod(classType_);
      // Static call with an empty name and a null callback, so the child is only a value holder,
      // never loaded into a target.
      return ReflectionUtil.Invoke(helperMethodResolved, null, "", null)
          as Loadable;
    }
    #endregion
  }
}
