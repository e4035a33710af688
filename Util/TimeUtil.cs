using System;

namespace Util
{

public static class TimeUtil
{
    /// <summary>
    /// Taken once, when the class is first used; timestamps count from there.
    /// </summary>
    static readonly long AppStartTime = DateTime.Now.Ticks;

    /// <summary>
    /// Timestamps in milliseconds.
    /// </summary>
    public static long GetTimestampMilli()
    {
        // DateTime.Now follows the wall clock, so clock or time zone changes can make timestamps
        // jump.
        return (DateTime.Now.Ticks - AppStartTime) / TimeSpan.TicksPerMillisecond;
    }

    /// <summary>
    /// Timestamps in ticks, i.e., the smallest unit of time we can get from DateTime in .Net.
    /// </summary>
    public static long GetTimestampTicks()
    {
        return (DateTime.Now.Ticks - AppStartTime);
    }

    /// <returns>Approximately, in fractions of seconds.</returns>
	public static double GetTimestamp()
	{
		// E.g. 15,000,000 ticks / 10,000,000 per second gives 1.5 seconds.
		return GetTimestampTicks() * 1.0 / TimeSpan.TicksPerSecond;
	}

}

}
