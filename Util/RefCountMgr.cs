using System.Collections.Generic;

namespace Util
{
    /**
	 * Reference counting manager class.  Thread-unsafe, so don't use it in a multithreaded context...
	 * unless you add a manual lock to incRef and decRef.
	 */
    public class RefCountMgr
    {
        // Singleton instance
        public static readonly RefCountMgr Instance = new RefCountMgr();

        /// <summary>
        /// Maps each tracked object to its live count; an object is present only while its count is
        /// at least 1.
        /// </summary>
        readonly Dictionary<object, int> refCounter_ = new Dictionary<object, int>();

        private RefCountMgr()
        {
        }

        public void incRef(object obj)
        {
            if (refCounter_.ContainsKey(obj))
            {
                refCounter_[obj] = refCounter_[obj] + 1;
            }
            else
            {
                refCounter_.Add(obj, 1);
            }
        }

        // Returns true when the reference count drops to zero.
        public bool decRef(object obj)
        {
            // Throws KeyNotFoundException if obj was never incRef'd or has already dropped to
            // zero.
            int refCount = refCounter_[obj];
            if (refCount == 1)
            {
                // Removing the entry at zero lets a later incRef start the count again at 1.
                refCounter_.Remove(obj);
                return true;
            }
            else
            {
                refCounter_[obj] = refCounter_[obj] - 1;
            }
            return false;
        }
    }

}
