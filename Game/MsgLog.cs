using UnityEngine;

using System.Collections.Generic;

using Gfx;
using Math;
using Scene;
using Util;

namespace Game
{
    /// <summary>
    /// The kind of a log line, shown as its colour.
    /// </summary>
    public sealed class MsgType : CustomEnum<MsgType>
    {
        public static readonly MsgType INFO = new MsgType("INFO", ColorUtil.WHITE);
        public static readonly MsgType WARNING = new MsgType("WARNING", ColorUtil.YELLOW);
        public static readonly MsgType TIP = new MsgType("TIP", ColorUtil.LIGHT_GREEN);

        private Color color_;

        private MsgType(string name, Color color)
            : base(name)
        {
            color_ = color;
        }

        public Color getColor()
        {
            return color_;
        }
    }

    /// <summary>
    /// Lines of typed messages stacked in an area of a scene, the newest at the bottom (bottomUp)
    /// or at the top. Lines that no longer fit in the area, or past maxMsgs, are freed. Each new
    /// line fades in over FADE_IN_TIME.
    /// </summary>
    public class MsgLog : IFreeable
    {
        private static readonly float FADE_IN_TIME = .25f;

        private AABBox area_;
        private SceneType sceneType_;
        private bool bottomUp_;
        private Font font_;
        private int fontSize_;
        private int maxMsgs_;

        /// <summary>
        /// Newest first, with the time each line has been shown.
        /// </summary>
        private List<TextSceneObject> lines_ = new List<TextSceneObject>();
        private List<float> ages_ = new List<float>();

        public MsgLog(AABBox area, SceneType sceneType, bool bottomUp, Font font, int fontSize, int maxMsgs)
        {
            area_ = area;
            sceneType_ = sceneType;
            bottomUp_ = bottomUp;
            font_ = font;
            fontSize_ = fontSize;
            maxMsgs_ = maxMsgs;
        }

        public void displayMsg(string msg, MsgType type)
        {
            Text txt = new Text(msg, font_, fontSize_, type.getColor(), TextAlignment.Left, area_.width_);
            TextSceneObject line = new TextSceneObject(txt, sceneType_);
            txt.free();
            line.setAlpha(0);
            SceneMgr.Instance.addSceneObject(line);
            lines_.Insert(0, line);
            ages_.Insert(0, 0);

            // Stacks the lines, newest first, from the bottom edge (bottomUp) or the top edge.
            float used = 0;
            int i = 0;
            for (; i < lines_.Count && i < maxMsgs_; ++i)
            {
                float height = lines_[i].height_;
                if (used + height > area_.height_)
                {
                    break;
                }
                float y = bottomUp_ ? area_.b_ - used - height * .5f : area_.t_ + used + height * .5f;
                lines_[i].moveTo(new Vector2(area_.l_, y));
                used += height;
            }
            for (int j = lines_.Count - 1; j >= i; --j)
            {
                lines_[j].free();
                lines_.RemoveAt(j);
                ages_.RemoveAt(j);
            }
        }

        public void update(float elapsedTime)
        {
            for (int i = 0; i < lines_.Count; ++i)
            {
                ages_[i] += elapsedTime;
                lines_[i].setAlpha(ages_[i] / FADE_IN_TIME);
            }
        }

        public void free()
        {
            foreach (TextSceneObject line in lines_)
            {
                line.free();
            }
            lines_.Clear();
            ages_.Clear();
        }
    }
}
