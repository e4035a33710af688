/*
 * Holds the match's overlay widgets. The constructor shows the overlay viewport and places the
 * Start and Pause buttons against the info display bounds. Clicking Start frees that button and
 * broadcasts START_SPAWNING. Each info view calls clearInfo first, then adds lines through
 * addInfoLine, which places each line at a LINE_HEIGHT step from the bounds' t_ edge according to
 * how many lines infoLines_ already holds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Gfx;
using Limbo;
using Math;
using Scene;

namespace Game
{
    /// <summary>
    /// The match's interface: a button that starts the waves, a pause button, and the info views
    /// (results, unlocked tower) as text lines down the middle of the overlay.
    /// </summary>
    public class UiMgr
    {
        private static readonly int FONT_SIZE = 10;
        private static readonly float LINE_HEIGHT = 20f;
        private static readonly float BUTTON_MARGIN = 20f;

        private Game game_;
        private UiButton startBtn_;
        private UiButton pauseBtn_;
        private List<TextSceneObject> infoLines_ = new List<TextSceneObject>();
        private UiButton infoBtn_;

        public UiMgr(Game game, GameMap map, TowerMgr towerMgr, SpawningMgr spawningMgr, LimboMgr limboMgr, Action signalPause)
        {
            game_ = game;
            AABBox bounds = Game.GetInfoDisplayBounds();
            SceneMgr.Instance.showViewport(ViewportType.OVERLAY);
            // Start is centered horizontally, BUTTON_MARGIN in from the b_ edge; Pause is offset
            // by the margin from topRight_.
            startBtn_ = new UiButton("Start", SceneType.OVERLAY, new Vector2(bounds.center_.x, bounds.b_ - BUTTON_MARGIN), onStartClick);
            pauseBtn_ = new UiButton("Pause", SceneType.OVERLAY, bounds.topRight_ + new Vector2(-BUTTON_MARGIN, BUTTON_MARGIN), signalPause);
        }

        private void onStartClick()
        {
            startBtn_.free();
            // Nulling the field keeps clearInfo and free from freeing this button a second time.
            startBtn_ = null;
            game_.broadcastEvent(new GameEvent(GameEventType.START_SPAWNING));
        }

        public void update(float elapsedTime)
        {
        }

        public void updateGraphics(float elapsedTime)
        {
        }

        public void displayUniqueMapStats(GameStats stats, MapType type, int previousScore)
        {
            // Titles the stats with the map type's name rather than a win or loss.
            displayStats(type.name_, stats, previousScore);
        }

        public void displayGameStats(GameStats stats, bool won, int previousScore, bool hasNextMap, bool firstShown = true)
        {
            displayStats(won ? "Victory" : "Defeat", stats, previousScore);
        }

        private void displayStats(string title, GameStats stats, int previousScore)
        {
            // Clearing first makes each call replace the previous view, and empties infoLines_ so
            // the title takes the first slot.
            clearInfo(null);
            addInfoLine(title);
            foreach (Description description in stats.getDescriptions())
            {
                addInfoLine(description.type_.name_ + "  " + description.text_);
            }
            addInfoLine("Previous Score  " + previousScore);
        }

        /// <summary>
        /// The tower's name is a button calling onClick.
        /// </summary>
        public void displayUnlockedTowerInfo(TowerType towerType, Action onClick)
        {
            clearInfo(null);
            addInfoLine("Unlocked");
            // The button goes in the slot after the Unlocked line. It is not counted in
            // infoLines_, so clearInfo frees it separately.
            infoBtn_ = new UiButton(towerType.displayName_, SceneType.OVERLAY, getInfoLinePos(), onClick);
        }

        /// <summary>
        /// Returns the slot after the lines already shown: with two lines held, y = t_ + 3 * 20 =
        /// t_ + 60.
        /// </summary>
        private Vector2 getInfoLinePos()
        {
            AABBox bounds = Game.GetInfoDisplayBounds();
            return new Vector2(bounds.center_.x, bounds.t_ + (infoLines_.Count + 1) * LINE_HEIGHT);
        }

        private void addInfoLine(string text)
        {
            Text txt = new Text(text, FontMgr.DROID, FONT_SIZE, Color.white, TextAlignment.Center);
            TextSceneObject line = new TextSceneObject(txt, SceneType.OVERLAY, getInfoLinePos(), ZGroup.OVERLAY);
            txt.free();
            SceneMgr.Instance.addSceneObject(line);
            // The line is added after it is placed, so the count used for its position does not
            // include it.
            infoLines_.Add(line);
        }

        /// <summary>
        /// Removes the info view shown, whichever it is, and the Start button: an info view is
        /// shown only once the match has ended.
        /// </summary>
        public void clearInfo(UiId id)
        {
            if (startBtn_ != null)
            {
                startBtn_.free();
                startBtn_ = null;
            }
            foreach (TextSceneObject line in infoLines_)
            {
                line.free();
            }
            infoLines_.Clear();
            if (infoBtn_ != null)
            {
                infoBtn_.free();
                infoBtn_ = null;
            }
        }

        public void free()
        {
            // Also releases the Start button if it was never clicked, and any unlocked-tower
            // button.
            clearInfo(null);
            pauseBtn_.free();
        }
    }
}
