/*
 * Checks engine start-up and its state stack. Each LogState writes its lifecycle calls into one
 * shared list, and the test compares the joined list against the sequences expected. LogState
 * pushes its next_ state from an update with nonzero time, so the test can see pause, enter, exit
 * and resume in the order the engine makes them.
 */
using System.Collections.Generic;
using Glitch;
using Math;
using Util;
using Xunit;

namespace Tests
{
    public class LogState : EngineState
    {
        /// <summary>
        /// name_ tags each entry, and log_ is the one list that every LogState of a test shares, so
        /// the joined log shows the order of calls across states.
        /// </summary>
        readonly string name_; readonly List<string> log_;
        public EngineState next_;
        public LogState(string name, List<string> log) { name_ = name; log_ = log; }
        protected override void enter() { log_.Add(name_ + ".enter"); }
        protected override void exit() { log_.Add(name_ + ".exit"); }
        protected override void pause() { log_.Add(name_ + ".pause"); }
        protected override void resume() { log_.Add(name_ + ".resume"); }
        protected override void updateGraphics(float t) { log_.Add(name_ + ".gfx(" + t + ")"); }
        protected override void update(float t)
        {
            log_.Add(name_ + ".update(" + t + ")");
            // The t > 0 guard stops the zero-time updates made by start from pushing S2 early.
            // Clearing next_ makes the push happen only once.
            if (t > 0 && next_ != null) {
                Engine.Instance.pushState(next_);
                next_ = null;
            }
        }
    }

    /// <summary>
    /// Tests in the same xUnit collection run one at a time, so these tests never touch the engine
    /// singleton at the same moment.
    /// </summary>
    [Collection("Engine")]
    public class GlitchTests
    {
        [Fact]
        public void EngineInitStartsAndSettlesStateChangesBeforeDrawing()
        {
            var constants = new EngineConstants(new AABBox(800, 600), EngineInputMode.TOUCH, 30);
            EngineConstants seen = null;
            Engine.Instance.registerInitCallback(() => seen = EngineConstants.Instance);
            Engine.Instance.init(constants);
            Assert.Same(constants, seen);
            Assert.Equal(30, UnityEngine.Application.targetFrameRate);
            Assert.Equal(UnityEngine.SleepTimeout.NeverSleep, UnityEngine.Screen.sleepTimeout);

            var log = new List<string>();
            var s1 = new LogState("S1", log);
            s1.next_ = new LogState("S2", log);
            Engine.Instance.start(s1);
            // Start enters S1, updates it twice with zero time and then draws it. S2 is not pushed
            // because both updates have t = 0.
            Assert.Equal("S1.enter S1.update(0) S1.update(0) S1.gfx(0)", string.Join(" ", log));
            log.Clear();
            Engine.Instance.update(0.5f);
            // The 0.5 update pushes S2, which pauses S1, enters S2 and gives S2 a zero-time
            // update. The draw then goes to S2 with the frame's 0.5.
            Assert.Equal("S1.update(0.5) S1.pause S2.enter S2.update(0) S2.gfx(0.5)", string.Join(" ", log));
            log.Clear();
            Engine.Instance.popState();
            Engine.Instance.update(0.25f);
            // After the pop, S1 resumes and takes the 0.25 update, and a zero-time update follows
            // before the draw. next_ is already null, so nothing is pushed again.
            Assert.Equal("S2.exit S1.resume S1.update(0.25) S1.update(0) S1.gfx(0.25)", string.Join(" ", log));
        }
    }
}
