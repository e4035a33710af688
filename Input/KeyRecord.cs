/*
 * Records one key event (key code, state and stamp) as a node of a circular doubly linked list,
 * and converts it to and from text of the form stamp:key:u or stamp:key:d.
 */
using System;
using UnityEngine;

namespace Input {
    public class KeyRecord : Util.IFreeable {
        private const char DELIMITER = ':';

        internal KeyRecord prev_;
        internal KeyRecord next_;
        public int key_;
        public InputState state_;
        public int stamp_ = -1;

        /// <summary>
        /// A lone record links to itself, so the list operations need no null checks.
        /// </summary>
        internal KeyRecord() {
            next_ = this;
            prev_ = this;
        }

        /// <summary>
        /// Unlinks this node and points it back at itself, so calling this on a lone node leaves it
        /// unchanged.
        /// </summary>
        internal void removeFromList() {
            prev_.next_ = next_;
            next_.prev_ = prev_;
            prev_ = this;
            next_ = this;
        }

        /// <summary>
        /// Overwrites o's links without unlinking it first, so o must not currently sit in another
        /// list.
        /// </summary>
        internal void addAfter(KeyRecord o) {
            o.next_ = next_;
            o.prev_ = this;
            next_.prev_ = o;
            next_ = o;
        }

        internal void addBefore(KeyRecord o) {
            o.next_ = this;
            o.prev_ = prev_;
            prev_.next_ = o;
            prev_ = o;
        }

        public KeyRecord(int key, InputState state, int stamp) :
                this() {
            key_ = key;
            state_ = state;
            stamp_ = stamp;
        }

        public void free() {
            removeFromList();
        }

        /// <summary>
        /// Only UP is written as u; DOWN, PRESSED and RELEASED all become d. Example: stamp 42, key
        /// 97, DOWN gives 42:97:d.
        /// </summary>
        public override string ToString() {
            if (state_ == InputState.UP) {
                return stamp_.ToString() + DELIMITER + key_ + DELIMITER + "u";
            } else {
                return stamp_.ToString() + DELIMITER + key_ + DELIMITER + "d";
            }
        }

        public static KeyRecord FromString(string data) {
            string[] tuple3 = data.Split(DELIMITER);
            string temp = tuple3[0];
            int stamp = int.Parse(temp);
            temp = tuple3[1];
            int key = int.Parse(temp);
            temp = tuple3[2];
            
            InputState state;
            // Any text other than u reads as DOWN. Fewer than three fields, or a non-numeric stamp
            // or key, throws.
            if (temp == "u") {
                state = InputState.UP;
            } else {
                state = InputState.DOWN;
            }
            
            return new KeyRecord(key, state, stamp);
        }
    }
}
