/*
 * Records a wheel ratio vector with a stamp as a node of a circular doubly linked list. It
 * serializes as the stamp, a colon, then the vector text from Vector2Util.
 */
using System;
using UnityEngine;

namespace Input {
    public class WheelRecord {
        private const char DELIMITER = ':';

        internal WheelRecord prev_;
        internal WheelRecord next_;
        public Vector2 ratio_;
        public int stamp_ = -1;

        internal WheelRecord() {
            next_ = this;
            prev_ = this;
        }
        
        /// <summary>
        /// Relinks the neighbours around this node, then points it at itself so it forms a one-node
        /// list again.
        /// </summary>
        internal void removeFromList() {
            prev_.next_ = next_;
            next_.prev_ = prev_;
            prev_ = this;
            next_ = this;
        }
        
        internal void addAfter(WheelRecord o) {
            o.next_ = next_;
            o.prev_ = this;
            next_.prev_ = o;
            next_ = o;
        }
        
        internal void addBefore(WheelRecord o) {
            o.next_ = this;
            o.prev_ = prev_;
            prev_.next_ = o;
            prev_ = o;
        }

        public WheelRecord(Vector2 wheelRatio, int stamp) :
                this() {
            ratio_ = wheelRatio;
            stamp_ = stamp;
        }

        public void free() {
            removeFromList();
        }

        public override string ToString() {
            return stamp_.ToString() + DELIMITER + 
                Math.Vector2Util.ToString(ratio_);
        }

        /// <summary>
        /// Only the first two colon-separated fields are used, so the vector text must contain no
        /// colon for the round trip to restore the same ratio.
        /// </summary>
        public static WheelRecord FromString(string data) {
            string[] tuple2 = data.Split(DELIMITER);
            string temp = tuple2[0];
            int stamp = int.Parse(temp);
            temp = tuple2[1];
            Vector2 wheelRatio = Math.Vector2Util.Parse(temp);
            return new WheelRecord(wheelRatio, stamp);
        }

    }
}
