using Glitch;
using Scene;

namespace Game
{
    /// <summary>
    /// The engine's first state. The loading screen hands over with the screen covered, so
    /// entering shows the menu viewport and uncovers it.
    /// </summary>
    public class MenuState : EngineState
    {
        public static readonly MenuState Instance = new MenuState();

        private MenuState()
        {
        }

        protected override void enter()
        {
            SceneMgr.Instance.showViewport(ViewportType.MENU);
            TransitionMgr.Instance.fadeIn();
        }

        protected override void update(float elapsedTime)
        {
            TransitionMgr.Instance.update(elapsedTime);
        }

        protected override void updateGraphics(float elapsedTime)
        {
            SceneMgr.Instance.updateGraphics(elapsedTime);
        }
    }
}
