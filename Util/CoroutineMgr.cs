/*
 * Runs coroutines for code that is not itself a MonoBehaviour. It routes them through an empty
 * component on a named GameObject, which is found or created lazily on first use.
 */
using System.Collections;
using UnityEngine;

namespace Util
{
    /**
     * This class handles the starting and running of coroutines.
     */
    public class CoroutineMgr
    {
        // Singleton instance
        public static readonly CoroutineMgr Instance = new CoroutineMgr();

        const string COROUTINE_MGR_GAME_OBJ_NAME = "CoroutineMgrGameObj";
        GameObject gObj_;
        CoroutineStarter starter_;

        class CoroutineStarter : MonoBehaviour
        {
        }

        private CoroutineMgr()
        {
        }

        void initGameObj()
        {
            // Both references are rechecked on each call because Unity's overloaded == reports
            // destroyed objects as null, so a destroyed host is found again or recreated.
            if (gObj_ == null || starter_ == null)
            {
                gObj_ = GameObject.Find(COROUTINE_MGR_GAME_OBJ_NAME);
                if (gObj_ == null)
                {
                    gObj_ = new GameObject(COROUTINE_MGR_GAME_OBJ_NAME, new[] { typeof(CoroutineStarter) });
                }
                starter_ = gObj_.GetComponent<CoroutineStarter>();
                if (starter_ == null)
                {
                    starter_ = gObj_.AddComponent<CoroutineStarter>();
                }
            }
        }

        public Coroutine StartCoroutine(IEnumerator coroutine)
        {
            initGameObj();
            // The coroutine belongs to that GameObject and stops if the object is destroyed or
            // deactivated.
            return starter_.StartCoroutine(coroutine);
        }
    }
}
