using UnityEngine;
using System;
using Scene;
using Util;

namespace Gfx
{
    /// <summary>
    /// Wrapper for a Graphic object within a scene.
    /// </summary>
    public class GraphicSceneObject : SceneObject, Limbo.IFadableObject, Limbo.IFinishableObject, IFreeable
    {
        /// <summary>
        /// Owned clone of the graphic passed in. setGraphic replaces and frees it, and free frees
        /// it.
        /// </summary>
        private Graphic gfx_;
        private float timeRatio_;
        private bool stopped_;
        private bool renderable_;

        public GraphicSceneObject(Graphic graphic, SceneType sceneType, Vector2 pos) :
            this(graphic, sceneType, pos, ZGroup.DEFAULT, 0)
        {

        }

        public GraphicSceneObject(Graphic graphic, SceneType sceneType, Vector2 pos, ZGroup zGroup) :
            this(graphic, sceneType, pos, zGroup, 0)
        {

        }

        public GraphicSceneObject(Graphic graphic, SceneType sceneType, Vector2 pos, ZGroup zGroup, int z) :
            this(graphic, sceneType, zGroup, z)
        {
            // Runs after the chained constructor has cloned the graphic, so the position is
            // applied to the owned copy and the caller's graphic keeps its own position.
            gfx_.moveTo(pos);
        }

        /// <summary>
        /// The cast truncates z toward zero, so 2.7 becomes 2 and -1.5 becomes -1.
        /// </summary>
        public GraphicSceneObject(Graphic graphic, SceneType sceneType, Vector2 pos, ZGroup zGroup, float z) :
            this(graphic, sceneType, pos, zGroup, (int)z)
        {

        }

        public GraphicSceneObject(Graphic graphic, SceneType sceneType) :
            this(graphic, sceneType, ZGroup.DEFAULT, 0)
        {

        }

        public GraphicSceneObject(Graphic graphic, SceneType sceneType, ZGroup zGroup) :
            this(graphic, sceneType, zGroup, 0)
        {

        }

        /// <summary>
        /// All other public constructors end here. The graphic is cloned so this object owns its
        /// copy, and only the copy is subscribed or freed through this object.
        /// </summary>
        public GraphicSceneObject(Graphic graphic, SceneType sceneType, ZGroup zGroup, int z) :
            base(sceneType, zGroup, z)
        {
            gfx_ = graphic.Clone() as Graphic;
            // The scene object refers to the clone's game object, not the original's.
            setGameObjRef(gfx_.gameObj_);
            gfx_.subscribe();
            timeRatio_ = 1.0f;
            stopped_ = false;
            renderable_ = gfx_.isRenderable();
        }

        /// <summary>
        /// Same truncation as the positioned overload: 2.7 gives z index 2.
        /// </summary>
        public GraphicSceneObject(Graphic graphic, SceneType sceneType, ZGroup zGroup, float z) :
            this(graphic, sceneType, zGroup, (int)z)
        {

        }

        /// <summary>
        /// Clone constructor
        /// </summary>
        private GraphicSceneObject(GraphicSceneObject o) :
            this(o.gfx_, o.getSceneType(), o.getZGroup(), o.getZIndex())
        {
            // The chained constructor has already cloned o's graphic. Copying the saved ratio and
            // the stop flag lets a stopped copy resume at the speed the source had saved.
            timeRatio_ = o.timeRatio_;
            stopped_ = o.stopped_;
            renderable_ = o.renderable_;
        }

        /// <summary>
        /// Get the width. Treated as radius in case of a circle.
        /// </summary>
        public float width_
        {
            get
            {
                return gfx_.width_;
            }
        }

        /// <summary>
        /// Get the height. Disregarded in case of a circle (treated as diameter).
        /// </summary>
        public float height_
        {
            get
            {
                return gfx_.height_;
            }
        }

        public bool isFinished()
        {
            return gfx_.isFinished();
        }

        /// <summary>
        /// Stop a repeating graphic (or just finish off current repeat).
        /// </summary>
        public void finish()
        {
            gfx_.finish();
        }

        /// <summary>
        /// Stop a repeating graphic (or just finish off current repeat) after a limited time
        /// </summary>
        public void finishInTime(float time)
        {
            gfx_.finishInTime(time);
        }

        /// <summary>
        /// Freeze the graphics animation.
        /// </summary>
        public void stop()
        {
            // The guard keeps a second stop from saving the zeroed ratio over the real one.
            // Without it, resume would leave the animation frozen.
            if (!stopped_)
            {
                stopped_ = true;
                // Saved before zeroing, because resume restores exactly this value.
                timeRatio_ = gfx_.getTimeRatio();
                gfx_.setTimeRatio(0.0f);
            }
        }

        /// <summary>
        /// Release the graphics animation if it was stopped.
        /// </summary>
        public void resume()
        {
            // Does nothing unless stopped. A ratio set through setTimeRatio while stopped is
            // overwritten here by the saved one.
            if (stopped_)
            {
                stopped_ = false;
                gfx_.setTimeRatio(timeRatio_);
            }
        }

        /// <summary>
        /// Reset the graphics animation.
        /// </summary>
        public void restart()
        {
            gfx_.restart();
        }

        /// <summary>
        /// Get the underlying graphic
        /// </summary>
        public Graphic getGraphic()
        {
            // A clone is returned, so callers cannot alter or free the owned graphic. Changes to
            // the result do not show in the scene.
            return gfx_.Clone() as Graphic;
        }

        /// <summary>
        /// Reset the graphic, no other settings will be kept
        /// </summary>
        public void setGraphic(Graphic graphic)
        {
            setGraphic(graphic, false);
        }

        /// <summary>
        /// Reset the graphic, keeping all other settings possibly
        /// </summary>
        public void setGraphic(Graphic graphic, bool keepSettings)
        {
            Vector2 pos = new Vector2();
            float a = 0.0f;
            float s = 0.0f;
            float o = 0.0f;
            // Settings must be read here, before the old graphic is freed below. Without
            // keepSettings the new graphic keeps its own position, alpha, scale and orientation,
            // and the zero defaults are never applied.
            if (keepSettings)
            {
                pos = gfx_.getPosition();
                a = gfx_.getAlpha();
                s = gfx_.getScale();
                o = gfx_.getOrientation();
            }
            // The scene object's reference moves to the new clone before the old graphic is
            // unsubscribed and freed.
            Graphic gfxCopy = graphic.Clone() as Graphic;
            setGameObjRef(gfxCopy.gameObj_);
            gfx_.unsubscribe();
            gfx_.free();
            gfx_ = gfxCopy;
            gfx_.subscribe();
            // Reapplied to the subscribed clone, not to the caller's graphic.
            if (keepSettings)
            {
                gfx_.moveTo(pos);
                gfx_.setAlpha(a);
                gfx_.setScale(s);
                gfx_.setOrientation(o);
            }
        }

        /// <summary>
        /// Set alpha.
        /// </summary>
        public void setAlpha(float alpha)
        {
            gfx_.setAlpha(alpha);
        }

        /// <summary>
        /// Get alpha
        /// </summary>
        public float getAlpha()
        {
            return gfx_.getAlpha();
        }

        /// <summary>
        /// Set color.
        /// </summary>
        public void setColor(Color color)
        {
            gfx_.setColor(color);
        }

        /// <summary>
        /// Set scale.
        /// </summary>
        public void setScale(float scale)
        {
            gfx_.setScale(scale);
        }

        /// <summary>
        /// Get scale
        /// </summary>
        public float getScale()
        {
            return gfx_.getScale();
        }

        /// <summary>
        /// Get orientation
        /// </summary>
        public float getOrientation()
        {
            return gfx_.getOrientation();
        }

        /// <summary>
        /// Set orientation.
        /// </summary>
        public void setOrientation(float angleDeg)
        {
            gfx_.setOrientation(angleDeg);
        }

        /// <summary>
        /// Set the ratio of real-time animation progress.
        /// default = 1.
        /// </summary>
        public void setTimeRatio(float ratio)
        {
            gfx_.setTimeRatio(ratio);
        }

        /// <summary>
        /// Move.
        /// </summary>
        public void move(Vector2 dist)
        {
            gfx_.move(dist);
        }

        /// <summary>
        /// Set position
        /// </summary>
        public void moveTo(Vector2 pos)
        {
            gfx_.moveTo(pos);
        }

        /// <summary>
        /// Get position
        /// </summary>
        public Vector2 getPosition()
        {
            return gfx_.getPosition();
        }

        /// <summary>
        /// Add an listener for events
        /// </summary>
        public void addEventListener(Action<GraphicEventType, bool> callback, GraphicEventType eventType)
        {
            gfx_.addEventListener(callback, eventType);
        }

        /// <summary>
        /// Remove an listener for events
        /// </summary>
        public void removeEventListener(Action<GraphicEventType, bool> callback, GraphicEventType eventType)
        {
            gfx_.removeEventListener(callback, eventType);
        }

        public override void render(int offsetX, int offsetY)
        {
        }

        public override object Clone()
        {
            return new GraphicSceneObject(this);
        }

        /// <summary>
        /// Free the graphic.
        /// </summary>
        public override void free()
        {
            // After this, gfx_ is null and any later member call that reaches it throws
            // NullReferenceException.
            base.free();
            gfx_.free();
            gfx_ = null;
        }
    }
}
