/*
 * Keeps one TimeWatch per label in a single shared instance. Start creates the watch on first use.
 * Stop, reset and the lookups do nothing, or return a marker value, for unknown names. Results can
 * be read per watch, compared as a percentage, or formatted as rows sorted by label. The table
 * columns are padded to the widest value across all watches.
 */
using System;
using System.Collections.Generic;

namespace Util
{
    /**
     * Time profiler, counts rough execution time.  Only to be used for
     * coarse grained profiling of runtime.  For fine grained, use the
     * performance profiler.
     */
    public class TimeProfiler
    {
        // Singleton instance
        public static readonly TimeProfiler Instance = new TimeProfiler();

        private readonly Dictionary<string, TimeWatch> map_ = new Dictionary<string, TimeWatch>();

        private TimeProfiler()
        {
        }

        /// <summary>
        /// Reset this instance.
        /// </summary>
        public void reset()
        {
            foreach (KeyValuePair<string, TimeWatch> kvp in map_)
            {
                kvp.Value.reset();
            }
        }

        public string compareString(string timer1, string timer2)
        {
            double time1 = getTime(timer1);
            double time2 = getTime(timer2);

            if (time1 < time2)
            {
                // The gap is taken relative to the faster time. For example, 2.0 against 3.0 gives
                // (3-2)/2*100 = 50, truncated to int.
                return timer1 + " (" + time1 + ") was " + (int)((time2 - time1) / time1 * 100) + "% faster than " + timer2 + " (" + time2 + ")";
            }
            else if (time2 < time1)
            {
                return timer2 + " (" + time2 + ") was " + (int)((time1 - time2) / time2 * 100) + "% faster than " + timer1 + " (" + time1 + ")";
            }
            else
            {
                return timer1 + " (" + time1 + ") is as fast as " + timer2 + " (" + time2 + ")";
            }
        }

        public double getTime(string name)
        {
            if (map_.ContainsKey(name))
            {
                // difference_ only grows when the outermost stop runs, so a watch that is still
                // running reports only finished spans.
                return map_[name].difference_;
            }
            // -1 marks a name that was never started.
            return -1;
        }

        /// <summary>
        /// Starts the profiler.
        /// </summary>
        /// <param name="name">Name.</param>
        public void startProfileWatch(string name)
        {
            if (!map_.ContainsKey(name))
            {
                map_[name] = new TimeWatch();
            }
            // TimeWatch start is refcounted: nested starts on one name each add to the call count,
            // but time is measured only from the outermost start to its matching stop.
            map_[name].start();
        }

        public void stopProfileWatch(string name)
        {
            if (map_.ContainsKey(name))
            {
                map_[name].stop();
            }
        }

        public void resetProfileWatch(string name)
        {
            if (map_.ContainsKey(name))
            {
                map_[name].reset();
            }
        }

        public string getWatchString(string name)
        {
            if (map_.ContainsKey(name)) 
            {
                return map_[name].ToString();
            }
            return "";
        }


		public List<string> ToStrings()
		{
			List<string> results = new List<string>();

			// Figure out the order
            List<string> keys = new List<string>(map_.Keys);
            keys.Sort(CompareFunctions.CompareString);
			
			// First calculate even-column string lengths for all the watches
			int maxTimeLength = 0;
			int maxCalledLength = 0;
			int maxLabelLength = 0;
			int maxAvgLength = 0;
			int maxMaxLength = 0;
            // This first pass only measures widths; the second pass pads with them, so every row
            // lines up.
            for(int i = 0, n = keys.Count; i < n; i++)
            {
				string label = keys[i];
                TimeWatch watch = map_[label];

				if (label.Length > maxLabelLength)
				{
					maxLabelLength = label.Length;
				}
				int currLength = watch.difference_.ToString(TimeWatch.TIME_PRECISION_STRING).Length;
				if (currLength > maxTimeLength)
				{
					maxTimeLength = currLength;
				}

				currLength = watch.timesCalled_.ToString().Length;
				if (currLength > maxCalledLength)
				{
					maxCalledLength = currLength;
				}

                // A watch that was reset and not started again has zero calls, so this is 0/0,
                // which is NaN in double; its text length still counts toward the width.
                double avgComputeTime = watch.difference_ / watch.timesCalled_;
                currLength = avgComputeTime.ToString(TimeWatch.TIME_PRECISION_STRING).Length;
				if (currLength > maxAvgLength)
				{
					maxAvgLength = currLength;
				}

                currLength = watch.maxTime_.ToString(TimeWatch.TIME_PRECISION_STRING).Length;
                if (currLength > maxMaxLength)
                {
                    maxMaxLength = currLength;
                }
            }
			
			// Then step through and convert all the watches into strings
			for(int i = 0, n = keys.Count; i < n; i++)
			{
				string label = keys[i];
				TimeWatch watch = map_[label];
				
				string resultRow = label + " ";
				// Pads each label to the longest one: labels "ab" and "abcd" give "ab   : " and
				// "abcd : ".
				for(int labelPlusSpaces = label.Length; labelPlusSpaces < maxLabelLength; ++labelPlusSpaces)
				{
					resultRow += " ";
				}
				resultRow += ": ";
				resultRow += watch.ToString(maxTimeLength, maxCalledLength, maxAvgLength, maxMaxLength);
				
				results.Add(resultRow);
			}
			
			return results;
		}
		
		public override string ToString()
		{
			string result = "";
			var rows = ToStrings();
			foreach (string row in rows)
			{
				// Every row ends with a newline, including the last.
				result += row + "\n";
			}
			return result;
		}
    }
}
