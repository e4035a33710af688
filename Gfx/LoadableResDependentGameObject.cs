/*
 * Stores two prefab asset paths for one named parameter, a low-resolution one and a
 * high-resolution one, and picks between them by the current screen height when its value is read.
 * Editor drawing shows two object fields and turns the chosen assets into paths, and JSON keeps
 * those paths under LP and HP beside the name N. load hands the chosen GameObject to the callback
 * set in CreateInstance.
 */
using UnityEngine;
using System;
using Loading;
using Util;

namespace Gfx {
public class LoadableResDependentGameObject : Loadable {
	
	protected string lowParam_;
	protected string highParam_;
	protected Action<object, GameObject> loadCallback_ = null;

	//Gui variables
	private GameObject lowGuiGameObject_;
	private GameObject highGuiGameObject_;

	protected LoadableResDependentGameObject() 
		:base("")
	{
	}

	public static LoadableResDependentGameObject CreateInstance(string loadParamName,
		Action<object, GameObject> loadCallback)
	{
		LoadableResDependentGameObject loadable = new LoadableResDependentGameObject();
		loadable.setName(loadParamName);
		loadable.highParam_ = "";
		loadable.lowParam_ = "";
		loadable.loadCallback_ = loadCallback;
		return loadable;
	}

	public override bool isDefault(Loadable defaultLoadable)
	{
		// Default means neither path is set; the argument is not consulted.
		return lowParam_ == "" && highParam_ == "";
	}

	public override void load(object target, Loadable valueLoadable)
	{
		var loadable = (LoadableResDependentGameObject)valueLoadable;
		// The value may be null when the path for the current resolution is empty.
		loadCallback_(target, (GameObject)loadable.getValue());
	}

	public override object getValue()
	{
		// Screens shorter than HIGH_RES_HEIGHT use the low path only, so a setup with just HP
		// filled yields null there.
		if (Screen.height < ResDependentConstants.HIGH_RES_HEIGHT) {
			if (lowParam_ == null || lowParam_ == "") return null;
			return EditorUtilWrapper.LoadAssetAtPath<GameObject>(lowParam_);
		}
		if (highParam_ == null || highParam_ == "") return null;
		return EditorUtilWrapper.LoadAssetAtPath<GameObject>(highParam_);
	}


	protected override void doOnGUI()
	{
		// Fills the cached objects from the stored paths first, so fields loaded from JSON show
		// their assets.
		initGuiGameObjects ();
		EditorUtilWrapper.BeginHorizontal();
		EditorUtilWrapper.IndentedPrefixLabel(getName());
		GUIContent guiLow = new GUIContent("Low");
		GUIContent guiHigh = new GUIContent("High");
		EditorUtilWrapper.BeginTempIndent();
		EditorUtilWrapper.LabelField(guiLow, GUILayout.Width(GUI.skin.label.CalcSize(guiLow).x));
		lowGuiGameObject_ = EditorUtilWrapper.ObjectField(
			lowGuiGameObject_, typeof(GameObject), false, GUILayout.ExpandWidth(true)) as GameObject;
		EditorUtilWrapper.LabelField(guiHigh, GUILayout.Width(GUI.skin.label.CalcSize(guiHigh).x));
		highGuiGameObject_ = EditorUtilWrapper.ObjectField(
			highGuiGameObject_, typeof(GameObject), false, GUILayout.ExpandWidth(true)) as GameObject;
		// Paths are rebuilt from both fields only when the GUI reports an edit; a cleared field
		// stores an empty path.
		if(GUI.changed) {
			lowParam_ = lowGuiGameObject_ == null ? "" : EditorUtilWrapper.GetAssetPath(lowGuiGameObject_);
			highParam_ = highGuiGameObject_ == null ? "" : EditorUtilWrapper.GetAssetPath(highGuiGameObject_);
		}
		EditorUtilWrapper.EndTempIndent();
		EditorUtilWrapper.EndHorizontal();
	}

	private void initGuiGameObjects() {
		if (lowGuiGameObject_ == null && lowParam_ != null && lowParam_ != "") {
			lowGuiGameObject_ = EditorUtilWrapper.LoadAssetAtPath<GameObject>(lowParam_);
			// A path whose asset cannot be loaded is dropped, so the next save writes it as empty.
			if(lowGuiGameObject_ == null) lowParam_ = "";
		}
		if (highGuiGameObject_ == null && highParam_ != null && highParam_ != "") {
			highGuiGameObject_ = EditorUtilWrapper.LoadAssetAtPath<GameObject>(highParam_);
			if(highGuiGameObject_ == null) highParam_ = "";
		}
	}

	protected override JsonNode doToJson()
	{
		JsonNode json = Json.Create();
		json["N"] = getName();
		json["LP"] = lowParam_ == null ? "" : lowParam_;
		json["HP"] = highParam_ == null ? "" : highParam_;
		return json;
	}

	public static Loadable FromJson(JsonNode data, bool loadForEditor) {
		LoadableResDependentGameObject loadable = new LoadableResDependentGameObject();
		loadable.setName((string)data["N"]);
		loadable.lowParam_ = (string)data["LP"];
		loadable.highParam_ =  (string)data["HP"];
		return loadable;
	}
}
}
