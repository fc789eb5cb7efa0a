/*
 * Accumulates nStep times frame time toward aliveTime; step returns true once the total is reached
 * and latches finished, so callers reset() to restart or end() to finish at once.
 */
using UnityEngine;

public class HPLCounter  {
    public float aliveTime;
    private float count;
    public bool finished;
    public void reset()
    {
        count = 0;
        finished = false;
    }
    public bool step(float nStep)
    {
        if (finished) return true;
        count += nStep * Time.deltaTime;
        if (count >= aliveTime)
        {
            count = aliveTime;
            finished = true;
            return true;
        }
        return false;
    }

    internal void end()
    {
        finished = true;
    }
}
