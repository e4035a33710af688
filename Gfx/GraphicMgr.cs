/*
 * Keeps every subscribed Graphic in a circular doubly linked list headed by a sentinel graphic,
 * and each frame updates only those whose group matches the active group. Graphic.subscribe and
 * unsubscribe call in here; while an update pass walks the list, those changes are queued and
 * applied in order once the walk ends. Switching groups pauses the animations of graphics outside
 * the new group and resumes the others. It also holds loaded particle types by name, replacing the
 * whole set when a new list arrives.
 */
using System.Collections.Generic;
using UnityEngine;

using Loading;
using Math;
using Util;

namespace Gfx {
    public class GraphicMgr : LoadableDataObject {
        public static readonly GraphicMgr Instance = new GraphicMgr();
        internal GraphicGroup activeGroup_ = GraphicGroup.DEFAULT;
        /// <summary>
        /// Sentinel head of the list: an empty super-graphic that is never updated itself. An empty
        /// list has its next_ and prev_ pointing back at it, so every walk starts at next_ and
        /// stops on returning here.
        /// </summary>
        private Graphic graphics_ = new Graphic(new Graphic[0]);
        private bool updating_ = false;
        // Used to ensure that the graphic list isn't modified as we iterate.
        private List<Graphic> graphicsDiff_ = new List<Graphic>();
        // If true, the difference was added. Otherwise, it was removed.
        private List<bool> graphicsDiffAdded_ = new List<bool>();

        // Atmospieric particle systems
        private List<ParticleType> particleTypes_ = null;
        private Dictionary<string, ParticleType> particleTypeMap_ = new Dictionary<string, ParticleType>();

        private GraphicMgr() : base() { }

        public void setGraphicGroup(GraphicGroup group) {
            if (group == null) {
                // Graphics subscribed while this is active take NO_GROUP as their group, since
                // Graphic.subscribe copies activeGroup_.
                activeGroup_ = GraphicGroup.NO_GROUP;
            }
            else {
                activeGroup_ = group;
            }

            for (Graphic gfx = graphics_.next_; gfx != graphics_; gfx = gfx.next_) {
                // Turn on game objects of the specified group, pause the rest
                if (gfx.group_ == activeGroup_) {
                    gfx.unpauseGraphic();
                }
                else {
                    gfx.pauseGraphic();
                }
            }
        }

        public void update(float elapsedTime) {
            updating_ = true;
            for (Graphic graphic = graphics_.next_; graphic != graphics_; graphic = graphic.next_) {
                if (activeGroup_ == graphic.group_) {
                    graphic.update(elapsedTime);
                }
            }
            updating_ = false;

            // Queued changes replay in the order they were made, so a graphic subscribed and then
            // unsubscribed during one pass is added and then removed. Applying them inside the
            // walk would break it: removeFromList points the removed graphic's next_ at itself, so
            // the loop would never move past it.
            for (int i = 0, count = graphicsDiff_.Count; i < count; i++) {
                Graphic graphic = graphicsDiff_[i];
                bool added = graphicsDiffAdded_[i];
                if (added) {
                    this.graphics_.addBefore(graphic);
                } else {
                    graphic.removeFromList();
                }
            }
            graphicsDiff_.Clear();
            graphicsDiffAdded_.Clear();
        }

        private static List<Loadable> GetLoadables() {
	        List<Loadable> list = new List<Loadable>();
            list.Add(LoadableList.CreateInstance<ParticleType>("ParticleTypes", null, SetParticleTypes));
	        return list;
        }

        public static void SetParticleTypes(object target, List<ParticleType> val) {
            if (Instance.particleTypes_ != null) {
                foreach (ParticleType particleType in Instance.particleTypes_) {
                    particleType.free();
                }
                Instance.particleTypeMap_.Clear();
            }

            Instance.particleTypes_ = val;
            foreach (ParticleType particleType in Instance.particleTypes_) {
                // Dictionary.Add throws if two loaded types share a name_.
                Instance.particleTypeMap_.Add(particleType.name_, particleType);
            }
        }

        private static LoadBehavior GetLoadBehavior() {
            return LoadBehavior.LOAD_IN_EDITOR;
        }
        private static int GetLoadPriority() {
            return 10;
        }

        /// <summary>
        /// An unknown name yields null rather than an exception.
        /// </summary>
        public ParticleType getParticleType(string name) {
            if (particleTypeMap_.ContainsKey(name)) {
                return particleTypeMap_[name];
            }
            else {
                return null;
            }
        }

        public List<string> getParticleTypeNames() {
            // Returns a new list, so callers may change it without touching the map.
            return new List<string>(particleTypeMap_.Keys);
        }

        #region Doubly Linked List
        // Doubly Linked List Data accessed by Graphic
        internal void subscribeGraphic(Graphic graphic) {
            if (updating_) {
                this.graphicsDiff_.Add(graphic);
                this.graphicsDiffAdded_.Add(true);
            }
            else {
                // Inserting before the sentinel appends at the tail, so updates run in
                // subscription order.
                this.graphics_.addBefore(graphic);
            }
        }

        internal void unsubscribeGraphic(Graphic graphic) {
            if (updating_) {
                this.graphicsDiff_.Add(graphic);
                this.graphicsDiffAdded_.Add(false);
            }
            else {
                graphic.removeFromList();
            }
        }
        #endregion Doubly Linked List
    }
}
