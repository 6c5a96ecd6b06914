/*
 * Spawns fish hazards from a pooled prefab and steps every live fish each frame. Configure must
 * run first so the pool exists. AttackWithFish gates on monster and ship state, then starts a
 * coroutine that waits for the monster's debris trigger before spawning. Returned fish leave
 * activeFishes and go back to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FishEnemyManager : MonoBehaviour
{
    public FishEnemyController fishEnemyPrefab;

    public List<FishEnemyController> activeFishes = new List<FishEnemyController>();

    private Transform myTransform;

    public void Configure()
    {
        myTransform = transform;

        DisposableSingleton<LogicReferences>.instance.objectPoolManager.CreatePool(fishEnemyPrefab.gameObject);
    }


    public bool AttackWithFish()
    {
        MonsterController monster = DisposableSingleton<SceneReferences>.instance.monster;
        if (monster.isDead || DisposableSingleton<SceneReferences>.instance.ship.isDead) return false;
        if (monster.isHeadBusy) return false;

        // Returning true means only that the attack started; the coroutine can still spawn
        // nothing.
        StartCoroutine(AttackWithFishCoroutine());

        return true;
    }

    public IEnumerator AttackWithFishCoroutine()
    {
        MonsterController monster = DisposableSingleton<SceneReferences>.instance.monster;
        monster.CreateDebrisAnimation();

        while (monster.isWaitingForDebrisTrigger) yield return null;

        // Rechecks, since either side may have died during the wait.
        if (monster.isDead || DisposableSingleton<SceneReferences>.instance.ship.isDead) yield break;

        // A ship on the right (x > 0) makes the fish start on the left and travel right.
        bool isLeft = DisposableSingleton<SceneReferences>.instance.ship.position.x > 0f;
        CreateFish(isLeft);
    }

    public void _Update()
    {
        // A zero deltaTime means no motion can happen.
        if (Time.deltaTime == 0) return;

        // Iterates backwards because fish._Update can call ReturnFish, which removes that entry.
        for (int i = activeFishes.Count - 1; i >= 0; i--)
        {
            FishEnemyController fish = activeFishes[i];
            fish._Update();
        }
    }

    private FishEnemyController CreateFish(bool isLeft)
    {
        GameObject newObject = DisposableSingleton<LogicReferences>.instance.objectPoolManager.GetObjectFromPool(fishEnemyPrefab.gameObject);
        newObject.transform.parent = myTransform;
        newObject.transform.localScale = Vector3.one;

        FishEnemyController fishController = newObject.GetComponent<FishEnemyController>();
        // Configured before SetActive so position and hitbox are set when it appears.
        fishController.Configure(fishEnemyPrefab, ReturnFish, isLeft);

        newObject.SetActive(true);

        activeFishes.Add(fishController);

        return fishController;
    }

    private void ReturnFish(FishEnemyController fishInstance, FishEnemyController fishPrefab)
    {
        activeFishes.Remove(fishInstance);
        // The pool is keyed by the prefab passed back from the fish.
        DisposableSingleton<LogicReferences>.instance.objectPoolManager.ReturnObjectToPool(fishInstance.gameObject, fishPrefab.gameObject);
    }
}
