using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes its transform (the camera) around its rest position, one random offset per frame, then
/// puts it back. A new shake replaces the running one; Int32.MaxValue shakes until the scene ends.
/// </summary>
public class ScreenShakeController : MonoBehaviour
{
    private Transform myTransform;
    private Vector3 restPosition;
    private Coroutine currentShake;

    public void Shake(int times, float magnitude)
    {
        if (currentShake != null)
        {
            StopCoroutine(currentShake);
        }
        else
        {
            myTransform = transform;
            restPosition = myTransform.localPosition;
        }

        currentShake = StartCoroutine(ShakeCoroutine(times, magnitude));
    }

    IEnumerator ShakeCoroutine(int times, float magnitude)
    {
        for (int i = 0; i < times; i++)
        {
            myTransform.localPosition = restPosition + new Vector3(Random.Range(-magnitude, magnitude), Random.Range(-magnitude, magnitude), 0);

            yield return null;
        }

        myTransform.localPosition = restPosition;
        currentShake = null;
    }
}
