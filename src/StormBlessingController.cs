/*
 * Strikes a random living monster eye with lightning at a fixed period of TimeManager time.
 * Configure schedules the first strike one period ahead, and each _Update call starts an attack
 * coroutine once that time is reached. The coroutine moves the lightning to the eye, fires the
 * animator's "attack" trigger and waits until OnExecute clears isWaitingForAttack. It then applies
 * the monster's storm damage through the eye, if the eye is still alive, and plays a sound.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class StormBlessingController : MonoBehaviour
{
	float attackPeriod;
	float nextAttackTime;

	[System.NonSerialized]
	public bool isEnabled;

	bool isWaitingForAttack;

	Animator animator;
	public Transform lightningTransform;

	public void Configure(float _attackPeriod)
	{
		isEnabled = true;
		attackPeriod = _attackPeriod;
		nextAttackTime = Singleton<TimeManager>.instance.time + attackPeriod;
		animator = GetComponent<Animator>();
	}

	public void _Update()
	{
		// Skips frames with no elapsed time, such as when the time scale is zero.
		if (Time.deltaTime <= 0)
			return;

		if (Singleton<TimeManager>.instance.time < nextAttackTime)
			return;

		// The next strike is counted from now, not from the old target: with period 5, due at 10
		// and checked at 10.3, the next one is due at 15.3.
		nextAttackTime = Singleton<TimeManager>.instance.time + attackPeriod;
		StartCoroutine(AttackCoroutine());
	}

	IEnumerator AttackCoroutine()
	{
		MonsterController monster = DisposableSingleton<SceneReferences>.instance.monster;
		if (monster.isDead)
			yield break;

		if (DisposableSingleton<SceneReferences>.instance.ship.isDead)
			yield break;

		List<MonsterEyeController> availableEyes = new List<MonsterEyeController>();
		foreach (MonsterEyeController eye in monster.eyes)
		{
			if (eye.isDead)
				continue;

			availableEyes.Add(eye);
		}

		// No living eye means no strike this period; the next period is already scheduled.
		if (availableEyes.Count == 0)
			yield break;

		MonsterEyeController targetEye = availableEyes[Random.Range(0, availableEyes.Count)];

		Vector3 eyePos = targetEye.transform.position;
		lightningTransform.position = new Vector3(eyePos.x, eyePos.y, lightningTransform.position.z);
		animator.SetTrigger("attack");
		isWaitingForAttack = true;
		while (isWaitingForAttack)
		{
			yield return null;
		}

		// The eye may die while the animation plays; then neither damage nor sound follows.
		if (targetEye.isDead)
			yield break;

		float damage = DisposableSingleton<SceneReferences>.instance.monster.monsterDefinition.stormDamage;
		monster.ReceiveDamage(targetEye.DoDamage(damage, true, false));
		DisposableSingleton<LogicReferences>.instance.audioManager.Play(AudioManager.AudioID.SFX_ElectricHammer);
	}

	public void OnExecute()
	{
		isWaitingForAttack = false;
	}
}
