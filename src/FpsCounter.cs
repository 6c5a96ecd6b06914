using UnityEngine;

/// <summary>
/// Measures frames per second in real time and logs it once a second (editor and debug builds).
/// </summary>
public class FpsCounter : Singleton<FpsCounter>
{
    private int frames;
    private float elapsed;

    void Update()
    {
        frames++;
        elapsed += Time.unscaledDeltaTime;

        if (elapsed >= 1f)
        {
            Log.Debug("FPS: {0:0.0}", frames / elapsed);
            frames = 0;
            elapsed = 0;
        }
    }
}
