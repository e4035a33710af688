using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Loading;
using Math;
using UnityEditor;
using UnityEngine;
using UnityEngine.StandIn;
using Util;
using Xunit;
using Range = Math.Range;

namespace Tests {
	public enum LoadingTestEnum { Zero, One, Two }

	/// <summary>
	/// The constructor is private, so PLAIN and FANCY are the only instances, and AssertLoaded
	/// checks Kind by reference against FANCY.
	/// </summary>
	public class LoadingTestKind : CustomEnum<LoadingTestKind> {
		public static readonly LoadingTestKind PLAIN = new LoadingTestKind("Plain");
		public static readonly LoadingTestKind FANCY = new LoadingTestKind("Fancy");
		LoadingTestKind(string name) : base(name) {}
	}

	public class LoadingTestItem {
		internal int count_;
		static List<Loadable> GetLoadableParams() {
			return new List<Loadable> { LoadableInt.CreateInstance("Count", 1, LoadableUtil.SetVarByNameCallback<LoadingTestItem, int>("count_")) };
		}
	}

	public struct LoadingTestPoint {
		internal int x_;
		static List<Loadable> GetLoadableParams() {
			return new List<Loadable> { LoadableInt.CreateInstance("X", 0, LoadableUtil.SetVarByNameCallback<LoadingTestPoint, int>("x_")) };
		}
	}

	/// <summary>
	/// The base type has no loadables of its own; the data file picks the subtype, which
	/// AssertLoaded expects to be a circle with radius 3.
	/// </summary>
	public class LoadingTestShape {}

	public class LoadingTestShapeCircle : LoadingTestShape {
		internal float radius_;
		static List<Loadable> GetLoadableParams() {
			return new List<Loadable> { LoadableFloat.CreateInstance("Radius", 1f, LoadableUtil.SetVarByNameCallback<LoadingTestShapeCircle, float>("radius_")) };
		}
	}

	/// <summary>One field of every Loadable kind; Assets/Resources/Data/LoadingTestDataJson.txt sets each off its default.</summary>
	public class LoadingTestData : LoadableDataObject {
		/// <summary>
		/// These fields are static, so loaded values outlive a test; every test that checks them
		/// calls Clear first.
		/// </summary>
		internal static int Int; internal static uint Uint; internal static float Float; internal static double Double;
		internal static bool Bool; internal static string Str; internal static Vector2 V2; internal static Vector3 V3; internal static Vector4 V4;
		internal static Color Col; internal static Range Rng; internal static AABBox Box; internal static LoadingTestEnum En;
		internal static LoadingTestKind Kind; internal static List<uint> Ids; internal static LoadingTestItem Item; internal static LoadingTestPoint Point; internal static LoadingTestShape Shape;
		internal static Sprite Spr; internal static Material Mat; internal static AudioClip Clip; internal static GameObject Go;

		static Action<object, T> Set<T>(string field) { return LoadableUtil.SetVarByNameCallback<LoadingTestData, T>(field); }

		/// <summary>
		/// Each default here must differ from the file's value: the round-trip theory expects no
		/// entry for a default and an entry for every name in its list.
		/// </summary>
		static List<Loadable> GetLoadables() {
			return new List<Loadable> {
				LoadableInt.CreateInstance("Int", 0, Set<int>("Int")),
				LoadableUint.CreateInstance("Uint", 0, Set<uint>("Uint")),
				LoadableFloat.CreateInstance("Float", 0f, Set<float>("Float")),
				LoadableDouble.CreateInstance("Double", 0, Set<double>("Double")),
				LoadableBool.CreateInstance("Bool", false, Set<bool>("Bool")),
				LoadableString.CreateInstance("Str", "", Set<string>("Str")),
				LoadableVector2.CreateInstance("V2", Vector2.zero, Set<Vector2>("V2")),
				LoadableVector3.CreateInstance("V3", new Vector3(), Set<Vector3>("V3")),
				LoadableVector4.CreateInstance("V4", new Vector4(), Set<Vector4>("V4")),
				LoadableColor.CreateInstance("Col", Color.white, Set<Color>("Col")),
				LoadableRange.CreateInstance("Rng", new Range(0f, 1f), Set<Range>("Rng")),
				LoadableAABBox.CreateInstance("Box", new AABBox(1f, 1f), Set<AABBox>("Box")),
				LoadableEnum.CreateInstance("En", LoadingTestEnum.Zero, Set<LoadingTestEnum>("En")),
				LoadableCustomEnum.CreateInstance("Kind", LoadingTestKind.PLAIN, Set<LoadingTestKind>("Kind")),
				LoadableList.CreateInstance<uint>("Ids", null, Set<List<uint>>("Ids")),
				LoadableObject.CreateInstance<LoadingTestItem>("Item", Set<LoadingTestItem>("Item")),
				LoadableObject.CreateInstance<LoadingTestPoint>("Point", Set<LoadingTestPoint>("Point")),
				LoadableObject.CreateInstance<LoadingTestShape>("Shape", Set<LoadingTestShape>("Shape")),
				LoadableSprite.CreateInstance("Spr", null, Set<Sprite>("Spr")),
				LoadableMaterial.CreateInstance("Mat", null, Set<Material>("Mat")),
				LoadableAudioClip.CreateInstance("Clip", null, Set<AudioClip>("Clip")),
				LoadableGameObject.CreateInstance("Go", null, Set<GameObject>("Go")),
			};
		}

		/// <summary>
		/// Several reset values differ from the Loadable defaults (Str null rather than "", Rng
		/// 0..0 rather than 0..1, Box 0,0 rather than 1,1), so a field the loader never touched
		/// fails AssertLoaded.
		/// </summary>
		internal static void Clear() {
			Int = 0; Uint = 0; Float = 0f; Double = 0; Bool = false; Str = null; V2 = Vector2.zero; V3 = new Vector3(); V4 = new Vector4();
			Col = Color.white; Rng = new Range(0f, 0f); Box = new AABBox(0f, 0f); En = LoadingTestEnum.Zero; Kind = null; Ids = null;
			Item = null; Point = new LoadingTestPoint(); Shape = null; Spr = null; Mat = null; Clip = null; Go = null;
		}
	}

	public class LoadingTestBgData : LoadableDataObject {
		internal static float Speed;

		static List<Loadable> GetLoadables() {
			return new List<Loadable> { LoadableFloat.CreateInstance("Speed", 1f, LoadableUtil.SetVarByNameCallback<LoadingTestBgData, float>("Speed")) };
		}

		/// <summary>
		/// iterativeInit(true) leaves this type out, and updateLoading finishes it later;
		/// init(false) loads it straight away.
		/// </summary>
		static LoadBehavior GetLoadBehavior() { return LoadBehavior.LOAD_IN_BACKGROUND; }
	}

	/// <summary>
	/// The data files are read from the output folder's copy of Assets/Resources (the working
	/// directory, as the project folder is for Unity's editor).
	/// </summary>
	[Collection("Engine")]
	public class LoadingTests {
		/// <summary>
		/// This is a relative path, so it resolves against the working directory.
		/// </summary>
		const string DataPath = "Assets/Resources/Data/LoadingTestDataJson.txt";

		static void AssertLoaded() {
			Assert.Equal(7, LoadingTestData.Int);
			// This is above int.MaxValue, so Uint has to be read as unsigned.
			Assert.Equal(3000000000u, LoadingTestData.Uint);
			Assert.Equal(0.25f, LoadingTestData.Float);
			Assert.Equal(2.5, LoadingTestData.Double);
			Assert.True(LoadingTestData.Bool);
			Assert.Equal("hello", LoadingTestData.Str);
			Assert.Equal(new Vector2(1.5f, -2f), LoadingTestData.V2);
			Assert.Equal(new Vector3(1f, 2f, 3f), LoadingTestData.V3);
			Assert.Equal(new Vector4(1f, 2f, 3f, 4f), LoadingTestData.V4);
			Assert.Equal(0xFF336699u, LoadingTestData.Col.ToARGB());
			Assert.Equal((1f, 2f), (LoadingTestData.Rng.start_, LoadingTestData.Rng.end_));
			// The box is checked field by field in the order left, top, right, bottom.
			Assert.Equal((0f, 0f, 10f, 5f), (LoadingTestData.Box.l_, LoadingTestData.Box.t_, LoadingTestData.Box.r_, LoadingTestData.Box.b_));
			Assert.Equal(LoadingTestEnum.Two, LoadingTestData.En);
			Assert.Same(LoadingTestKind.FANCY, LoadingTestData.Kind);
			Assert.Equal(new List<uint> { 3, 5 }, LoadingTestData.Ids);
			Assert.Equal(4, LoadingTestData.Item.count_);
			Assert.Equal(6, LoadingTestData.Point.x_);
			Assert.Equal(3f, Assert.IsType<LoadingTestShapeCircle>(LoadingTestData.Shape).radius_);
			Assert.Equal(new[] { "Sprite", "Material", "Clip", "Thing" },
				new UnityEngine.Object[] { LoadingTestData.Spr, LoadingTestData.Mat, LoadingTestData.Clip, LoadingTestData.Go }.Select(o => o.name));
		}

		[Fact]
		public void InitLoadsEveryDataObjectIntoItsFields() {
			LoadingTestData.Clear();
			LoadingTestBgData.Speed = 0f;
			LoadableMgr.Instance.init(false);
			AssertLoaded();
			Assert.Equal(2.5f, LoadingTestBgData.Speed);
		}

		[Fact]
		public void IterativeInitLeavesBackgroundTypesToUpdateLoading() {
			LoadingTestData.Clear();
			LoadingTestBgData.Speed = 0f;
			// Enumerating drives the load; the step values are unused.
			foreach (VoidType step in LoadableMgr.Instance.iterativeInit(true)) {}
			AssertLoaded();
			Assert.Equal(0f, LoadingTestBgData.Speed);
			Assert.False(LoadableMgr.Instance.isFinishedBackgroundLoad());
			// The cap of 100 updates keeps a stalled background load from hanging the test, which
			// then fails on the Speed check.
			for (int i = 0; i < 100 && !LoadableMgr.Instance.isFinishedBackgroundLoad(); ++i) {
				LoadableMgr.Instance.updateLoading(0.01f);
			}
			Assert.Equal(2.5f, LoadingTestBgData.Speed);
		}

		/// <summary>
		/// Returns the serialized entry whose V.N equals name, or null when no entry has that name.
		/// </summary>
		static string Entry(JsonNode data, string name) {
			foreach (JsonNode entry in data["L"].Children) {
				if (entry["V"]["N"] == name) {
					return entry.ToString();
				}
			}
			return null;
		}

		/// <summary>
		/// Point is left out of this list; only its loaded value is checked, in AssertLoaded.
		/// </summary>
		[Theory]
		[InlineData("Int")] [InlineData("Uint")] [InlineData("Float")] [InlineData("Double")] [InlineData("Bool")] [InlineData("Str")]
		[InlineData("V2")] [InlineData("V3")] [InlineData("V4")] [InlineData("Col")] [InlineData("Rng")] [InlineData("Box")]
		[InlineData("En")] [InlineData("Kind")] [InlineData("Ids")] [InlineData("Item")] [InlineData("Shape")]
		[InlineData("Spr")] [InlineData("Mat")] [InlineData("Clip")] [InlineData("Go")]
		public void EachKindIsWrittenAsReadAndOnlyWhenNotDefault(string name) {
			JsonNode file = Json.Parse(File.ReadAllText(DataPath));
			LoadableData data = LoadableData.FromJson(file, true);
			data.initOrUpdateLoadables(typeof(LoadingTestData));
			Assert.NotNull(Entry(file, name));
			Assert.Equal(Entry(file, name), Entry(data.toJson(), name));

			// A fresh LoadableData holds only defaults, so it must write no entry for any name.
			LoadableData defaults = new LoadableData();
			defaults.initOrUpdateLoadables(typeof(LoadingTestData));
			Assert.Null(Entry(defaults.toJson(), name));
		}

		[Fact]
		public void EntriesWithNoTypeAreDroppedWhenTheEditorRebuildsTheList() {
			string text = File.ReadAllText(DataPath);
			// Adds an entry with an empty "T" at the head of the top-level list and at the head of
			// Item's params; both rebuild paths must drop them to match the file.
			string stale = text.Replace("\"L\": [", "\"L\": [{\"T\": \"\"},").Replace("\"N\": \"Item\", \"P\": [", "\"N\": \"Item\", \"P\": [{\"T\": \"\"},");
			LoadableData data = LoadableData.FromJson(Json.Parse(stale), true);
			data.setLoadableTypeInfo(typeof(LoadingTestData));
			data.OnGUI();
			Assert.Equal(Entry(Json.Parse(text), "Item"), Entry(data.toJson(), "Item"));

			// Last() runs the iterative parse to its end.
			data = LoadableData.IterativeFromJson(Json.Parse(stale), true).Last();
			data.setLoadableTypeInfo(typeof(LoadingTestData));
			foreach (VoidType step in data.iterativeUpdateLoadables()) {}
			Assert.Equal(Entry(Json.Parse(text), "Item"), Entry(data.toJson(), "Item"));
		}

		[Fact]
		public void EditorWindowEditsThroughItsGuiAndSavesOnTheSaveButton() {
			string before = File.ReadAllText(DataPath);
			// Saving must leave IN_GAME_MODE as it found it.
			bool inGameMode = EditorUtilWrapper.IN_GAME_MODE;
			LoadableDataWindow window = EditorWindow.GetWindow<LoadableDataWindow>();
			try {
				window.SendEvent(new Event());
				User.Type("Int", 12);
				User.Press("Add new element to Ids");
				window.SendEvent(new Event());
				// Edits stay in the window until Save; the file is unchanged so far.
				Assert.Equal(before, File.ReadAllText(DataPath));
				User.Press("Save");
				window.SendEvent(new Event());
				Assert.Equal(inGameMode, EditorUtilWrapper.IN_GAME_MODE);

				LoadingTestData.Clear();
				LoadableData saved = LoadableData.FromJson(Json.Parse(File.ReadAllText(DataPath)), false);
				saved.setLoadableTypeInfo(typeof(LoadingTestData));
				saved.updateLoadables();
				saved.loadValues();
				Assert.Equal(12, LoadingTestData.Int);
				Assert.Equal(3000000000u, LoadingTestData.Uint);
				// The added element takes the uint default 0 and goes at the end.
				Assert.Equal(new List<uint> { 3, 5, 0 }, LoadingTestData.Ids);
			} finally {
				// Restores the file even when an assertion fails, so other tests read the original
				// data.
				File.WriteAllText(DataPath, before);
			}
		}
	}
}
