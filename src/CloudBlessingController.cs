/*
 * Moves this object sideways so it stays above the monster's head on each _Update call, holding x
 * at 0 until the monster has appeared; y and z never change. Configure must run first, since it
 * caches the transform.
 */
using UnityEngine;

public class CloudBlessingController : MonoBehaviour
{
	public bool isActive;

	Transform myTransform;

	public void Configure()
	{
		isActive = true;
		gameObject.SetActive(true);
		myTransform = transform;
	}

	public void _Update()
	{
		MonsterController monster = DisposableSingleton<SceneReferences>.instance.monster;
		if (monster == null)
			return;

		if (!monster.hasAppeared)
		{
			myTransform.position = new Vector3(0f, myTransform.position.y, myTransform.position.z);
			return;
		}

		myTransform.position = new Vector3(monster.headPosition.x, myTransform.position.y, myTransform.position.z);
	}
}
