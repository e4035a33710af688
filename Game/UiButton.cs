/*
 * Builds a clickable text label from two parts held by separate managers: a TextSceneObject added
 * to SceneMgr, and an InteractiveObject added to InputMgr that runs the callback. The click zone
 * is a box built from the label's text center and its width and height. Initialize must run before
 * any button is built, because the constructor reads ButtonFont. free removes both parts.
 */
using UnityEngine;
using System;
using Collision;
using Gfx;
using Input;
using Math;
using Scene;

namespace Game
{
    /// <summary>
    /// A text label that calls its callback when clicked.
    /// </summary>
    public class UiButton
    {
        private static readonly int FONT_SIZE = 10;
        private static Font ButtonFont;

        private TextSceneObject label_;
        private InteractiveObject clickZone_;

        /// <summary>
        /// Called once, while the managers initialize, after the fonts are loaded.
        /// </summary>
        public static void Initialize()
        {
            ButtonFont = FontMgr.DROID;
        }

        public UiButton(string text, SceneType sceneType, Vector2 pos, Action onClick)
        {
            Text txt = new Text(text, ButtonFont, FONT_SIZE, Color.white, TextAlignment.Center);
            label_ = new TextSceneObject(txt, sceneType, pos, ZGroup.OVERLAY);
            txt.free();
            SceneMgr.Instance.addSceneObject(label_);
            AABBox box = new AABBox(label_.getTextCenterPos(), new Vector2(label_.width_, label_.height_) * .5f);
            clickZone_ = new InteractiveObject(new CollisionPoly(box), sceneType, ZGroup.OVERLAY, 0, InputGroup.ALL_GROUPS, false, onClick);
            InputMgr.Instance.addInteractiveObject(clickZone_);
        }

        public void free()
        {
            label_.free();
            InputMgr.Instance.removeInteractiveObject(clickZone_);
        }
    }
}
