using UnityEngine;

using Gfx;
using GameUtil;
using Scene;
using Util;

namespace Game
{
    /// <summary>
    /// A black cover over all viewports, drawn in the cover viewport. Fading in uncovers the
    /// screen, fading out covers it.
    /// </summary>
    public class TransitionMgr
    {
        public static readonly TransitionMgr Instance = new TransitionMgr();

        private static readonly float FADE_IN_TIME = .5f;

        private GraphicSceneObject cover_;
        private float alpha_;
        /// <summary>
        /// Alpha change per second: negative while uncovering, positive while covering.
        /// </summary>
        private float fadeSpd_;

        private TransitionMgr()
        {
        }

        /// <summary>
        /// Needs SceneMgr initialized. The screen starts uncovered.
        /// </summary>
        public void init()
        {
            cover_ = SceneMgr.Instance.getCoverDims().toSceneObject(SceneType.OVERLAY,
                ColorUtil.CLEAR, 0, ZGroup.DEFAULT, 0, ColorUtil.BLACK);
            SceneMgr.Instance.addCoverObject(cover_);
            setAlpha(0);
        }

        public void setFadedOut()
        {
            fadeSpd_ = 0;
            setAlpha(1);
        }

        public void fadeIn()
        {
            fadeSpd_ = -1 / FADE_IN_TIME;
        }

        public void fadeOut(float seconds)
        {
            fadeSpd_ = 1 / seconds;
        }

        public bool isFadedOut()
        {
            return alpha_ >= 1;
        }

        public void update(float elapsedTime)
        {
            setAlpha(Mathf.Clamp01(alpha_ + fadeSpd_ * elapsedTime));
        }

        private void setAlpha(float alpha)
        {
            alpha_ = alpha;
            cover_.setAlpha(alpha);
        }
    }
}
