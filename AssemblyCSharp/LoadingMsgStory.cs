/*
 * Shows a fixed sequence of loading messages in a MsgLog, one per displayNext call, wrapping to
 * the first after the last; getDelayToNext gives the pause before the following message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Util;

namespace AssemblyCSharp
{
    public class LoadingMsgStory
    {
        private List<LoadingMsgInfo> infos_;
        private int currIndex_;

        public LoadingMsgStory(params LoadingMsgInfo[] infos)
        {
            infos_ = new List<LoadingMsgInfo>(infos);
        }

        public bool displayNext(MsgLog log)
        {
            LoadingMsgInfo info = infos_[currIndex_];
            log.displayMsg(info.text_, info.type_);
            log.update(100);
            ++currIndex_;
            // With three infos, the third call resets the index to 0 and returns false to signal
            // the sequence finished.
            if (currIndex_ >= infos_.Count)
            {
                currIndex_ = 0;
                return false;
            }
            return true;
        }

        public float getDelayToNext()
        {
            // Uses the delay of the message about to be shown, not the one just displayed.
            LoadingMsgInfo info = infos_[currIndex_];
            return info.delay_.getValue(RandomMgr.Instance.gen_.randFloat());
        }
    }
}
