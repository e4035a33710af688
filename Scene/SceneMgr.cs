/*
 * Sorts scene objects into one scene per scene type and links each viewport type to a viewport
 * over one of those scenes, plus a separate cover scene and viewport. init must run before any
 * other call, because it fills the lists that every lookup indexes by val_. Each frame,
 * updateGraphics refreshes camera stacking if it is marked dirty, updates the visible viewports,
 * then the cover viewport, then the debug drawer. DebugDrawer adds temporary objects to the scene
 * at once and passes them to a limbo manager on the next graphics update.
 */
using UnityEngine;
using System.Collections.Generic;

using Util;
using Math;

namespace Scene {
	// CLASS SceneMgr ---------------------------------------------
	// ------------------------------------------------------------
	public class SceneMgr {
		public static readonly SceneMgr Instance = new SceneMgr();

		public const float UNITY_Z_INCREMENT = 0.1f;
		
		private List<Scene> scenes_ = new List<Scene>();
		private List<Viewport> viewports_ = new List<Viewport>();
		private bool viewportsDirty_ = true;

		private Viewport coverViewport_;
		private Scene coverScene_;

		private SceneMgr() {
		}

		public void init() {
			// Builds one scene per SceneType in enum order, so scenes_[type.val_] finds the
			// matching scene.
			for (int i = 0; i < SceneType.SIZE.val_; ++i) {
				scenes_.Add(new LayeredScene<SceneLayerList>());
			}

			coverScene_ = new LayeredScene<SceneLayerList>();

			for (int i = 0; i < ViewportType.SIZE.val_; ++i) {
				// Adds viewports in ViewportType order so that viewports_[type.val_] matches, and
				// several viewport types may share one scene.
				ViewportType type = (ViewportType)(CustomEnum<ViewportType>)i;
				Scene scene = scenes_[type.sceneType_.val_];
				Viewport vp = new Viewport(type, scene);
				viewports_.Add(vp);
			}

			coverViewport_ = new Viewport(ViewportType.COVER, coverScene_);
			// Only the cover viewport is shown here; the rest stay as the Viewport constructor
			// leaves them until showViewport is called.
			coverViewport_.show();
		}

		public float getStageWidth() {
			return Screen.width;
		}

		public float getStageHeight() {
			return Screen.height;
		}

		public AABBox getStageDims() {
			return new AABBox(0, Screen.width, 0, Screen.height);
		}

		public AABBox getCoverDims() {
			return ViewportType.COVER.getDims();
		}

		public void addSceneObject(SceneObject obj) {
			Scene scene = scenes_[obj.sceneType_.val_];
			scene.addSceneObject(obj);
		}

		public void addCoverObject(SceneObject obj) {
			// The scene type is set to COVER before the add, so the object's sceneType_ stays
			// consistent with the scene it lives in.
			obj.setSceneType(SceneType.COVER);
			coverScene_.addSceneObject(obj);
		}

		public void removeSceneObject(SceneObject obj) {
			if (obj.scene_ != null) {
				obj.scene_.removeSceneObject(obj);
				// Clearing scene_ makes a second remove of the same object do nothing.
				obj.scene_ = null;
			}
		}

		public void showViewport(ViewportType type) {
			// Only showing marks cameras for restacking; hideViewport leaves the flag alone.
			viewportsDirty_ = true;
			Viewport vp = viewports_[type.val_];
			vp.show();
		}

		public void hideViewport(ViewportType type) {
			Viewport vp = viewports_[type.val_];
			vp.hide();
		}

		public void setViewportBgColor(ViewportType type, Color color) {
			Viewport vp = viewports_[type.val_];
			vp.bgColor_ = color;
		}

		public void updateGraphics(float elapsedTime) {
			if (viewportsDirty_) {
				foreach (Viewport viewport in viewports_) {
					// Regular viewports are refreshed in list order and the cover viewport last.
					viewport.camera_.refreshCamOnTop();
				}
				coverViewport_.camera_.refreshCamOnTop();

				this.viewportsDirty_ = false;
			}

			foreach (Viewport viewport in viewports_) {
				if (viewport.isVisible_) {
					viewport.updateGraphics(elapsedTime);
				}
			}

			coverViewport_.updateGraphics(elapsedTime);

			DebugDrawer.Instance.updateGraphics(elapsedTime);
		}

		public Camera getCamera(ViewportType targetViewport) {
			Viewport vp = viewports_[targetViewport.val_];
			return vp.camera_;
		}

		public void setCameraBounds(ViewportType vType, AABBox bounds) {
			Viewport vp = viewports_[vType.val_];
			Camera cam = vp.camera_;

			cam.bounds_ = bounds;

			// A bounds area narrower than the view is widened equally on both sides. For example,
			// bounds width 400 and view width 600 give 100 added to each side, for a width of 600.
			if (bounds.width_ < cam.vField_.width_) {
				float diffWidth = cam.vField_.width_ - bounds.width_;
				diffWidth *= 0.5f;

				cam.bounds_.l_ -= diffWidth;
				cam.bounds_.r_ += diffWidth;
			}

			if (bounds.height_ < cam.vField_.height_) {
				float diffHeight = cam.vField_.height_ - bounds.height_;
				diffHeight *= 0.5f;

				// Top is the smaller coordinate, so growing the area lowers t_ and raises b_.
				cam.bounds_.t_ -= diffHeight;
				cam.bounds_.b_ += diffHeight;
			}

			// Clamping runs after widening, so a view larger than the level is centred on it
			// rather than pinned to one edge.
			cam.clampToBounds();
		}
		
		public bool isViewportVisible(ViewportType vType) {
			Viewport vp = viewports_[vType.val_];
			return vp.isVisible();
		} 
		
		// returns true if position is inside targetViewport's dimensions
		public bool isInsideViewport(Vector2 pos, ViewportType targetViewport) {
			// Tests the type's fixed dims_, not the camera, so pos must be a screen position, just
			// as in isScreenPosInViewport.
			return targetViewport.dims_.containsPos(pos);
		}

		public bool isScreenPosInViewport(ViewportType targetViewport, Vector2 screenPos) {
			return targetViewport.dims_.containsPos(screenPos);
		}

		public Vector2 toViewportSpace(Vector2 pos, ViewportType targetViewport) {
			Viewport vp = viewports_[targetViewport.val_];
			// For example, dims top-left (100,50), view top-left (0,200) and pos (150,60) give
			// (50,210).
			return pos - targetViewport.dims_.topLeft_ + vp.camera_.vField_.topLeft_;
		}

		public Vector2 fromViewportSpace(Vector2 pos, ViewportType currentViewport) {
			Viewport vp = viewports_[currentViewport.val_];
			// This is the exact inverse of toViewportSpace, so (50,210) maps back to (150,60).
			return pos + currentViewport.dims_.topLeft_ - vp.camera_.vField_.topLeft_;
		}
	} // end of class SceneMgr

	// CLASS DebugDrawer ------------------------------------------
	// ------------------------------------------------------------
	public class DebugDrawer {
		public static readonly DebugDrawer Instance = new DebugDrawer();

		/// <summary>
		/// Because this is negative, the first update with a positive elapsed time reports the
		/// object as expired.
		/// </summary>
		public static readonly float SINGLE_FRAME_DURATION = -1f;

		private class DebugDrawerInfo : Limbo.IUpdatedObjectConditional, IFreeable {
			public DebugDrawerInfo(SceneObject sceneObj, float duration) {
				sceneObj_ = sceneObj;
				timeLeft_ = duration;

				// The object becomes visible here, when draw is called, not when the limbo manager
				// receives it.
				SceneMgr.Instance.addSceneObject(sceneObj);
			}

			public bool update(float elapsedTime) {
				timeLeft_ -= elapsedTime;

				// Returns false once time is used up, and free then releases the object.
				return (timeLeft_ > 0);
			}

			public void free() {
				sceneObj_.free();
			}

		private SceneObject sceneObj_;
		private float timeLeft_;
		};

		private Limbo.LimboMgr limboMgr_;
		private List<DebugDrawerInfo> buffer_ = new List<DebugDrawerInfo>();
		
		private DebugDrawer() {
			limboMgr_ = new Limbo.LimboMgr();
		}

		internal void updateGraphics(float elapsedTime) {
			// Objects drawn since the last frame are handed over only after this frame's limbo
			// update.
			limboMgr_.update(elapsedTime);

			foreach (DebugDrawerInfo i in buffer_) {
				limboMgr_.sendUpdatedObj(i);
			}

			buffer_.Clear();
		}
		
		public void draw(ref SceneObject sceneObj, float duration) {
			sceneObj.setZGroup(ZGroup.DEBUG);
			buffer_.Add(new DebugDrawerInfo(sceneObj, duration));
		}

		public void draw(ref SceneObject sceneObj) {
			draw (ref sceneObj, DebugDrawer.SINGLE_FRAME_DURATION);
		}
		
		public void clear() {
			// buffer_ is not emptied, so objects drawn before clear are still handed to the new
			// manager on the next update.
			limboMgr_.free();
			limboMgr_ = new Limbo.LimboMgr();
		}
	} // end of class DebugDrawer
	  
} // end of namespace Scene
