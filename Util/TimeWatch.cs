namespace Util {
// This class actually measures time, seriously. :]
// start/stop are refcounted, so you can put these
// strewn about via profile macros and not have to worry
// about whether they are set multiple times.
public class TimeWatch
{
	internal const string TIME_PRECISION_STRING = "F5";

	double startTime_ = 0; // timestamp when start is called
	internal double difference_ = 0; // running time
	internal int timesCalled_ = 0; // the # of times this profiler has been called.
	int timesStarted_ = 0; // how many times this profiler has been started (for refcounting purposes)
	internal double maxTime_ = 0; // longest running time in a single instance

	public TimeWatch()
	{
	}
	
	/// <summary>
	/// Starts the watch.
	/// </summary>
	public void start()
	{
		// Only the outermost start takes a timestamp; nested starts just raise the count.
		if (timesStarted_ == 0)
		{
			startTime_ = TimeUtil.GetTimestamp();
		}
		// timesCalled_ counts every start, nested ones included, so averages divide by all calls.
		++timesCalled_;
		++timesStarted_;
	}

	/// <summary>
	/// Gets the time the watch has run so far, even if we haven't stopped it yet.
	/// </summary>
	public double getTimeDelta()
	{
		double result = difference_;
		if (timesStarted_ > 0)
		{
            result += TimeUtil.GetTimestamp() - startTime_;
		}
		return result;
	}

	/// <summary>
	/// Stops the watch.
	/// </summary>
	public void stop()
	{
        // stop without a matching start makes the count negative, after which start no longer
        // takes a timestamp.
        --timesStarted_;
        if (timesStarted_ == 0)
        {
            double newTime = TimeUtil.GetTimestamp() - startTime_;
			difference_ += newTime;
			// Max is per outermost start/stop span, not per nested call.
			if (newTime > maxTime_)
			{
				maxTime_ = newTime;
			}
		}
	}

	/// <returns>True iff the watch is running</returns>
	public bool isStarted()
	{
		return timesStarted_ > 0;
	}

	/// Resets the watch to a state as if it hasn't even been started.
	public void reset()
	{
        timesCalled_ = 0;
		difference_ = 0;
        timesStarted_ = 0;
		maxTime_ = 0;
	}

	public override string ToString()
	{
		return ToString(-1, -1, 7, 7);
	}
	
	public string ToString(int timeLength)
	{
		return ToString(timeLength, -1, 7, 7);
	}

	public string ToString(int timeLength, int calledLength)
	{
		return ToString(timeLength, calledLength, 7, 7);
	}

	public string ToString(int timeLength, int calledLength, int avgLength)
	{
		return ToString(timeLength, calledLength, avgLength, 7);
	}

	/// <summary>
	/// Each length is a minimum column width; values are right-aligned with leading spaces, and -1
	/// means no padding.
	/// </summary>
	public string ToString(int timeLength, int calledLength, int avgLength, int maxLength)
	{
		string result = "Time : ";
		int neededSpaces = difference_.ToString(TIME_PRECISION_STRING).Length;
		for (; neededSpaces < timeLength; ++neededSpaces)
		{
			result += " ";
		}
		result += difference_.ToString(TIME_PRECISION_STRING) + "  # : ";

		neededSpaces = timesCalled_.ToString().Length;
		for (; neededSpaces < calledLength; ++neededSpaces)
		{
			result += " ";
		}
		result += timesCalled_ + "  Avg : ";

        // With timesCalled_ at 0 this is 0/0, which gives NaN.
        double avgtime = difference_ / timesCalled_;
        string avgstring = avgtime.ToString(TIME_PRECISION_STRING);
        neededSpaces = avgstring.Length;
        for (; neededSpaces < avgLength; ++neededSpaces)
		{
            result += " ";
		}
        result += avgstring + "  Max : ";


		string maxstring = maxTime_.ToString(TIME_PRECISION_STRING);
		neededSpaces = maxstring.Length;
        for (; neededSpaces < maxLength; ++neededSpaces)
		{
			result += " ";
		}
		result += maxstring;

		return result;
	}
}

}
