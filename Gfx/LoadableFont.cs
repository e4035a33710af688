/*
 * Lets a named Font parameter be picked in an editor object field and stored as its asset path
 * under the JSON keys N and P; FromJson turns the path back into a Font.
 */
using System;
using Loading;
using Scene;
using Util;

using UnityEngine;

namespace Gfx {
public class LoadableFont : LoadableParam<Font> {

	/************************************************************************/
	// Static Functions
	/************************************************************************/
	public static LoadableFont CreateInstance(string loadParamName, Font defaultVal,
		Action<object, Font> loadCallback) {
		// A null default is replaced by a new empty Font so param_ starts non-null.
		if (defaultVal == null) {
			defaultVal = new Font();
		}
		LoadableFont loadable = new LoadableFont();
		loadable.init(loadParamName, defaultVal, loadCallback);
		return loadable;
	}


	/************************************************************************/
	// Loadable Interface
	/************************************************************************/
	protected override void doOnGUI() {
		EditorUtilWrapper.BeginHorizontal();
		EditorUtilWrapper.IndentedPrefixLabel(getName());
		EditorUtilWrapper.BeginTempIndent();
		param_ = EditorUtilWrapper.ObjectField(param_, typeof(Font), false) as Font;
		EditorUtilWrapper.EndTempIndent();
		EditorUtilWrapper.EndHorizontal();
	}

	protected override JsonNode doToJson() {
		JsonNode json = Json.Create();
		json["N"] = getName();

		// An unset font is written as an empty path, which FromJson reads back as the empty Font.
		json["P"] = param_ == null ? "" :
			EditorUtilWrapper.GetAssetPath(param_);
		
		return json;
	}

	public static Loadable FromJson(JsonNode data, bool loadForEditor) {
		LoadableFont loadable = new LoadableFont();
		// Kept as the fallback when P is null or empty.
		loadable.param_ = new Font();
		string param = (string)data["P"];
		if (param != null && param != "") {
			loadable.param_ = EditorUtilWrapper.LoadAssetAtPath<Font>(param);
		}
		loadable.setName((string)data["N"]);
		return loadable;
	}
}
}//end of namespace
