/*
 * Keeps a low-resolution and a high-resolution Sprite asset path for one named parameter and
 * resolves one of them on each getValue call, choosing by whether Screen.height is under
 * HIGH_RES_HEIGHT. Editor drawing offers a Low and a High sprite field and converts edits into
 * paths, while JSON stores them as LP and HP with the name under N.
 */
using UnityEngine;
using System;
using Loading;
using Util;

namespace Gfx {
public class LoadableResDependentSprite : Loadable {
	
	protected string lowParam_;
	protected string highParam_;
	protected Action<object, Sprite> loadCallback_ = null;

	//Gui variables
	private Sprite lowGuiSprite_;
	private Sprite highGuiSprite_;

	protected LoadableResDependentSprite() 
		:base("")
	{
	}

	public static LoadableResDependentSprite CreateInstance(string loadParamName,
		Action<object, Sprite> loadCallback)
	{
		LoadableResDependentSprite loadable = new LoadableResDependentSprite();
		loadable.setName(loadParamName);
		// Both paths start empty, which is the state isDefault checks for.
		loadable.highParam_ = "";
		loadable.lowParam_ = "";
		loadable.loadCallback_ = loadCallback;
		return loadable;
	}

	public override bool isDefault(Loadable defaultLoadable)
	{
		return lowParam_ == "" && highParam_ == "";
	}

	public override void load(object target, Loadable valueLoadable)
	{
		var loadable = (LoadableResDependentSprite)valueLoadable;
		// Each load call reloads the asset by path through getValue, so the callback can receive
		// null for an empty path.
		loadCallback_(target, (Sprite)loadable.getValue());
	}

	public override object getValue()
	{
		// At exactly HIGH_RES_HEIGHT the high path is used, since only heights strictly below it
		// pick the low one.
		if (Screen.height < ResDependentConstants.HIGH_RES_HEIGHT) {
			if (lowParam_ == null || lowParam_ == "") return null;
			return EditorUtilWrapper.LoadAssetAtPath<Sprite>(lowParam_);	
		}
		if (highParam_ == null || highParam_ == "") return null;
		return EditorUtilWrapper.LoadAssetAtPath<Sprite>(highParam_);
	}


	protected override void doOnGUI()
	{
		// Sprite fields start empty after FromJson or CreateInstance; this loads them from the
		// stored paths before drawing.
		initGuiSprites ();
		EditorUtilWrapper.BeginHorizontal();
		EditorUtilWrapper.IndentedPrefixLabel(getName());
		GUIContent guiLow = new GUIContent("Low");
		GUIContent guiHigh = new GUIContent("High");
		EditorUtilWrapper.BeginTempIndent();
		EditorUtilWrapper.LabelField(guiLow, GUILayout.Width(GUI.skin.label.CalcSize(guiLow).x));
		lowGuiSprite_ = EditorUtilWrapper.ObjectField(
			lowGuiSprite_, typeof(Sprite), false, GUILayout.ExpandWidth(true)) as Sprite;
		EditorUtilWrapper.LabelField(guiHigh, GUILayout.Width(GUI.skin.label.CalcSize(guiHigh).x));
		highGuiSprite_ = EditorUtilWrapper.ObjectField(
			highGuiSprite_, typeof(Sprite), false, GUILayout.ExpandWidth(true)) as Sprite;
		// Only an edit reported by the GUI rewrites the paths, and both are recomputed together
		// from the current fields.
		if(GUI.changed) {
			lowParam_ = lowGuiSprite_ == null ? "" : EditorUtilWrapper.GetAssetPath(lowGuiSprite_);
			highParam_ = highGuiSprite_ == null ? "" : EditorUtilWrapper.GetAssetPath(highGuiSprite_);
		}
		EditorUtilWrapper.EndTempIndent();
		EditorUtilWrapper.EndHorizontal();
	}

	private void initGuiSprites() {
		if (lowGuiSprite_ == null && lowParam_ != null && lowParam_ != "") {
			lowGuiSprite_ = EditorUtilWrapper.LoadAssetAtPath<Sprite>(lowParam_);
			// Clearing a path that does not resolve stops later draws from retrying the load and
			// makes the next save write it as empty.
			if(lowGuiSprite_ == null) lowParam_ = "";
		}
		if (highGuiSprite_ == null && highParam_ != null && highParam_ != "") {
			highGuiSprite_ = EditorUtilWrapper.LoadAssetAtPath<Sprite>(highParam_);
			if(highGuiSprite_ == null) highParam_ = "";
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
		LoadableResDependentSprite loadable = new LoadableResDependentSprite();
		loadable.setName((string)data["N"]);
		loadable.lowParam_ = (string)data["LP"];
		loadable.highParam_ =  (string)data["HP"];
		return loadable;
	}
}
}
