/*
 * Keeps a game clock that only advances when _Update is called, and offers a coroutine wait
 * measured against that clock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimeManager : Singleton<TimeManager>
{
    float _time = 0;
    public float time { get { return this._time; } }
    /// <summary>
    /// Passes Unity's frame delta through unchanged; only time depends on _Update being called.
    /// </summary>
    public float deltaTime { get { return Time.deltaTime; } }

    public void _Update()
    {
        this._time += Time.deltaTime;
    }

    public IEnumerator WaitForSeconds(float seconds)
    {
        // A zero or negative duration ends the wait at once without yielding a frame.
        float endTime = this._time + seconds;
        while (this._time < endTime)
        {
            yield return null; 
        }
    }
}
