/*
 * Records a pointer position with a stamp as a node of a circular doubly linked list, and
 * round-trips it through text of the form stamp:x:y. A position of int.MaxValue on both axes marks
 * a move-out.
 */
using System;

namespace Input {
    public class MoveRecord {
        private const char DELIMITER = ':';

        internal MoveRecord prev_;
        internal MoveRecord next_;
        public int posX_;
        public int posY_;
        public int stamp_ = -1;

        /// <summary>
        /// Both coordinates become int.MaxValue, for which isMoveOut returns true.
        /// </summary>
        public MoveRecord(int stamp) :
                this(int.MaxValue, int.MaxValue, stamp) {
        }

        public MoveRecord(int posX, int posY, int stamp) :
                this() {
            posX_ = posX;
            posY_ = posY;
            stamp_ = stamp;
        }

        internal MoveRecord() {
            next_ = this;
            prev_ = this;
        }
        
        internal void removeFromList() {
            prev_.next_ = next_;
            next_.prev_ = prev_;
            prev_ = this;
            next_ = this;
        }
        
        /// <summary>
        /// o's old links are overwritten, so o must be detached before insertion.
        /// </summary>
        internal void addAfter(MoveRecord o) {
            o.next_ = next_;
            o.prev_ = this;
            next_.prev_ = o;
            next_ = o;
        }
        
        internal void addBefore(MoveRecord o) {
            o.next_ = this;
            o.prev_ = prev_;
            prev_.next_ = o;
            prev_ = o;
        }

        public bool isMoveOut() {
            // Both axes must match; a real position with only one coordinate at int.MaxValue is
            // not a move-out.
            return posX_ == int.MaxValue && posY_ == int.MaxValue;
        }

        /// <summary>
        /// A move-out record with stamp 7 serializes as 7:2147483647:2147483647, which FromString
        /// parses back into a move-out.
        /// </summary>
        public override string ToString() {
            return stamp_.ToString() + DELIMITER +
                posX_ + DELIMITER +
                posY_;
        }

        public void free() {
            removeFromList();
        }

        /// <summary>
        /// Needs three colon-separated integers; a missing field or non-numeric text throws.
        /// </summary>
        public static MoveRecord FromString(string data) {
            string[] tuple3 = data.Split(DELIMITER);
            string temp = tuple3[0];
            int stamp = int.Parse(temp);
            temp = tuple3[1];
            int posX = int.Parse(temp);
            temp = tuple3[2];
            int posY = int.Parse(temp);
            return new MoveRecord(posX, posY, stamp);
        }
    }
}
