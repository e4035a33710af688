/*
 * Keeps an editor-side copy of one type's loadable members, draws them under a collapsible title
 * in Unity's editor GUI, and pushes edited values into LoadableUtil's cached loadables. The list
 * loadables_ comes from initOrUpdateLoadables or from JSON. updateLoadables rebuilds it from a
 * fresh list and keeps earlier entries that match by name_ and isSameType. loadValues pairs the
 * cached list with loadables_ by index, so for each cached index loadables_ must hold an entry in
 * the same order. The iterative variants yield between steps so callers can spread the work over
 * several frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;
using Math;

namespace Loading
{
  public class LoadableData
  {
    /// <summary>
    /// Full type name, kept apart from loadableType_ because the JSON readers set only this string.
    /// It is what gets written under "T" and shown in the null-entry log.
    /// </summary>
    private string loadableTypeAsString_ = "";
    /// <summary>
    /// Set only through setLoadableTypeInfo, so after FromJson it stays null until
    /// initOrUpdateLoadables runs. OnGUI reads its Name for the title.
    /// </summary>
    private Type loadableType_ = null;

    // This is whether we're unfolded out or not.
    private bool foldout_;

    // The collections of c# object and thier attributes.
    private List<Loadable> loadables_;

    /// <summary>
    /// Shared by every instance and built lazily on the first OnGUI call.
    /// </summary>
    private static GUIStyle TitleStyle = null;

    /// <summary>
    /// Leaves TitleStyle null when the wrapper's foldout style is null. OnGUI then retries on later
    /// calls, and the title falls back to the default style meanwhile.
    /// </summary>
    private static void InitTitleStyle()
    {
      if (EditorUtilWrapper.foldout != null)
      {
        TitleStyle = new GUIStyle(EditorUtilWrapper.foldout);
        TitleStyle.fontSize = 12;
        TitleStyle.fontStyle = FontStyle.Bold;
      }
    }

    public LoadableData()
    {
    }

    public void OnGUI()
    {
      if (TitleStyle == null)
      {
        InitTitleStyle();
      }

      // A null entry triggers a rebuild of the list, and drawing waits until the next OnGUI call.
      if (hasNull())
      {
        updateLoadables();
        return;
      }

      displayFoldoutAndUpdateBtn();

      if (foldout_)
      {
        EditorUtilWrapper.IncrementIndent();
        // GUI.changed is cleared so only edits to these loadables are detected. If nothing
        // changed, the earlier flag is restored so changes from outer controls are not lost.
        var oldChanged = GUI.changed;
        GUI.changed = false;
        displayLoadables();

        // Apply the values when the user changes something in the editor GUI.
        if (GUI.changed)
        {
          if (LoadableUtil.GetLoadBehavior(loadableType_) == LoadBehavior.LOAD_IN_EDITOR)
          {
            loadValues();
          }
        }
        else
        {
          GUI.changed = oldChanged;
        }

        EditorUtilWrapper.DecrementIndent();
      }
    }

    /// <summary>
    /// Requires loadables_ to be non-null; only the first null index is logged.
    /// </summary>
    private bool hasNull()
    {
      var isNull = false;

      for (int i = 0, count = loadables_.Count; i < count; ++i)
      {
        var loadable = loadables_[i];
        if (loadable == null)
        {
          isNull = true;
          UnityEngine.Debug.Log((loadableType_ == null ? "Unloaded " + loadableTypeAsString_ : loadableType_.Name) + " had a null Loadable at index " + i + " of " + loadables_.Count);
          break;
        }
      }

      return isNull;
    }

    private void displayFoldoutAndUpdateBtn()
    {
      if (TitleStyle == null)
      {
        foldout_ = EditorUtilWrapper.Foldout(foldout_, loadableType_.Name);
      }
      else
      {
        foldout_ = EditorUtilWrapper.Foldout(foldout_, loadableType_.Name, TitleStyle);
      }
    }

    /// <summary>
    /// foldoutDepth counts nested foldouts inside a closed one, and only depth 0 draws. Example:
    /// closed Begin A sets depth 1, nested Begin B sets 2, its End sets 1, a field is skipped, and
    /// A's End returns to 0. An open Begin indents, and its End removes that indent.
    /// </summary>
    private void displayLoadables()
    {
      var foldoutDepth = 0;
      foreach (var loadable in loadables_)
      {
        if (loadable is LoadableFoldoutBegin)
        {
          if (foldoutDepth > 0)
          {
            ++foldoutDepth;
            continue;
          }

          var loadableFoldout = loadable as LoadableFoldoutBegin;
          loadable.OnGUI();
          var fold = (bool)loadableFoldout.getValue();
          if (fold)
          {
            EditorUtilWrapper.IncrementIndent();
          }
          else
          {
            ++foldoutDepth;
          }
        }
        else if (loadable is LoadableFoldoutEnd)
        {
          if (foldoutDepth > 0)
          {
            --foldoutDepth;
          }
          else
          {
            EditorUtilWrapper.DecrementIndent();
          }
        }
        else if (foldoutDepth == 0)
        {
          loadable.OnGUI();
        }
      }
    }

    /// <summary>
    /// Binds the type once. Passing the same type again does nothing; a different type throws.
    /// </summary>
    public void setLoadableTypeInfo(System.Type type)
    {
      if (loadableType_ == null)
      {
        loadableType_ = type;
        loadableTypeAsString_ = type.FullName;
      }
      else if (loadableType_ != type)
      {
        throw new Exception("Can't set LoadableType onto a LoadableData of a different Type");
      }
    }

    /// <summary>
    /// Always returns true. Values are loaded at once only for types whose load behaviour is
    /// LOAD_IN_EDITOR.
    /// </summary>
    public bool initOrUpdateLoadables(System.Type type)
    {
      setLoadableTypeInfo(type);

      if (loadables_ == null)
      {
        loadables_ = LoadableUtil.GetLoadables(type);
      }
      else
      {
        this.updateLoadables();
      }

      if (LoadableUtil.GetLoadBehavior(loadableType_) == LoadBehavior.LOAD_IN_EDITOR)
      {
        this.loadValues();
      }

      return true;
    }

    public void updateLoadables()
    {
      updateLoadables(false);
    }

    /// <summary>
    /// Each fresh entry takes the first old entry with the same name_. If the types match, the old
    /// entry is updated, reused in place and removed from the old list, so a second entry with that
    /// name pairs with the next old one. If the types differ, the fresh entry stays. Old entries
    /// that nothing matches are dropped. GettingCachedCount is raised only around a cached fetch.
    /// </summary>
    public void updateLoadables(bool cached)
    {
      if (cached)
      {
        ++LoadableUtil.GettingCachedCount;
      }

      List<Loadable> newLoadables = cached ? LoadableUtil.GetCachedLoadables(loadableType_) : LoadableUtil.GetLoadables(loadableType_);
      for (int i = 0, count = newLoadables.Count; i < count; ++i)
      {
        var loadable = newLoadables[i];
        for (int j = 0, count2 = loadables_.Count; j < count2; ++j)
        {
          var ploadable = loadables_[j];
          if (ploadable != null && ploadable.name_ == loadable.name_)
          {
            if (ploadable.isSameType(loadable))
            {
              ploadable.updateLoadable();
              newLoadables[i] = ploadable;
              loadables_.RemoveAt(j);
            }
            break;
          }
        }
      }

      if (cached)
      {
        --LoadableUtil.GettingCachedCount;
      }

      loadables_ = newLoadables;
    }

    public IEnumerable<VoidType> iterativeUpdateLoadables()
    {
      return this.iterativeUpdateLoadables(false);
    }
    /// <summary>
    /// Follows updateLoadables but yields once after the fetch, once per old entry compared, and
    /// once per step of a nested update.
    /// </summary>
    public IEnumerable<VoidType> iterativeUpdateLoadables(bool cached)
    {
      if (cached)
      {
        ++LoadableUtil.GettingCachedCount;
      }

      List<Loadable> newLoadables = cached ? LoadableUtil.GetCachedLoadables(loadableType_) : LoadableUtil.GetLoadables(loadableType_);
      yield return null;
      for (int i = 0, count = newLoadables.Count; i < count; ++i)
      {
        var loadable = newLoadables[i];
        for (int j = 0, count2 = loadables_.Count; j < count2; ++j)
        {
          var ploadable = loadables_[j];
          if (ploadable.name_ == loadable.name_)
          {
            if (ploadable.isSameType(loadable))
            {
              foreach (var part in ploadable.iterativeUpdateLoadables()) { yield return null; }
              newLoadables[i] = ploadable;
              loadables_.RemoveAt(j);
            }
            break;
          }
          yield return null;
        }
      }

      if (cached)
      {
        --LoadableUtil.GettingCachedCount;
      }

      loadables_ = newLoadables;
    }

    /// <summary>
    /// Each cached loadable loads from the loadables_ entry at the same index, with null as the
    /// first argument.
    /// </summary>
    public void loadValues()
    {
      var loadables = LoadableUtil.GetCachedLoadables(loadableType_);
      for (int i = 0, count = loadables.Count; i < count; ++i)
      {
        var loadable = loadables[i];
        var loadableCopy = loadables_[i];
        loadable.load(null, loadableCopy);
      }
    }

    public IEnumerable<VoidType> iterativeLoadValues()
    {
      var loadables = LoadableUtil.GetCachedLoadables(loadableType_);
      yield return null;
      for (int i = 0, count = loadables.Count; i < count; ++i)
      {
        var loadable = loadables[i];
        var loadableCopy = loadables_[i];
        // Yields each part of the nested load.
        foreach(var part in loadable.iterativeLoad(null, loadableCopy)) { yield return part; }
      }
    }

    /// <summary>
    /// Compares against a fresh GetLoadables list. Entries whose type differs from it or that equal
    /// its default are omitted.
    /// </summary>
    public JsonNode toJson()
    {
      var node = Json.Create();

      var loadables = LoadableUtil.GetLoadables(loadableType_);
      var loadablesArray = new JsonArray();

      for (int i = 0, count = loadables.Count; i < count; ++i)
      {
        var loadable = loadables[i];

        for (int j = 0, count2 = loadables_.Count; j < count2; ++j)
        {
          var ploadable = loadables_[j];

          if (ploadable.name_ == loadable.name_)
          {
            if (ploadable.isSameType(loadable) && !ploadable.isDefault(loadable))
            {
              loadablesArray.Add(ploadable.toJson(loadable));
            }
            break;
          }
        }
      }

      node["L"] = loadablesArray;
      node["T"] = loadableTypeAsString_;
      // bool.ToString gives "True" or "False", which is why the readers use bool.Parse.
      node["F"] = foldout_.ToString();

      return node;
    }

    public static LoadableData FromJson(JsonNode data, bool loadForEditor)
    {
      LoadableData loadableFile = new LoadableData();
      // An empty node returns an instance with loadables_ null and the default empty type string.
      if (data.Count > 0) // never got data from editor since it's a struct
      {
        loadableFile.loadables_ = new List<Loadable>();
        JsonNode loadables = data["L"];
        foreach (JsonNode loadable in loadables.Children)
        {
          loadableFile.loadables_.Add(Loadable.FromJson(loadable, loadForEditor));
        }

        loadableFile.loadableTypeAsString_ = ((string)data["T"]);

        // Clumsy bool.Parse. JSON booleans are broken?
        loadableFile.foldout_ = bool.Parse((string)data["F"]);
      }

      return loadableFile;
    }

    /// <summary>
    /// Yields null while working and the finished LoadableData last, so callers use the final item.
    /// </summary>
    public static IEnumerable<LoadableData> IterativeFromJson(JsonNode data, bool loadForEditor)
    {
      LoadableData loadableFile = new LoadableData();
      if (data.Count > 0) // never got data from editor since it's a struct
      {
        loadableFile.loadables_ = new List<Loadable>();
        JsonNode loadables = data["L"];
        using (var enumerator = loadables.Children.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            var child = enumerator.Current;
            // Advances the child's reader until it yields a non-null Loadable, adds it and
            // disposes the reader. A child that never yields one adds nothing.
            using (var iter = Loadable.IterativeFromJson(child, loadForEditor).GetEnumerator())
            {
              while (iter.MoveNext())
              {
                var next = iter.Current;
                yield return null;
                if (next != null)
                {
                  loadableFile.loadables_.Add(next);
                  break;
                }
              }
            }
          }
        }

        loadableFile.loadableTypeAsString_ = ((string)data["T"]);

        // Clumsy bool.Parse. JSON booleans are broken?
        loadableFile.foldout_ = bool.Parse((string)data["F"]);
      }

      yield return loadableFile;
    }
  }
}
