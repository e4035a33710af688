/*
 * Wraps a Range parameter for editing and saving: CreateInstance hands the name, default and
 * callback to init, doOnGUI draws one row whose Start and End fields write straight into param_,
 * and doToJson and FromJson round-trip the name under "N" and the range as a string under "P".
 */
using System;
using Math;
using UnityEngine;
using Util;

namespace Loading {
  public class LoadableRange : LoadableParam<Range> {

    public LoadableRange() { }

    public static LoadableRange CreateInstance(string loadParamName, Range defaultVal,
        Action<object, Range> loadCallback) {
      LoadableRange loadableRange = new LoadableRange();

      loadableRange.init(loadParamName, defaultVal, loadCallback);

      return loadableRange;
    }

    protected override void doOnGUI () {
      EditorUtilWrapper.BeginHorizontal();
      EditorUtilWrapper.IndentedPrefixLabel(name_);
      EditorUtilWrapper.BeginTempIndent();
      GUIContent startLabel = new GUIContent("Start");
      GUIContent endLabel = new GUIContent("End");
      // Each label's width is set to its measured text size, so the two expanding float fields
      // split the rest of the row.
      EditorUtilWrapper.LabelField(
          startLabel,
          GUILayout.Width(GUI.skin.label.CalcSize(startLabel).x));

      param_.start_ = EditorUtilWrapper.FloatField(
          param_.start_,
          GUILayout.ExpandWidth(true));

      EditorUtilWrapper.LabelField(
          endLabel,
          GUILayout.Width(GUI.skin.label.CalcSize(endLabel).x));

      param_.end_ = EditorUtilWrapper.FloatField(
          param_.end_,
          GUILayout.ExpandWidth(true));

      // Closed in reverse order of the Begin calls above.
      EditorUtilWrapper.EndTempIndent();
      EditorUtilWrapper.EndHorizontal();
    }

    protected override JsonNode doToJson() {
      JsonNode data = Json.Create();
      data["N"] = name_;
			data["P"] = param_.ToString();
      return data;
    }

    public static Loadable FromJson(JsonNode data, bool loadForEditor) {
      
			return new LoadableRange() {
        name_ = (string)data["N"],
				param_ = Range.Parse((string)data["P"]),
      };
    }
  }
}
