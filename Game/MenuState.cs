using System.Collections.Generic;
using Glitch;
using Gfx;
using Input;
using Math;
using Scene;
using Sound;
using UnityEngine;
using Util;

namespace Game
{
    /// <summary>
    /// The engine's first state. The loading screen hands over with the screen covered, so
    /// entering shows the menu viewport and uncovers it. The menu lists a button per map; a click
    /// runs that map's match here, and the menu comes back once the match has ended.
    /// </summary>
    public class MenuState : EngineState
    {
        public static readonly MenuState Instance = new MenuState();

        private static readonly float BUTTON_SPACING = 30f;

        private List<UiButton> mapBtns_ = new List<UiButton>();
        private bool matchEnded_;

        private MenuState()
        {
        }

        protected override void enter()
        {
            SceneMgr.Instance.showViewport(ViewportType.MENU);
            TransitionMgr.Instance.fadeIn();
            showMapButtons();
        }

        private void showMapButtons()
        {
            AABBox dims = ViewportType.MENU.getDims();
            List<MapData> maps = WorldMap.Instance.getMaps();
            for (int i = 0; i < maps.Count; ++i)
            {
                MapData map = maps[i];
                Vector2 pos = new Vector2(dims.center_.x, dims.t_ + (i + 1) * BUTTON_SPACING);
                mapBtns_.Add(new UiButton(map.getMapType().name_ + " " + (map.getId() + 1), SceneType.MENU, pos, () => startMatch(map)));
            }
        }

        private void startMatch(MapData map)
        {
            foreach (UiButton btn in mapBtns_)
            {
                btn.free();
            }
            mapBtns_.Clear();
            GameMgr.Instance.startNewGame(map, signalPause);
            GameMgr.Instance.getGame().addEventListener(GameEventType.GAME_END.flag_, onGameEnd);
        }

        private void signalPause()
        {
            Game game = GameMgr.Instance.getGame();
            if (game.getState() == ActionState.PAUSED)
            {
                game.resume();
            }
            else
            {
                game.pause();
            }
        }

        /// <summary>
        /// Heard inside the match's update, so the match is ended after that update returns.
        /// </summary>
        private void onGameEnd(GameEvent e)
        {
            matchEnded_ = true;
        }

        protected override void update(float elapsedTime)
        {
            TransitionMgr.Instance.update(elapsedTime);
            InputMgr.Instance.update(elapsedTime);
            GraphicMgr.Instance.update(elapsedTime);
            SoundMgr.Instance.update(elapsedTime);
            if (GameMgr.Instance.getGame() != null)
            {
                GameMgr.Instance.update(elapsedTime);
            }
            if (matchEnded_)
            {
                matchEnded_ = false;
                GameMgr.Instance.endGame();
                showMapButtons();
            }
        }

        protected override void updateGraphics(float elapsedTime)
        {
            if (GameMgr.Instance.getGame() != null)
            {
                GameMgr.Instance.updateGraphics(elapsedTime);
            }
            SceneMgr.Instance.updateGraphics(elapsedTime);
        }
    }
}
