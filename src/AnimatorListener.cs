/*
 * Relays OnAction1 and OnAction2 calls to the two callbacks passed to Configure; a callback left
 * null is skipped.
 */
using UnityEngine;

public class AnimatorListener : MonoBehaviour
{
    System.Action cb1;
    System.Action cb2;
    public void Configure(System.Action _cb1, System.Action _cb2)
    {
        this.cb1 = _cb1;
        this.cb2 = _cb2;
    }

    public void OnAction1()
    {
        this.cb1?.Invoke();
    }

    public void OnAction2()
    {
        this.cb2?.Invoke();
    }
}
