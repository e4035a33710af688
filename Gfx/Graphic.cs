using System;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

using Util;
using Math;
using Loading;

namespace Gfx {

    /// <summary>
    /// Represents a graphic, which is an animation that can be rendered.
    /// This class is used by all of the game's graphic rendering.
    /// A graphic must be added to a graphic group, in order to be rendered.
    /// </summary>
    public class Graphic : ICloneable, IFreeable  {

        // Private members
        private const int MAX_VERT_ALPHA_COUNT = 300;

        /// <summary>
        /// Guards the manager's list so subscribe and unsubscribe each take effect once, however
        /// often they are called.
        /// </summary>
        private bool subscribed_ = false;
        private bool paused_ = false;
        private float angle_ = 0.0f;
        private float scale_ = DEFAULT_SCALE;
        private float alpha_ = DEFAULT_ALPHA;
        private float timeRatio_ = DEFAULT_TIME_RATIO;
        /// <summary>
        /// One entry per Renderer, in GetComponentsInChildren order at setGameObject time.
        /// SetAlphaToGameObject and SetColorToGameObject index it in the same order, so renderers
        /// under the object must not be added or removed afterwards.
        /// </summary>
        private List<float> initialAlphas_ = new List<float>();

        // Game Logic Data
        // A list of lists of event listeners. List for each event type.
        private List<List<Action<GraphicEventType, bool>>> gfxEventListeners_ = 
            new List<List<Action<GraphicEventType, bool>>>(GraphicEventType.SIZE.val_);

        // Child Graphics
        private List<Graphic> children_ = new List<Graphic>();
	    /// <summary>
	    /// Parallel to children_: entry i is the alpha child i had when added. Child i's alpha is
	    /// always set to that value times this graphic's alpha.
	    /// </summary>
	    private List<float> initialChildAlphas_ = new List<float>();

        // Gameobject
        internal GameObject gameObj_ = null;

        #region Doubly Linked List
        // Doubly Linked List Data
        internal Graphic prev_;
        internal Graphic next_;
        internal GraphicGroup group_;

        /// <summary>
        /// Leaves the node linked to itself, the same state as a never-listed graphic, so a second
        /// removal only relinks the node to itself.
        /// </summary>
        internal void removeFromList() {
            prev_.next_ = next_;
            next_.prev_ = prev_;
            prev_ = this;
            next_ = this;
        }

        /// <summary>
        /// o must be self-linked; its old neighbours are not updated. The last two assignments must
        /// stay in this order, since next_ still holds the old successor when its prev_ is set.
        /// </summary>
        internal void addAfter(Graphic o) {
            o.next_ = next_;
            o.prev_ = this;
            next_.prev_ = o;
            next_ = o;
        }

        /// <summary>
        /// Mirror of addAfter. Called on the manager's sentinel, this appends o at the tail of the
        /// circular list.
        /// </summary>
        internal void addBefore(Graphic o) {
            o.next_ = this;
            o.prev_ = prev_;
            prev_.next_ = o;
            prev_ = o;
        }
        #endregion

        #region Event Listening

        /// <summary>
        /// The group is the one active at the moment of subscribing, and the graphic stays in that
        /// group's updates.
        /// </summary>
        internal void subscribe() {
            if (!subscribed_) {
                subscribed_ = true;
                GraphicMgr.Instance.subscribeGraphic(this);
                group_ = GraphicMgr.Instance.activeGroup_;
            }
        }

        internal void unsubscribe() {
            if (subscribed_) {
                subscribed_ = false;
                GraphicMgr.Instance.unsubscribeGraphic(this);
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates an empty, unusable graphic. This just creates something that can be modified later on
        /// </summary>
        protected Graphic() {
            // A self-link marks "not in any list". removeFromList depends on both neighbours being
            // non-null.
            next_ = this;
            prev_ = this;
            // One listener list per event type, indexed by val_. SIZE.val_ is the count, so SIZE
            // itself is not a valid index.
            for (int i = 0; i < GraphicEventType.SIZE.val_; i++) {
                gfxEventListeners_.Add(new List<Action<GraphicEventType, bool>>());
            }
        }

        /// <summary>
        /// Constructs a new Graphic from a clone of the given game object
        /// </summary>
        public Graphic(GameObject gameObj) : this() {
            // The given object is cloned, so the caller's object is left untouched and is not
            // owned by this graphic.
            setGameObject(GameObjectUtil.CloneGameObjWithSharedMaterials(gameObj));
        }

        public Graphic(Texture2D texture) : this() {
            // Outside game mode no game object is made, and gameObj_ stays null.
            if (EditorUtilWrapper.IN_GAME_MODE) {
                GameObject obj = new GameObject("Image", typeof(SpriteRenderer));
                SpriteRenderer sr = obj.GetComponent<SpriteRenderer>();
                sr.material.mainTexture = texture;
                sr.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
                setGameObject(obj);
            }
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        protected Graphic(Graphic o) : this() {
            // Subscription state and event listeners are not copied. A clone starts unsubscribed,
            // with empty listener lists.
            group_ = o.group_;
            paused_ = o.paused_;
            angle_ = o.angle_;
            scale_ = o.scale_;
            alpha_ = o.alpha_;
            timeRatio_ = o.timeRatio_;
            // Copied rather than re-read from the cloned object, so the clone keeps the original
            // fade baseline even when o is currently faded.
            initialAlphas_.AddRange(o.initialAlphas_);
            if (EditorUtilWrapper.IN_GAME_MODE) {
                // Children are unparented first so the cloned game object holds only o's own
                // renderers. The children are cloned separately as graphics below, and o's
                // children are reattached afterwards.
                o.detachChildren();
                gameObj_ = GameObjectUtil.CloneGameObjWithSharedMaterials(o.gameObj_);
                gameObj_.SetActive(false);
                // Reapplies the copied speed to the Animation and Animator components on the
                // clone.
                setTimeRatio(timeRatio_);
                foreach (Graphic child in o.children_) {
                    children_.Add((Graphic)child.Clone());
                }
                // Copied after the children so the two lists stay index-aligned.
                initialChildAlphas_.AddRange(o.initialChildAlphas_);
                o.attachChildren();
                // Parents the cloned children under the clone's game object.
                attachChildren();
            }
        }

        /// <summary>
        /// Constructs a super-graphic, which is a graphic composed of other graphics.
        /// </summary>
        public Graphic(IList<Graphic> graphics) : this() {
            if (EditorUtilWrapper.IN_GAME_MODE) {
                // addGraphic clones each graphic, so the passed graphics stay owned by the caller.
                setGameObject(new GameObject("Assembly", typeof(SpriteRenderer)));
                foreach (Graphic graphic in graphics) {
                    this.addGraphic(graphic);
                }
            }
        }

        /// <summary>
        /// Constructs a super-graphic, which is a graphic composed of other graphics.
        /// </summary>
        public Graphic(params Graphic[] graphics) : this() {
            if (EditorUtilWrapper.IN_GAME_MODE) {
                setGameObject(new GameObject("Assembly", typeof(SpriteRenderer)));
                foreach (Graphic graphic in graphics) {
                    this.addGraphic(graphic);
                }
            }
        }

        private static List<Loadable> GetLoadableParams() {
            List<Loadable> list = new List<Loadable>();
            list.Add(LoadableGameObject.CreateInstance("Graphic Game Object", null, SetGameObject));
            return list;
        }

        /// <summary>
        /// target must be a Graphic. The loaded object is cloned, not taken over.
        /// </summary>
        protected static void SetGameObject(object target, GameObject gameObj) {
            Graphic gfx = target as Graphic;
            if (EditorUtilWrapper.IN_GAME_MODE) {
                gfx.setGameObject(GameObjectUtil.CloneGameObjWithSharedMaterials(gameObj));
            }
        }
        #endregion Constructors

        #region Renderable interface
        /// <summary>
        /// Gets the height of the graphic bounds.
        /// </summary>
        public float height_ {
            get {
                return this.getBounds().height_;
            }
        }

        /// <summary>
        /// Gets the width of the graphic bounds.
        /// </summary>
        public float width_ {
            get {
                return this.getBounds().width_;
            }
        }

        /// <summary>
        /// Bounds of every renderer under the object, attached children included. With no renderers
        /// the result stays the zero Bounds at the origin.
        /// </summary>
        public Bounds unityBounds_ {
            get {
                Bounds bounds = new Bounds();
                Renderer[] rs = gameObj_.GetComponentsInChildren<Renderer>(true);
                foreach (Renderer r in rs) {
                    // The first renderer replaces the zero bounds instead of encapsulating them,
                    // so the origin is not pulled into the box.
                    if (BoundsUtil.IsZero(bounds)) {
                        bounds = r.bounds;
                    }
                    else {
                        bounds.Encapsulate(r.bounds);
                    }
                }

                TextMesh[] textMeshes = gameObj_.GetComponentsInChildren<TextMesh>(true);
                foreach (TextMesh textMesh in textMeshes) {
                    // Inactive text objects are switched on only for the bounds read, then put
                    // back to their previous active state.
                    bool active = textMesh.gameObject.activeSelf;
                    textMesh.gameObject.SetActive(true);
                    Renderer r = textMesh.GetComponent<Renderer>();
                    if (BoundsUtil.IsZero(bounds)) {
                        bounds = r.bounds;
                    }
                    else {
                        bounds.Encapsulate(r.bounds);
                    }
                    textMesh.gameObject.SetActive(active);
                }
                return bounds;
            }
        }
	
	    /// <summary>
	    /// Shadows are turned off by default.
	    /// </summary>
	    protected void setGameObject(GameObject gameObj) {
		    setGameObject(gameObj, true);
	    }

        /// <summary>
        /// Sets the game object, storing the initial alpha values.
        /// </summary>
        /// <param name="gameObj">Game object</param>
        protected void setGameObject(GameObject gameObj, bool removeShadows) {
            // The object is kept inactive until something activates it. Alphas are appended to
            // initialAlphas_, never replaced, so this is expected once per graphic.
            gameObj_ = gameObj;
            gameObj_.SetActive(false);

            // Store alpha values of game object
            if (removeShadows) {
                Renderer[] rs = gameObj.GetComponentsInChildren<Renderer>(true);
                foreach (Renderer r in rs) {
                    if (r is MeshRenderer) {
                        MeshFilter mf = r.gameObject.GetComponent<MeshFilter>();
                        if (mf) {
                            // Reads the first vertex colour, so a mesh with a filter needs at
                            // least one vertex colour.
                            Color[] colors = mf.sharedMesh.colors;
                            initialAlphas_.Add(colors[0].a);
                        }
                        else {
                            // Without a shared material, r.material gives a per-renderer material
                            // instance.
                            Color color = r.sharedMaterial == null ? r.material.color : r.sharedMaterial.color;
                            initialAlphas_.Add(color.a);
                        }
                    }
                    else if (r is SpriteRenderer) {
                        SpriteRenderer sr = r as SpriteRenderer;
                        initialAlphas_.Add(sr.color.a);
                    }
                    else {
                        initialAlphas_.Add(r.sharedMaterial.color.a);
                    }

                    // Don't cast shadows
                    r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    r.receiveShadows = false;
                }
            } 
            else {
                Renderer[] rs = gameObj.GetComponentsInChildren<Renderer>(true);
                foreach (Renderer r in rs) {
                    if (r is MeshRenderer) {
                        MeshFilter mf = r.gameObject.GetComponent<MeshFilter>();
                        if (mf) {
                            Color[] colors = mf.sharedMesh.colors;
                            initialAlphas_.Add(colors[0].a);
                        }
                        else {
                            Color color = r.sharedMaterial == null ? r.material.color : r.sharedMaterial.color;
                            initialAlphas_.Add(color.a);
                        }
                    }
                    else if (r is SpriteRenderer) {
                        SpriteRenderer sr = r as SpriteRenderer;
                        initialAlphas_.Add(sr.color.a);
                    }
                    else {
                        initialAlphas_.Add(r.sharedMaterial.color.a);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the current gameobject
        /// </summary>
        protected GameObject getGameObject() {
            return gameObj_;
        }

        /// <summary>
        /// Applies to the whole hierarchy, including child graphics' objects while they are
        /// attached.
        /// </summary>
        internal void setGameObjectLayer(int layer) {
            if (gameObj_) {
                gameObj_.layer = layer;
                if (gameObj_.transform.childCount > 0) {
                    setChildrenGameObjectLayer(gameObj_, layer);
                }
            }
        }

        private void setChildrenGameObjectLayer(GameObject gameObj, int layer) {
            foreach (Transform t in gameObj.transform) {
                t.gameObject.layer = layer;
                if (t.childCount > 0) {
                    setChildrenGameObjectLayer(t.gameObject, layer);
                }
            }
        }

        /// <summary>
        /// Inserts a Graphic. 
        /// </summary>
        public void addGraphic(Graphic graphic) {
            // The graphic is cloned, and the passed one stays the caller's to free. The clone's
            // current alpha becomes its base, later multiplied by this graphic's alpha.
            Graphic newGraphic = (Graphic)graphic.Clone();
            newGraphic.gameObj_.transform.parent = gameObj_.transform;
            children_.Add(newGraphic);
            initialChildAlphas_.Add(newGraphic.getAlpha());
        }
        #endregion // Renderable interface


        #region Event Listening
        /// <summary>
        /// Adds the callback to the list of listeners.
        /// </summary>
        public void addEventListener(Action<GraphicEventType, bool> callback, GraphicEventType eventType) {
            // eventType.val_ must be below SIZE.val_.
            List<Action<GraphicEventType, bool>> callbackList = gfxEventListeners_[eventType.val_];
            callbackList.Add(callback);
        }

        /// <summary>
        /// Removes the callback from the list of listeners.
        /// </summary>
        public void removeEventListener(Action<GraphicEventType, bool> callback, GraphicEventType eventType) {
            List<Action<GraphicEventType, bool>> callbackList = gfxEventListeners_[eventType.val_];
            // Only the first matching entry is removed. A callback added twice needs two removals.
            int index = callbackList.IndexOf(callback);
            if (index >= 0) {
                callbackList.RemoveAt(index);
            } 
        }

        /// <summary>
        /// Calls the event listeners even if they hadn't subscribed
        /// </summary>
        protected void callEventListeners(GraphicEventType eventType) {
            // A copy is walked, so listeners added or removed during dispatch take effect from the
            // next event.
            List<Action<GraphicEventType, bool>> callbackList = new List<Action<GraphicEventType, bool>>(gfxEventListeners_[eventType.val_]);
            for (int i = 0, count = callbackList.Count; i < count; i++) {
                Action<GraphicEventType, bool> callback = callbackList[i];
                // true marks a fired event. free passes false when listeners are dropped.
                callback(eventType, true);
            }
        }
        #endregion // Event Listening

	    /// <summary>
	    /// Only legacy Animation states are stopped. Animator speeds keep the time ratio.
	    /// </summary>
	    internal void pauseGraphic() {
            paused_ = true;
            Animation animation = gameObj_.GetComponent<Animation>();
            if (animation != null) {
                foreach (AnimationState animState in animation) {
                    animState.speed = 0f;
                }
            }
	    }

	    internal void unpauseGraphic() {
            paused_ = false;
            Animation animation = gameObj_.GetComponent<Animation>();
            if (animation != null) {
                foreach (AnimationState animState in animation) {
                    // Resumes at the current time ratio, not at 1.
                    animState.speed = timeRatio_;
                }
            }
	    }

        public const float DEFAULT_TIME_RATIO = 1f;

        /// <summary>
        /// Sets the time ratio at which the graphic plays: y_current_time_passed = time_elapsed * ratio
        /// </summary>
        /// <param name="ratio">Multiplier for time elapsed</param>
        public virtual void setTimeRatio(float ratio) {
            // Sets the speed on this object's legacy Animation and on every Animator beneath it,
            // inactive ones included.
            timeRatio_ = ratio;
            Animation animation = gameObj_.GetComponent<Animation>();
            if (animation != null) {
                foreach (AnimationState animState in animation) {
                    animState.speed = ratio;
                }
            }

            Animator[] animators = gameObj_.GetComponentsInChildren<Animator>(true);
            foreach (Animator anim in animators) {
                anim.speed = ratio;
            }
        }

        /// <summary>
        /// Gets the time ratio
        /// </summary>
        /// <returns>The time ratio</returns>
        public float getTimeRatio() {
            return timeRatio_;
        }


        /// <summary>
        /// Gets the amount of time that it takes for the graphic animation to do one loop
        /// </summary>
        /// <returns>The time in seconds</returns>
        public virtual float getTimeToFinishLoop() {
            float time = 0.0f;
            Animation animation = gameObj_.GetComponent<Animation>();
            if (animation != null) {
                foreach (AnimationState animState in animation) {
                    // Part of the current loop still to play, at the time ratio, summed across
                    // states. Example: time 2.5, length 1 and ratio 2 give 0.5 / 2 = 0.25.
                    time += (animState.length - animState.time % animState.length) / timeRatio_;
                }
            }
            return time;
        }

        /// <summary>
        /// Gets whether or not the gfx is finished with its animations
        /// </summary>
        public virtual bool isFinished() {
            bool result = true;
            Animation animation = gameObj_.GetComponent<Animation>();
            if (animation != null) {
                // Also true when the object has no Animation.
                result = !animation.isPlaying;
            }
            return result;
        }

        /// <summary>
        /// Causes the gfx to finish its animations, by making them play only once
        /// </summary>
        public virtual void finish() {
            Animation animation = gameObj_.GetComponent<Animation>();
            if (animation != null) {
                // Stops looping, so isFinished turns true once playback ends.
                animation.wrapMode = WrapMode.Once;
            }
        }

        /// <summary>
        /// Forces the gfx animations to finish in the given amount of time (as determined by the fastest speed)
        /// </summary>
        /// <param name="time">The amount of time in seconds</param>
        public void finishInTime(float time) {
            finish();

            // Example: a loop value of 1.0 at ratio 2 with time 0.5 gives 2 / (0.5 - 1e-6), about
            // 4.00001. Since time exceeds 1e-6, the divisor stays positive.
            float ratio = getTimeToFinishLoop() * timeRatio_;
            if (time > MathUtil.EPSILON) {
                // A zero value, as with no Animation, leaves the speed unchanged.
                if (ratio > 0) {  
                    ratio /= (time - MathUtil.EPSILON);
                    setTimeRatio(ratio);
                }
            }
            else {
                // A time of 1e-6 or less finishes at once by playing at a very high speed.
                setTimeRatio(10000);
            }
        }

        /// <summary>
        /// Causes the gfx to restart animations now
        /// </summary>
        public virtual void restart() {
            Animation animation = gameObj_.GetComponent<Animation>();
            if (animation != null) {
                animation.Rewind();
            }
        }

        public static float DEFAULT_SCALE = 1.0f;
        public float getScale() {
            return scale_;
        }

        /// <summary>
        /// Set the scale of this graphic to the given amount, with 1.0 being 1:1
        /// </summary>
        public virtual void setScale(float scale) {
            // Zero becomes 1e-6, so the transform never collapses and scale_ is never zero in the
            // division below.
            if (scale == 0f) scale = MathUtil.EPSILON;
            if (children_.Count > 0) {
                // Ratio from the old scale to the new one. Child transforms already follow the
                // parent, so only their stored scale_ is updated. Example: going from 2 to 3 gives
                // 1.5, and a child at 0.5 records 0.75.
                float multiplier = scale / scale_;
                applyScaleToChildren(multiplier);
            }
            scale_ = scale;
            gameObj_.transform.localScale = new Vector3(scale_, scale_, 1);
        }

        /// <summary>
        /// Applies a scale difference to all children as well as grandchildren
        /// </summary>
        private void applyScaleToChildren(float scaleMult) {
            for (int i = 0, count = children_.Count; i < count; i++) {
                Graphic child = children_[i];
                child.scale_ *= scaleMult;
                if (child.children_.Count > 0) {
                    child.applyScaleToChildren(scaleMult);
                }
            }
        }

        public const float DEFAULT_ALPHA = 1.0f;
        public float getAlpha() {
            return alpha_;
        }

        public virtual void setAlpha(float alpha) {
            // Clamped to 0..1. An unchanged value skips all renderer writes.
            alpha = Mathf.Clamp01(alpha);
            if (this.alpha_ != alpha) {
                this.alpha_ = alpha;
                // Unparenting limits each object's GetComponentsInChildren to its own renderers,
                // matching its initialAlphas_. Without it, a parent would index child renderers
                // past the end of its own list.
                detachChildren();
                SetAlphaToChildren();
                SetAlphaToGameObject();
                attachChildren();
            }
	    }

        /// <summary>
        /// Sets the alpha for all children
        /// </summary>
        protected void SetAlphaToChildren() {
            for (int i = 0, count = children_.Count; i < count; i++) {
                // Uses the stored base, not the child's current alpha, so repeated fades do not
                // compound. Example: base 0.8 at parent 0.5 gives 0.4.
                float alpha = initialChildAlphas_[i] * alpha_;
                
                children_[i].setAlpha(alpha);
            }
        }

        /// <summary>
        /// Sets the alpha for only the game object
        /// </summary>
        protected virtual void SetAlphaToGameObject() {
            int i = 0;
            Renderer[] rs = gameObj_.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer r in rs) {
                // i follows the same renderer order in which initialAlphas_ was filled.
                float alpha = initialAlphas_[i] * alpha_;

                if (r is MeshRenderer) {
                    MeshFilter mf = r.gameObject.GetComponent<MeshFilter>();
                    // Only meshes under MAX_VERT_ALPHA_COUNT vertices get vertex colours. Larger
                    // meshes, and renderers without a filter, use the material colour. Writing
                    // sharedMesh changes every renderer using that mesh.
                    if (mf && mf.sharedMesh.vertexCount < MAX_VERT_ALPHA_COUNT) {
                        // Truncates: 0.5 gives 127.
                        byte alphaByte = (byte)(alpha * 255);
                        Color32[] colors = mf.sharedMesh.colors32;
                        int j = 0, colorsLen = colors.Length;
                        for (; j < colorsLen; j++) {
                            colors[j].a = alphaByte;
                        }
                        mf.sharedMesh.colors32 = colors;
                    }
                    else {
                        Color color = r.sharedMaterial == null ? r.material.color : r.sharedMaterial.color;
                        color.a = alpha;
                        r.material.color = color;
                    }
                }
                else if (r is SpriteRenderer) {
                    SpriteRenderer sr = r as SpriteRenderer;
                    Color color = sr.color;
                    color.a = alpha;
                    sr.color = color;
                }
                else {
                    // Reading r.material makes a per-renderer material instance.
                    Color color = r.material.color;
                    color.a = alpha;
                    r.material.color = color;
                }
                i++;
            }
        }

        /// <summary>
        /// Sets the color and alpha of this graphic as a whole.
        /// Individual initial alpha scales are preserved although not the colors.
        /// </summary>
        public void setColor(Color color) {
            // Unlike setAlpha, color.a is neither clamped nor compared, so the full update always
            // runs. It is expected in 0..1.
            alpha_ = color.a;
            // Unparented for the same reason as in setAlpha.
            detachChildren(); 
            SetColorToChildren(color);
            SetColorToGameObject(color);
            attachChildren();
        }

        /// <summary>
        /// Sets the color for all children, not including the alpha which is handled by the series of child alphas
        /// </summary>
        protected void SetColorToChildren(Color color) {
            for (int i = 0, count = children_.Count; i < count; i++) {
                float alpha = initialChildAlphas_[i] * alpha_;
                // color is a copy, so changing its alpha here leaves the caller's value alone.
                color.a = alpha;
                children_[i].setColor(color);
            }
        }

        /// <summary>
        /// Sets the color for this game object only, not including the alpha which is handled by the global alpha
        /// </summary>
        protected virtual void SetColorToGameObject(Color color) {
            // The RGB part is converted once and reused. Only the alpha byte changes per renderer.
            Color32 color32 = color;
            int i = 0;
            Renderer[] rs = gameObj_.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer r in rs) {
                float alpha = initialAlphas_[i] * alpha_;
                if (r is MeshRenderer) {
                    MeshFilter mf = r.gameObject.GetComponent<MeshFilter>();
                    if (mf && mf.sharedMesh.vertexCount < MAX_VERT_ALPHA_COUNT) {
                        color32.a = (byte)(alpha * 255);
                        Color32[] colors = mf.sharedMesh.colors32;
                        int j = 0, colorsLen = colors.Length;
                        for (; j < colorsLen; j++) {
                            // Replaces the whole vertex colour, so any per-vertex tint is lost.
                            colors[j] = color32;
                        }
                        mf.sharedMesh.colors32 = colors;
                    }
                    else {
                        color.a = alpha;
                        r.material.color = color;
                    }
                }
                else if (r is SpriteRenderer) {
                    SpriteRenderer sr = r as SpriteRenderer;
                    color.a = alpha;
                    sr.color = color;
                }
                else {
                    color.a = alpha;
                    r.material.color = color;
                }
                i++;
            }
        }

        /// <summary>
        /// Gets whether or not the graphic may be rendered to the screen
        /// </summary>
        public virtual bool isRenderable() {
            // Only an alpha of exactly zero counts as not renderable.
            return alpha_ != 0;
        }
        #region Transformable interface

        public const float DEFAULT_ORIENTATION = 0f;

        /// <summary>
        /// Gets the angle of direction the object is facing, in degrees,
        /// from Vector3.right towards Vector3.up
        /// </summary>
        public float getOrientation() {
            return angle_;
        }

        /// <summary>
        /// Sets the angle of direction
        /// </summary>
        public void setOrientation(float angleDeg) {
            // Applied as a delta about world Z, so angle_ tracks only rotations made here. A
            // rotation set on the transform elsewhere is kept on top.
            float deltaDegs = angleDeg - angle_;
            gameObj_.transform.Rotate(Vector3Util.UNIT_Z, deltaDegs, Space.World);
            angle_ = angleDeg;

            if (children_.Count > 0) {
                applyRotationToChildren(deltaDegs);
            }
        }

        /// <summary>
        /// Applies a rotation difference to all children as well as grandchildren
        /// </summary>
        private void applyRotationToChildren(float angleDiff) {
            for (int i = 0, count = children_.Count; i < count; i++) {
                Graphic child = children_[i];
                // The below happens since the child's local transform values are already updated
                // int only be controlled through the child itself
                child.angle_ += angleDiff;
                if (child.children_.Count > 0) {
                    child.applyRotationToChildren(angleDiff);
                }
            }
        }
        /// <summary>
        /// Gets the axis aligned bounding box for this object
        /// </summary>
        public AABBox getBounds() {
            // Built from unityBounds_, so it covers attached children too.
            return new AABBox(unityBounds_);
        }


        /// <summary>
        /// Gets the position of the game object
        /// </summary>
        /// <returns>The position as a Vector2.</returns>
        public virtual Vector2 getPosition() {
            return gameObj_.transform.position;
        }

	    /// <summary>
	    /// Move the object by the given delta
	    /// </summary>
	    public virtual void move(Vector2 dist) {
            gameObj_.transform.position += new Vector3(dist.x, dist.y);
	    }

	    /// <summary>
	    /// Move the object to the given position
	    /// </summary>
	    public virtual void moveTo(Vector2 pos) {
            gameObj_.transform.position = pos;
	    }
        #endregion

        /// <summary>
        /// Depth first: this graphic before its children, each child before its own children.
        /// </summary>
        internal void update(float elapsedTime) {
            doUpdate(elapsedTime);
            for (int i = 0, count = children_.Count; i < count; i++) {
                children_[i].update(elapsedTime);
            }
	    }

	    /// <summary>
	    /// Internal update function that is overridden for modifications based on time passed
	    /// </summary>
	    protected virtual void doUpdate(float elapsedTime) {
	    }

        /// <summary>
        /// Subclasses override this so clones keep their type. addGraphic and the copy constructor
        /// rely on it.
        /// </summary>
        public virtual object Clone() {
            return new Graphic(this);
        }

        /// <summary>
        /// Restores the hierarchy broken by detachChildren. SetParent keeps each child's world
        /// placement.
        /// </summary>
        internal void attachChildren() {
            for (int i = 0, count = children_.Count; i < count; i++) {
                Graphic child = children_[i];
                child.gameObj_.transform.SetParent(gameObj_.transform);
                child.attachChildren();
            }
        }

        /// <summary>
        /// Unparents the children's objects, all the way down, but not this graphic's own.
        /// </summary>
        internal void detachChildren() {
            for (int childInd = 0, numChildren = children_.Count; childInd < numChildren; childInd++) {
                children_[childInd].gameObj_.transform.parent = null;
                children_[childInd].detachChildren();
            }
        }

        #region IFreeable
        public virtual void free() {
            // Leaves the manager's list first, or queues that removal during an update.
            unsubscribe();

            // Game Logic Data
            for (int i = 0; i < GraphicEventType.SIZE.val_; i++) {
                GraphicEventType eventType = CustomEnum<GraphicEventType>.Typecast(i);
                List<Action<GraphicEventType, bool>> callbackList = gfxEventListeners_[i];
                // Each listener is told, with false, that the graphic is going away. Then the list
                // is emptied.
                Action<GraphicEventType, bool>[] callbacks = callbackList.ToArray();
                for (int j = callbacks.Length, k = 0; k < j; k++) {
                    Action<GraphicEventType, bool> callback = callbacks[k];
                    callback(eventType, false);
                }
                callbackList.Clear();
            }

            if (EditorUtilWrapper.IN_GAME_MODE) {
                // Child graphics are freed before this object is destroyed.
                ListUtil.ClearAndFree<Graphic>(children_);

                MeshFilter[] mfs = gameObj_.GetComponentsInChildren<MeshFilter>(true);
                foreach (MeshFilter mf in mfs) {
                    if (mf != null && mf.sharedMesh != null) {
                        // Mesh assets under the object are destroyed with it, so a mesh shared
                        // with other objects goes too.
                        GameObject.Destroy(mf.sharedMesh);
                    }
                }
                GameObject.Destroy(gameObj_);
                gameObj_ = null;
            }
        }
        #endregion IFreeable

        #region Factory Methods
        /// <summary>
        /// Creates default graphic, that, when not attached, lasts no time.
        /// </summary>
        public static Graphic DUMMY {
            // Returns a new graphic on every access; the caller owns and frees it. It is not
            // subscribed.
            get {
                Graphic graphic = new Graphic();
                if (EditorUtilWrapper.IN_GAME_MODE) {
                    GameObject gameObj = new GameObject("DUMMY_GRAPHIC",
                                                     typeof(SpriteRenderer));
                    gameObj.SetActive(false);
                    graphic.setGameObject(gameObj);
                }
                return graphic;
            }
        }

        /// <summary>
        /// Same as DUMMY.
        /// </summary>
        public static Graphic DEFAULT_GFX {
            get {
                Graphic graphic = new Graphic();
                if (EditorUtilWrapper.IN_GAME_MODE) {
                    GameObject gameObj = new GameObject("DUMMY_GRAPHIC",
                                                     typeof(SpriteRenderer));
                    gameObj.SetActive(false);
                    graphic.setGameObject(gameObj);
                }
                return graphic;
            }
        }
        #endregion // Factory Methods
    }
}
