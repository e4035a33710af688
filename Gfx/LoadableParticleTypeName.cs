/*
 * Holds a particle type name chosen from the names GraphicMgr reports, shows it as an editor
 * popup, saves it as N and P in JSON, and on load hands the stored name to the callback given at
 * creation. The empty string means no type is selected.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using Loading;
using Util;

namespace Gfx {

public class LoadableParticleTypeName : Loadable {

	private string param_;
	protected Action<object, string> loadCallback_;

	/************************************************************************/
	// Static Functions
	/************************************************************************/
	public static LoadableParticleTypeName CreateInstance(string loadParamName,
		string defaultVal, Action<object, string> loadCallback) {
		LoadableParticleTypeName loadable = new LoadableParticleTypeName();
		// A null default is stored as the empty string so isDefault can call Equals on param_.
		loadable.init(loadParamName, defaultVal == null ? "" : defaultVal, loadCallback);
		return loadable;
	}

	public LoadableParticleTypeName() : base("") {
	}

	public void init(string loadParamName, string defaultVal,
		Action<object, string> loadCallback) {
		setName(loadParamName);
		param_ = defaultVal;
		loadCallback_ = loadCallback;
	}

	/************************************************************************/
	// Loadable Interface
	/************************************************************************/
	public override bool isDefault(Loadable defaultLoadable) {
		LoadableParticleTypeName otherLoadable = (LoadableParticleTypeName)defaultLoadable;
		return param_.Equals(otherLoadable.param_);
	}

	public override void load(object target, Loadable valueLoadable)
	{
		var loadable = (LoadableParticleTypeName)valueLoadable;
		// The callback comes from this instance and the name from valueLoadable, so one loadable
		// can apply another loadable's value.
		loadCallback_(target, loadable.param_);
	}

	/************************************************************************/

	protected override void doOnGUI() {
		
		EditorUtilWrapper.BeginHorizontal();
		
		List<string> typeNames = GraphicMgr.Instance.getParticleTypeNames();
		// Index 0 holds a placeholder, so real names sit at 1 and up; with names Smoke and Spark,
		// a stored Spark gives index 2.
		typeNames.Insert(0, "---Select Particle Type---");
		int selIdx = typeNames.IndexOf(param_);
		// A name not in the list, including the empty string, shows the placeholder and is cleared
		// to the empty string below.
		if (selIdx < 0) {
			selIdx = 0;
		}
		EditorUtilWrapper.BeginHorizontal();
		EditorUtilWrapper.IndentedPrefixLabel(getName());
		EditorUtilWrapper.BeginTempIndent();
		selIdx = EditorUtilWrapper.Popup(selIdx, typeNames.ToArray());
		
		EditorUtilWrapper.EndTempIndent();
		EditorUtilWrapper.EndHorizontal();
		
		if (selIdx > 0) {
			param_ = typeNames[selIdx];
		}
		else {
			param_ = "";
		}
		EditorUtilWrapper.EndHorizontal();
	}

	public override object getValue()
	{
		return param_;
	}
	
	protected override JsonNode doToJson() {
		JsonNode json = Json.Create();
		json["N"] = getName();
		json["P"] = param_;
		return json;
	}
	
	public static Loadable FromJson(JsonNode data, bool loadForEditor) {
		LoadableParticleTypeName loadable = new LoadableParticleTypeName();
		loadable.setName((string)data["N"]);
		loadable.param_ = (string)data["P"];
		return loadable;
	}
}
}
