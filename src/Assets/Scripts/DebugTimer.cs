/*
 * Named stopwatches based on Time.time, kept in a static dictionary. startTimer creates or
 * restarts a timer, and stopTimer freezes its end time. getTimer returns a timer for getDuration
 * or ToString. Unknown names only log a warning, and getTimer then returns null.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugTimer
{
    public string m_name = "timer";
    public float m_startTime = 0;
    public float m_endTime = 0;
    public bool m_started = false;

    private static Dictionary<string,DebugTimer> ms_timers = new Dictionary<string,DebugTimer>();

    private DebugTimer(string name)
    {
        m_name = name;
    }

    public static void startTimer(string name)
    {
        if (ms_timers.ContainsKey(name) == true)
        {
            ms_timers[name].start();
        }
        else
        {
            DebugTimer timer = new DebugTimer(name);
            ms_timers.Add(name, timer);
            timer.start();
        }
    }

    public static void stopTimer(string name)
    {
        if (ms_timers.ContainsKey(name) == true)
        {
            ms_timers[name].stop();
        }
        else
        {
            Debug.LogWarning("Timer \"" + name + "\" does not exist");
        }
    }

    public static DebugTimer getTimer(string name)
    {
        if (ms_timers.ContainsKey(name) == true)
        {
            return (ms_timers[name]);
        }

        Debug.LogWarning("Timer \"" + name + "\" does not exist");
        return (null);
    }

    public void start()
    {
        m_startTime = Time.time;
        // An end time of 0 means the timer is running, so getDuration measures up to the present.
        m_endTime = 0;
        m_started = true;
    }

    public void stop()
    {
        // Stopping an unstarted timer does nothing. Stopping twice moves the end time to the later
        // call.
        if (m_started == true)
            m_endTime = Time.time;
    }

    public float getDuration()
    {
        // If stop runs while Time.time is still 0, the end time stays 0 and the timer reads as
        // still running.
        if (m_endTime == 0)
            return (Time.time - m_startTime);
        else
            return (m_endTime - m_startTime);
    }

    public override string ToString()
    {
        return ("Timer \"" + m_name + "\" startTime : " + m_startTime + ", endTime : " + m_endTime + ", duration : " + getDuration());
    }
}
