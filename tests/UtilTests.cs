/*
 * Tests the Util helpers: Json parsing and writing, the random generators, StateMachine and
 * ActionDrivenObject call order, CustomEnum names and indices, list, colour, texture, string and
 * timing helpers, RefCountMgr, ReflectionUtil, CoroutineMgr and Deck. Fruit, LogMachine, LogAction
 * and RefTarget are small subclasses and targets that record or expose what the base classes do,
 * so each test can assert on names, counts or call logs. Most tests build their own objects and
 * check exact values, including edge cases such as unknown names, empty lists, clamped factors and
 * repeated calls.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Util;
using Xunit;

namespace Tests
{
    public class Fruit : CustomEnum<Fruit>
    {
        public static readonly Fruit APPLE = new Fruit("apple");
        public static readonly Fruit PEAR = new Fruit("pear");
        /// <summary>
        /// A null name: ToString gives null and GetNames leaves it out, yet Typecast(2) still
        /// reaches it, so indices follow declaration order.
        /// </summary>
        public static readonly Fruit NONAME = new Fruit(null);
        Fruit(string name) : base(name) {}
    }

    class LogMachine : StateMachine
    {
        /// <summary>
        /// Counts onChange calls.
        /// </summary>
        public int changes_;
        public State current { get { return getCurrentState(); } }
        protected override void onChange() { changes_++; }
    }

    class LogAction : ActionDrivenObject
    {
        public readonly List<string> log_ = new List<string>();
        protected override void onStart() { log_.Add("start:" + getState()); }
        protected override void onPause() { log_.Add("pause"); }
        protected override void onResume() { log_.Add("resume"); }
        protected override void onFinish() { log_.Add("finish"); }
    }

    /// <summary>
    /// The constructor is private, so only reflection can build it; x_ starts at 1.
    /// </summary>
    class RefTarget { int x_ = 1; RefTarget() {} public int x { get { return x_; } } }

    [Collection("Engine")]
    public class UtilTests
    {
        [Fact]
        public void JsonParsesWritesAndReadsBack()
        {
            var n = Json.Create();
            n["N"] = "x";
            Assert.True(Json.Parse(n.ToString())["N"] == "x");
            const string text = "{\"T\":\"a\",\"V\":{\"N\":\"r\",\"E\":\"\"},\"L\":[\"1\",null,\"2\"]}";
            var root = Json.Parse(text);
            // Writing the parsed text back gives the same string, so key order and null list
            // entries are kept.
            Assert.Equal(text, root.ToString());
            Assert.True(root["V"]["N"] == "r");
            // A missing key equals null but not "", while the empty value E equals "" and an
            // object node does not.
            Assert.True(root["missing"] == null && !(root["missing"] == ""));
            Assert.True(root["V"]["E"] == "" && !(root["V"] == ""));
            Assert.Equal(new[] { "1", null, "2" }, root["L"].Children.Select(c => (string)c));
            // Casting root's children to string gives "a" for the string and null for the object
            // and the list.
            Assert.Equal(new[] { "a", null, null }, root.Children.Select(c => (string)c));
        }

        [Fact]
        public void JsonIterativeParseYieldsNullsThenRootOnceAndRejectsBadText()
        {
            // The 2500-character value makes IterativeParse take more than one step.
            string text = "{\"K\":\"" + new string('z', 2500) + "\"}";
            var steps = Json.IterativeParse(text).ToList();
            Assert.True(steps.Count > 1);
            // Every step before the last yields null; only the last yields the root.
            Assert.All(steps.Take(steps.Count - 1), s => Assert.True(s == null));
            Assert.Equal(2500, ((string)steps.Last()["K"]).Length);
            Assert.Throws<System.FormatException>(() => Json.Parse("{\"K\":\"open"));
            // An unclosed string and a missing closing brace both throw FormatException.
            Assert.Throws<System.FormatException>(() => Json.Parse("{\"K\":\"v\""));
        }

        [Fact]
        public void MersenneTwisterMatchesReferenceOutputs()
        {
            var gen = new RandomGenerator(1);
            // Fixed outputs for seeds 1 and 4357 pin the generator's sequence, so any change to it
            // shows here.
            Assert.Equal(new uint[] { 3796174982, 4182529786, 2180050607 }, new[] { gen.randUint(), gen.randUint(), gen.randUint() });
            Assert.Equal(3510405877u, new RandomGenerator(4357).randUint());
            Assert.False(new RandomGenerator(1).randBoolean());
            Assert.Equal(8u, new RandomGenerator(1).randUintUpto(10));
        }

        [Fact]
        public void RandomMgrNeverSeedsWithZero()
        {
            int s = 0;
            // Finds the first Unity seed whose Range(0, 1337) draw is 0 and reseeds with it, so
            // that zero draw comes next when RandomMgr is created.
            do { Random.InitState(++s); } while (Random.Range(0, 1337) != 0);
            Random.InitState(s);
            var gen = ReflectionUtil.CreateDefault<RandomMgr>().gen_;
            Assert.NotEqual(0u, gen.getSeed());
            // The OR is zero only if both outputs are zero.
            Assert.NotEqual(0u, gen.randUint() | gen.randUint());
        }

        [Fact]
        public void StateMachineStacksStates()
        {
            var log = new List<string>();
            LogState a = new LogState("A", log), b = new LogState("B", log), c = new LogState("C", log);
            var m = new LogMachine();
            m.pushState(a); m.pushState(b);
            Assert.Same(b, m.current);
            m.popState();
            Assert.Same(a, m.current);
            m.setState(c); m.popState(); m.popState();
            Assert.Null(m.current);
            // Push pauses the state below, pop exits the top and resumes the one below, and
            // popping an empty stack logs nothing.
            Assert.Equal("A.enter A.pause B.enter B.exit A.resume A.exit C.enter C.exit", string.Join(" ", log));
            // Six calls gave six changes, so the final pop on the empty stack still calls
            // onChange.
            Assert.Equal(6, m.changes_);
            log.Clear();
            m.pushState(a); m.pushState(b); m.setState(c);
            // setState exits every stacked state, top first and without resuming any, before
            // entering the new one.
            Assert.Equal("A.enter A.pause B.enter B.exit A.exit C.enter", string.Join(" ", log));
        }

        [Fact]
        public void ActionDrivenObjectLifeCycle()
        {
            var o = new LogAction();
            // Pausing before start is ignored and the state stays IDLE.
            o.pause();
            Assert.Equal(ActionState.IDLE, o.getState());
            // The second start (while paused) and the second finish are ignored; onStart already
            // sees the state as Started.
            o.start(); o.pause(); o.start(); o.resume(); o.finish(); o.finish();
            Assert.Equal("start:Started,pause,resume,finish", string.Join(",", o.log_));
            Assert.True(o.isFinished());
            o.free();
            // free puts the object back to IDLE.
            Assert.Equal(ActionState.IDLE, o.getState());
        }

        [Fact]
        public void CustomEnumValuesNamesAndTypecast()
        {
            // Typecast takes an index in declaration order, counted from 0.
            Assert.Equal(ActionState.STARTED, ActionState.Typecast(1));
            Assert.Equal(new[] { "Idle", "Started", "Paused", "Finished" }, ActionState.GetNames());
            Assert.Null(Fruit.NONAME.ToString());
            Assert.Equal(new[] { "apple", "pear" }, Fruit.GetNames());
            Assert.Same(Fruit.NONAME, Fruit.Typecast(2));
            // An unknown name throws rather than returning null.
            Assert.Throws<KeyNotFoundException>(() => Fruit.Parse("kiwi"));
        }

        [Fact]
        public void ListHelpers()
        {
            Assert.Equal(new[] { 0, 1, 2 }, ListUtil.CreateIndexList(3));
            var l = ListUtil.Create(1, 2, 3);
            // Pop takes from the end, Shift from the front, and Unshift inserts at the front.
            Assert.Equal(3, l.Pop());
            Assert.Equal(1, l.Shift());
            l.Unshift(9);
            Assert.Equal(new[] { 9, 2 }, l);
            var s = ListUtil.Create("a", "b", "c", "d");
            // The last item moves into the freed slot, so order is not kept.
            s.RemoveAtWithLastSwap(1);
            Assert.Equal(new[] { "a", "d", "c" }, s);
            // With two ints, Create takes a count and a value, unlike the three-item call above.
            Assert.Equal(new[] { 7, 7, 7 }, ListUtil.Create(3, 7));
            Assert.Throws<System.ArgumentOutOfRangeException>(() => new List<int>().Pop());
        }

        [Fact]
        public void ColorPackingAndConversion()
        {
            const uint c = 0x80FF8000;
            // The packed layout is ARGB, one byte each: 0x80 alpha, 0xFF red, 0x80 green, 0x00
            // blue.
            Assert.Equal(new uint[] { 128, 255, 128, 0 }, new[] { ColorUtil.GetAlpha(c), ColorUtil.GetRed(c), ColorUtil.GetGreen(c), ColorUtil.GetBlue(c) });
            // The colour channels are scaled by 0.5 and truncated (255 to 0x7F, 128 to 0x40), and
            // alpha becomes 0xFF.
            Assert.Equal(0xFF7F4000, ColorUtil.PreMultiplyAlpha(c, .5f));
            // Halfway from 0 to 255 is 127.5, truncated to 0x7F.
            Assert.Equal(0xFF7F7F7F, ColorUtil.LerpColor(0xFF000000, 0xFFFFFFFF, .5f));
            // A factor above 1 is clamped to the end colour.
            Assert.Equal(0xFFFFFFFF, ColorUtil.LerpColor(0xFF000000, 0xFFFFFFFF, 1.5f));
            Assert.Equal(0xFFFF7F00, ColorUtil.ToARGB(new Color(1, .5f, 0, 1)));
            // 4294901760 is 0xFFFF0000 in decimal: opaque red.
            Assert.Equal(new Color(1, 0, 0, 1), ColorUtil.Parse("4294901760"));
        }

        [Fact]
        public void DrawCircleFillsADiscRowByRow()
        {
            var pixels = new Color32[11 * 11];
            Texture2DUtil.DrawCircle(pixels, new Vector2(5, 5), 2.3f, new Color32(1, 1, 1, 1), 11, 11);
            // Rows 2 to 8 are filled, symmetric about the centre row 5, with the three middle rows
            // 7 pixels wide.
            Assert.Equal(new[] { 0, 0, 1, 5, 7, 7, 7, 5, 1, 0, 0 }, Enumerable.Range(0, 11).Select(y => pixels.Skip(y * 11).Take(11).Count(p => p.a == 1)));
        }

        [Fact]
        public void StringEncodingForXmlAndLists()
        {
            Assert.Equal("a«b»c", "a\"b\"c".ToXmlEmbeddable());
            // Every guillemet is turned back into a quote, nested ones included.
            Assert.Equal("\"x«y»z\"", "«x«y»z»".FromXmlEmbeddable());
            Assert.Equal(new[] { "a", "b" }, StringUtil.MergeFromList(new List<string> { "a", "b" }).SplitIntoList());
            // ⌠ and ⌡ mark items; nested pairs stay inside their item.
            Assert.Equal(new[] { "a⌠b⌡", "c" }, "⌠a⌠b⌡⌡⌠c⌡".SplitIntoList());
        }

        [Fact]
        public void TimeWatchCountsNestedStartsAndProfilerHandlesUnknownNames()
        {
            var w = new TimeWatch();
            // A new watch has a count of 0, so its average is 0/0 and prints NaN.
            Assert.Equal("Time : 0.00000  # : 0  Avg :     NaN  Max : 0.00000", w.ToString());
            w.start(); w.start(); w.stop();
            // Starts nest: the watch stays started until the stops match the starts.
            Assert.True(w.isStarted());
            w.stop();
            Assert.False(w.isStarted());
            Assert.Contains("# : 2", w.ToString());
            var prof = TimeProfiler.Instance;
            prof.startProfileWatch("utilTest");
            prof.stopProfileWatch("utilTest");
            // Unknown names give time -1, a stop that does not throw, and an empty watch string.
            Assert.Equal(-1, prof.getTime("nope"));
            prof.stopProfileWatch("nope");
            Assert.Equal("", prof.getWatchString("nope"));
            Assert.Equal("a (-1) is as fast as b (-1)", prof.compareString("a", "b"));
        }

        [Fact]
        public void RefCountDropsToZeroOnce()
        {
            var o = new object();
            var refs = RefCountMgr.Instance;
            refs.incRef(o);
            refs.incRef(o);
            Assert.False(refs.decRef(o));
            // decRef returns true when the count reaches zero; the object is then no longer
            // tracked, so a further decRef throws.
            Assert.True(refs.decRef(o));
            Assert.Throws<KeyNotFoundException>(() => refs.decRef(o));
        }

        [Fact]
        public void ReflectionSetsFieldsAndFindsSubclasses()
        {
            var t = ReflectionUtil.CreateDefault<RefTarget>();
            Assert.Equal(1, t.x);
            ReflectionUtil.SetVarByName<RefTarget, int>(t, 5, "x_");
            // An unknown field name is silently ignored.
            ReflectionUtil.SetVarByName<RefTarget, int>(t, 6, "nope");
            Assert.Equal(5, t.x);
            Assert.Contains(typeof(Glitch.EngineState), typeof(State).GetDirectSubclasses());
            // Only immediate subclasses are listed: LogState derives from EngineState, which
            // derives from State.
            Assert.DoesNotContain(typeof(LogState), typeof(State).GetDirectSubclasses());
            Assert.Contains(typeof(LogState), typeof(Glitch.EngineState).GetDirectSubclasses());
        }

        [Fact]
        public void CoroutineMgrRunsACoroutineOneStepPerFrame()
        {
            CoroutineMgr.Instance.StartCoroutine(Steps());
            // StartCoroutine runs the first step at once, and each Player.Step then runs one more.
            Assert.Equal(1, steps_);
            UnityEngine.StandIn.Player.Step();
            Assert.Equal(2, steps_);
            UnityEngine.StandIn.Player.Step();
            Assert.Equal(3, steps_);
        }

        /// <summary>
        /// An instance field; xUnit gives each test a new instance, so it starts at 0.
        /// </summary>
        int steps_;
        IEnumerator Steps()
        {
            for (steps_ = 1; steps_ < 3; steps_++) yield return null;
        }

        [Fact]
        public void DeckDealsEachCardOncePerRound()
        {
            var deck = new Deck<int>(new[] { 1, 2, 3, 4, 5 });
            for (int round = 0; round < 3; round++)
                Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Enumerable.Range(0, 5).Select(i => deck.drawNext()).OrderBy(i => i));
        }
    }
}
