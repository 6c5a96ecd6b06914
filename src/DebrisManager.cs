/*
 * Spawns debris as a monster attack and keeps the spawned pieces updated. Configure builds a
 * level-to-prefab map and a pool for each prefab. AttackWithDebris checks for room beside the ship
 * and starts a coroutine that waits for the monster's debris animation, checks again and places
 * pieces. Each piece comes from the pool, joins activeDebris, is ticked by _Update and leaves the
 * list through ReturnDebris.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DebrisManager : MonoBehaviour
{
    // PUBLIC MEMBERS
    public List<DebrisReference> debrisPrefabsReference ;
    public float debrisPositionY = -1.052f;
    public float minEdgeDistance = 0.5f;

    // PRIVATE MEMBERS
    private Dictionary<DebrisLevel, DebrisController> debrisPrefabs;

    private Transform myTransform;

    private float oceanWidth;

    private List<DebrisController> activeDebris = new List<DebrisController>();

    #region PUBLIC METHODS

    /// <summary>
    /// Must run before _Update or any attack, since it sets the map, the transform cache, the ocean
    /// width and the pools they use.
    /// </summary>
    public void Configure (float _oceanWidth)
    {
        debrisPrefabs = new Dictionary<DebrisLevel, DebrisController>();
        foreach (var reference in debrisPrefabsReference)
        {
            debrisPrefabs.Add(reference.level, reference.prefab);
        }
        myTransform = transform;
        oceanWidth = _oceanWidth;

        // Configure debris pool
        foreach (DebrisController debrisPrefab in debrisPrefabs.Values)
        {
            DisposableSingleton<LogicReferences>.instance.objectPoolManager.CreatePool(debrisPrefab.gameObject);
        }
    }

    public void _Update ()
    {
        // A zero frame time, as when time is paused, ticks no debris.
        if (Time.deltaTime == 0) return;

        // Walks backward so that if a piece leaves activeDebris during its own update, the entries
        // still to visit do not shift.
        for (int i = activeDebris.Count - 1; i >= 0; i--)
        {
            DebrisController debris = activeDebris[i];
            debris._Update();
        }
    }

    #region Attack

    /// <summary>
    /// Returns true only when the coroutine was started. The coroutine repeats the space check
    /// after the animation, so a true result does not promise any debris.
    /// </summary>
    public bool AttackWithDebris(int quantity)
    {
        MonsterController monster = SceneReferences.instance.monster;

        // if monster is dead or ship is dead, return;
        if (monster.isDead || SceneReferences.instance.ship.isDead) return false;

        // if monster is performing attack, return;
        if (monster.isHeadBusy) return false;

        // check space available
        ShipController ship = SceneReferences.instance.ship;
        float posX = ship.position.x;
        // Free width on each side, less twice the edge margin. For example, with width 10, margin
        // 0.5 and the ship at x 1, left is 6 - 1 = 5 and right is 5 - 1 - 1 = 3; negative values
        // clamp to 0.
        float leftSpace = (posX + oceanWidth / 2f) - (2 * minEdgeDistance);
        leftSpace = leftSpace > 0 ? leftSpace : 0;
        bool isLeftAvailable = leftSpace > 0;

        float rightSpace = (oceanWidth / 2f) - (2 * minEdgeDistance) - posX;
        rightSpace = rightSpace > 0 ? rightSpace : 0;
        bool isRightAvailable = rightSpace > 0;


        // Check if any debris is present in a side
        foreach (DebrisController debris in activeDebris)
        {
            // Any existing piece closes its whole side, so each side holds at most one piece.
            if (debris.isLeftFromShip) isLeftAvailable = false;
            else isRightAvailable = false;
        }
        if (!isRightAvailable) rightSpace = 0;
        if (!isLeftAvailable) leftSpace = 0;

        float totalSpace = leftSpace + rightSpace;

        if (totalSpace == 0)
        {
            return false;
        }

        StartCoroutine(AttackWithDebrisCoroutine(quantity));
        return true;
    }

    /// <summary>
    /// Checks again after the wait because the ship may have moved or died during the animation. It
    /// then spawns up to quantity pieces, at most one per side.
    /// </summary>
    public IEnumerator AttackWithDebrisCoroutine(int quantity)
    {
        MonsterController monster = SceneReferences.instance.monster;
        monster.CreateDebrisAnimation();
        while (monster.isWaitingForDebrisTrigger)
        {
            yield return null;
        }

        // if monster is dead or ship is dead, return;
        if (monster.isDead || SceneReferences.instance.ship.isDead) yield break;

        // check space available
        ShipController ship = SceneReferences.instance.ship;
        float posX = ship.position.x;
        float leftSpace = (posX + oceanWidth / 2f) - (2 * minEdgeDistance);
        leftSpace = leftSpace > 0 ? leftSpace : 0;
        bool isLeftAvailable = leftSpace > 0;

        float rightSpace = (oceanWidth / 2f) - (2 * minEdgeDistance) - posX;
        rightSpace = rightSpace > 0 ? rightSpace : 0;
        bool isRightAvailable = rightSpace > 0;


        // Check if any debris is present in a side
        foreach (DebrisController debris in activeDebris)
        {
            if (debris.isLeftFromShip) isLeftAvailable = false;
            else isRightAvailable = false;
        }
        if (!isRightAvailable) rightSpace = 0;
        if (!isLeftAvailable) leftSpace = 0;

        float totalSpace = leftSpace + rightSpace;

        if (totalSpace == 0)
        {
            yield break;
        }
        int remaining = quantity;
        do
        {
            // One draw picks the side, weighted by its free width, and also the offset within it.
            // With left 5 and right 3, a draw below 5 goes left.
            float rand = Random.Range(0f, totalSpace);

            if (rand < leftSpace)
            {
                leftSpace = 0;
                // With width 10 and rand 2, this gives -5 + 0.5 + 2 = -2.5.
                float spawnX = -oceanWidth/2 + minEdgeDistance + rand;
                CreateDebris(new Vector3(spawnX, debrisPositionY, SceneReferences.instance.ship.position.z - 0.1f), DebrisLevel.Lvl_1);
            }
            else
            {
                // Closing the used side leaves only the other side for the next pass, and ends the
                // loop once both are used.
                rightSpace = 0;
                // On a first pass with the ship at x 1, rand 6 and left 5, this gives 1 + 0.5 + 1
                // = 2.5.
                float spawnX = ship.position.x + minEdgeDistance + (rand - leftSpace);
                CreateDebris(new Vector3(spawnX, debrisPositionY, SceneReferences.instance.ship.position.z-0.1f), DebrisLevel.Lvl_1);
            }
            totalSpace = leftSpace + rightSpace;
            remaining -= 1;
        } while (totalSpace > 0 && remaining > 0);
    }

    #endregion

    #endregion

    #region PRIVATE METHODS

    /// <summary>
    /// Parents a pooled instance here with unit scale, and hands it its prefab and ReturnDebris so
    /// it can send itself back to the matching pool.
    /// </summary>
    private DebrisController CreateDebris(Vector3 position, DebrisLevel debrisLevel)
    {
        DebrisController debrisPrefab = debrisPrefabs[debrisLevel];
        GameObject debrisGo = DisposableSingleton<LogicReferences>.instance.objectPoolManager.GetObjectFromPool(debrisPrefab.gameObject);
        debrisGo.transform.parent = myTransform;
        debrisGo.transform.position = position;
        debrisGo.transform.localScale = Vector3.one;

        DebrisController debris = debrisGo.GetComponent<DebrisController>();

        debris.Configure(debrisPrefab, ReturnDebris);
        debrisGo.SetActive(true);
        activeDebris.Add(debris);
        return debris;
    }

    /// <summary>
    /// Drops the piece from activeDebris before pooling it, so later side checks no longer count
    /// it.
    /// </summary>
    private void ReturnDebris(DebrisController debris, DebrisController debrisPrefab)
    {
        activeDebris.Remove(debris);
        DisposableSingleton<LogicReferences>.instance.objectPoolManager.ReturnObjectToPool(debris.gameObject, debrisPrefab.gameObject);
    }

    #endregion

    [System.Serializable]
    public class DebrisReference
    {
        public DebrisController prefab;
        public DebrisLevel level;
    }

    public enum DebrisLevel
    {
        Lvl_1,
    }
}
