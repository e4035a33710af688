/*
 * Places a Text in a scene by cloning the given Text, subscribing the clone and registering the
 * clone's game object as this scene object's own. Every other member forwards to that clone. Size,
 * text, color, alpha, scale, orientation, position and event listeners all live on the Text.
 */
using UnityEngine;
using Scene;
using Limbo;
using Util;

namespace Gfx {
	public class TextSceneObject : SceneObject, IFadableObject, IFreeable {
		private Text txt_;
		
		public TextSceneObject(Text txt, SceneType sceneType, Vector2 pos)
			: this(txt, sceneType, pos, ZGroup.DEFAULT, 0) {}
		public TextSceneObject(Text txt, SceneType sceneType, Vector2 pos, ZGroup zGroup)
			: this(txt, sceneType, pos, zGroup, 0) {}
		public TextSceneObject(Text txt, SceneType sceneType, Vector2 pos, ZGroup zGroup, int z)
			: base(sceneType, zGroup, z) {
			// Works on a clone of the caller's Text; this overload also moves the clone to pos
			// before its game object is registered.
			txt_ = txt.Clone() as Text;
			txt_.subscribe();
			txt_.moveTo(pos);
			
			setGameObjRef(txt_.gameObj_);
		}
		
		public TextSceneObject(Text txt, SceneType sceneType)
			: this(txt, sceneType, ZGroup.DEFAULT, 0) {}
		public TextSceneObject(Text txt, SceneType sceneType, ZGroup zGroup)
			: this(txt, sceneType, zGroup, 0) {}
		public TextSceneObject(Text txt, SceneType sceneType, ZGroup zGroup, int z)
			: base(sceneType, zGroup, z) {
			txt_ = txt.Clone() as Text;
			txt_.subscribe();
			
			setGameObjRef(txt_.gameObj_);
		}
		
		/// <summary>
		/// Copies through the overload without a position, cloning o's Text again with o's scene
		/// type, z group and z index.
		/// </summary>
		public TextSceneObject(TextSceneObject o)
			: this(o.txt_, o.getSceneType(), o.getZGroup(), o.getZIndex()) {}
		
		public float width_ {
			get { return txt_.width_; }
		}
		
		public float height_ {
			get { return txt_.height_; }
		}
		
		public void setText(string text) {
			txt_.setText(text);
		}
		
		public string getText() {
			return txt_.getText();
		}
		
		public void setColor(Color fontColor) {
			txt_.setColor(fontColor);
		}
		
		public void setAlpha(float alpha) {
			txt_.setAlpha(alpha);
		}
		
		public float getAlpha() {
			return txt_.getAlpha();
		}
		
		public void setScale(float scale) {
			txt_.setScale(scale);
		}
		
		public float getScale() {
			return txt_.getScale();
		}
		
		public float getOrientation() {
			return txt_.getOrientation();
		}
		
		public void setOrientation(float angleDeg) {
			txt_.setOrientation(angleDeg);
		}
		
		public void move(Vector2 dist) {
			txt_.move(dist);
		}
		
		public void moveTo(Vector2 pos) {
			txt_.moveTo(pos);
		}
		
		public Vector2 getPosition() {
			return txt_.getPosition();
		}
		
		public Vector2 getTextCenterPos() {
			return txt_.getTextCenterPos();
		}
		
		public void addEventListener(System.Action<GraphicEventType, bool> callback, GraphicEventType eventType) {
			txt_.addEventListener(callback, eventType);
		}
		
		public void removeEventListener(System.Action<GraphicEventType, bool> callback, GraphicEventType eventType) {
			txt_.removeEventListener(callback, eventType);
		}
		
		/// <summary>
		/// Does nothing here; the Text's game object is registered with the scene object in the
		/// constructors.
		/// </summary>
		public override void render(int offsetX, int offsetY) {}
		
		public override object Clone() {
			return new TextSceneObject(this);
		}
		
		/// <summary>
		/// Frees the base scene object first, then the cloned Text.
		/// </summary>
		public override void free() {
			base.free();
			txt_.free();
		}
	}
}
