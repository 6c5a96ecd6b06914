/*
 * Forwards an attack trigger from the skeleton's object to its TentacleController's hit check.
 */
using UnityEngine;

using Spine;

public class TentacleListener : MonoBehaviour
{
    TentacleController target;

    public void Configure(TentacleController _target)
    {
        target = _target;
    }

    public void OnAttackTrigger()
    {
        target.ActivateHitboxes();
    }
}
