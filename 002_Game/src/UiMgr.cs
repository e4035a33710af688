using UnityEngine;
using System;
using System.Collections.Generic;
using Collision;
using Gfx;
using Input;
using Limbo;
using Math;
using Scene;

namespace Game
{
    /// <summary>
    /// The match's interface: escape signals a pause, and the info views (results, unlocked tower)
    /// are text lines down the middle of the overlay.
    /// </summary>
    public class UiMgr
    {
        private static readonly int FONT_SIZE = 10;
        private static readonly float LINE_SPACING = 1.5f;

        private Game game_;
        private Action signalPause_;
        private List<TextSceneObject> infoLines_ = new List<TextSceneObject>();
        private InteractiveObject infoButton_;

        public UiMgr(Game game, GameMap map, TowerMgr towerMgr, SpawningMgr spawningMgr, LimboMgr limboMgr, Action signalPause)
        {
            game_ = game;
            signalPause_ = signalPause;
            // Nothing holds the waves back, so spawning starts with the match.
            game.addEventListener(GameEventType.GAME_START.flag_, onGameStart);
            InputMgr.Instance.addInputActionListener(InputAction.ESCAPE, InputState.PRESSED, InputGroup.ALL_GROUPS, onEscape);
        }

        private void onGameStart(GameEvent e)
        {
            game_.broadcastEvent(new GameEvent(GameEventType.START_SPAWNING));
        }

        private bool onEscape(InputAction action, InputState state)
        {
            signalPause_();
            return true;
        }

        public void update(float elapsedTime)
        {
        }

        public void updateGraphics(float elapsedTime)
        {
        }

        public void displayUniqueMapStats(GameStats stats, MapType type, int previousScore)
        {
            displayStats(type.name_, stats, previousScore);
        }

        public void displayGameStats(GameStats stats, bool won, int previousScore, bool hasNextMap, bool firstShown = true)
        {
            displayStats(won ? "Victory" : "Defeat", stats, previousScore);
        }

        private void displayStats(string title, GameStats stats, int previousScore)
        {
            clearInfo(null);
            addInfoLine(title);
            foreach (Description description in stats.getDescriptions())
            {
                addInfoLine(description.type_.name_ + "  " + description.text_);
            }
            addInfoLine("Previous Score  " + previousScore);
        }

        /// <summary>
        /// Clicking the tower's name calls onClick.
        /// </summary>
        public void displayUnlockedTowerInfo(TowerType towerType, Action onClick)
        {
            clearInfo(null);
            addInfoLine("Unlocked");
            TextSceneObject line = addInfoLine(towerType.displayName_);
            AABBox box = new AABBox(line.getTextCenterPos(), new Vector2(line.width_, line.height_) * .5f);
            infoButton_ = new InteractiveObject(new CollisionPoly(box), SceneType.OVERLAY, ZGroup.OVERLAY, 0, InputGroup.ALL_GROUPS, false, onClick);
            InputMgr.Instance.addInteractiveObject(infoButton_);
        }

        private TextSceneObject addInfoLine(string text)
        {
            AABBox bounds = Game.GetInfoDisplayBounds();
            Text txt = new Text(text, FontMgr.DROID, FONT_SIZE, Color.white, TextAlignment.Center);
            Vector2 pos = new Vector2(bounds.center_.x, bounds.t_ + (infoLines_.Count + 1) * txt.height_ * LINE_SPACING);
            TextSceneObject line = new TextSceneObject(txt, SceneType.OVERLAY, pos, ZGroup.OVERLAY);
            txt.free();
            SceneMgr.Instance.showViewport(ViewportType.OVERLAY);
            SceneMgr.Instance.addSceneObject(line);
            infoLines_.Add(line);
            return line;
        }

        /// <summary>
        /// Removes the info view shown, whichever it is.
        /// </summary>
        public void clearInfo(UiId id)
        {
            foreach (TextSceneObject line in infoLines_)
            {
                SceneMgr.Instance.removeSceneObject(line);
                line.free();
            }
            infoLines_.Clear();
            if (infoButton_ != null)
            {
                InputMgr.Instance.removeInteractiveObject(infoButton_);
                infoButton_ = null;
            }
        }

        public void free()
        {
            clearInfo(null);
            InputMgr.Instance.removeInputActionListener(InputAction.ESCAPE, InputState.PRESSED, InputGroup.ALL_GROUPS, onEscape);
        }
    }
}
