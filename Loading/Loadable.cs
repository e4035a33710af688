/*
 * Defines a base for values that an IMGUI editor can draw, write to a JSON node tagged with the
 * concrete type's full name, and rebuild from that node by reflection. Subclasses supply load,
 * getValue, doOnGUI and doToJson, and the base wraps their output as "V" beside the type name in
 * "T". FromJson and IterativeFromJson read "T", resolve the type, and hand the "V" payload to that
 * type's own static FromJson or IterativeFromJson. The iterative variants yield between steps so a
 * caller can advance the work one step at a time.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

using Util;


namespace Loading
{

	//
	// Loadableはエディタで読み書きできるオブジェクトです。
    // ゲーム開始手続きが行うロード、セーブにはほぼ関与しません。
	//
	// エディタ呼び出し時には toJson() -> Gui.Load(loadable) / Gui.Save() -> FromJson()が呼ばれます。
	//
	// その他のロードセーブはOpt.Ps経由で行います。
	// 両者の違いはこのクラスを経由しない点、デフォルトだろうが必ずセーブする点です。
	//
	// 例：
	// LoadableInt loadable = new LoadableInt("name", 0);
	// loadable.load(null, null);
	// var json = loadable.toJson();
	// var loaded = FromJson(json, false);
	//
	public abstract class Loadable
	{
		internal string name_;

		public abstract void load(object target, Loadable valueLoadable);
		public abstract object getValue();


		// ローダブルオブジェクト同士の依存関係をアップデートします。
		// load→Updateループの後に呼ばれる。
		public virtual void updateLoadable() {}



		protected Loadable( string name ) { name_ = name; }
		protected string getName() { return name_; }
		protected void setName( string name ) { name_ = name; }


		// iterativeLoadを使いたい場合はこれをオーバーライドしてください。
		public virtual IEnumerable<VoidType> iterativeLoad( object target, Loadable valueLoadable ) { load( target, valueLoadable ); yield break; }

		// iterativeGetValueを使いたい派生クラスはこれをオーバーライドしてください。
		public virtual IEnumerable<object> iterativeGetValue() { yield return getValue(); }


		// defaultLoadableと同値かを判定します。
		public virtual bool isDefault( Loadable defaultLoadable ) => false;


		// otherと同じ型かを判定します。
		public bool isSameType( Loadable other ) => ( other.GetType() == GetType() ) && doIsSameType( other );


		// updateLoadableをイテレータで実装したい場合はこれをオーバーライドしてください。
		public virtual IEnumerable<VoidType> iterativeUpdateLoadables() { yield break; }

		/// <summary>
		/// isSameType calls this only after the runtime types already match, so an override only
		/// needs to compare finer details.
		/// </summary>
		protected virtual bool doIsSameType( Loadable other ) => true;


		// IMGUI実装
		public void OnGUI() { var flag = GUI.changed; GUI.changed = false; doOnGUI(); if ( GUI.changed ) {} else { GUI.changed = flag; }
		}
		/// <summary>
		/// OnGUI clears GUI.changed before this runs and restores the earlier flag only if this
		/// call changed nothing, so edits made here still report upward and an unchanged draw keeps
		/// an earlier change.
		/// </summary>
		protected abstract void doOnGUI();


		// json変換
		internal JsonNode toJson()
		{
			// Storing the full type name lets FromJson find the same type again, so the result has
			// the shape {"T": type name, "V": doToJson output}.
			string name = GetType().FullName;
			var valueJson = doToJson();
			var j = Json.Create();
			j["T"] = name;
			j["V"] = valueJson;
			return j;
		}
		internal JsonNode toJson( Loadable defaultLoadable )
		{
			string name = GetType().FullName;
			var valueJson = doToJson( defaultLoadable );
			var j = Json.Create();
			j["T"] = name;
			j["V"] = valueJson;
			return j;
		}
		protected abstract JsonNode doToJson();
		/// <summary>
		/// This falls back to the plain form unless a subclass overrides it to use the default.
		/// </summary>
		protected virtual JsonNode doToJson( Loadable defaultLoadable ) { return doToJson(); }

		public static Loadable FromJson( JsonNode value, bool loadForEditor ) // ローダブル名前と、実体
		{
			Loadable loadable = null;
			if ( value != null )
			{
				string type = value["T"];

				// An empty "T" skips reflection and leaves the result null.
				if ( type != "" )
				{
					var typeObj = ReflectionUtil.GetTypeFromFullName( type );
					// The resolved type must declare a static FromJson that accepts the "V" node
					// and the editor flag, and the cast with as turns any non-Loadable result into
					// null.
					var mi = ReflectionUtil.GetAnyMethod( typeObj, "FromJson", new Type[] {} ); // Json fromJson( Json json ) // ダメだったら null

					loadable = ReflectionUtil.Invoke( mi, null, value["V"], loadForEditor ) as Loadable;
				}
			}
			return loadable;
		}

		public static IEnumerable<Loadable> IterativeFromJson( JsonNode value, bool loadForEditor ) // ローダブル名前と、実体
		{
			if ( value != null )
			{
				string type = value["T"];

				if ( type != "" )
				{
					var typeObj = ReflectionUtil.GetTypeFromFullName( type );
					// Nulls yielded here are pause points, not results, so a consumer must not
					// treat every item as a loaded Loadable.
					yield return null;
                    var iterativefromJson =
                        typeObj.GetMethod( "IterativeFromJson", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic ); // Json fromJson( Json json ) // ダメだったら null
					yield return null;

					// A type without a static IterativeFromJson, public or not, falls back to the
					// one-step FromJson.
					if ( iterativefromJson != null )
					{
						// IterativeFromJsonの反復擬似スタック
						//
						var loadables = ReflectionUtil.Invoke( iterativefromJson, null, value["V"], loadForEditor ) as IEnumerable<Loadable>;
						yield return null;
						// Items from the type's own IterativeFromJson pass through unchanged, so
						// its pauses and results mix with the ones above.
						foreach ( var loadable in loadables ) { yield return loadable; }
					}
					else
					{
						var mi = ReflectionUtil.GetAnyMethod( typeObj, "FromJson", new Type[] {} ); // Json fromJson( Json json ) // ダメだったら null
						yield return null;
						yield return ReflectionUtil.Invoke( mi, null, value["V"], loadForEditor ) as Loadable;
					}
				}
				else
				{
					// Empty or missing input still yields a single null, so the enumeration is
					// never empty.
					yield return null;
				}
			}
			else
			{
				yield return null;
			}
		}
	}
}
