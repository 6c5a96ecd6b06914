using UnityEngine;

/// <summary>
/// Moves toward the ship's x position and keeps following while the monster stays within half its
/// width of the ship.
/// </summary>
public class ChaseMovementBehavior : MonsterMovementBehavior
{
	protected override void UpdateTargetX()
	{
		if(ship.isDead || monster.isDead){
			return;
		}
		
		bool isInShipsRange = IsNearShip(targetTransform.position.x);

		// not yet on range
		if (!isInShipsRange)
		{
			// update once to maintain velocity when on enter ship's range
			targetX = GetTargetX();
			return;
		}
		
		// next position is checked as well
		bool isInNextShipsRange = IsNearShip(targetX);

		if (isInNextShipsRange)
		{
			targetX = GetTargetX();
		}

	}
	
	private bool IsNearShip(float xPos)
	{
		float left = ship.position.x - 0.5f * monster.monsterWidth;
		float right = ship.position.x + 0.5f * monster.monsterWidth;

		if (xPos < left)
		{
			return false;
		}
	
		if (xPos > right)
		{
			return false;
		}
		
		return true;
	
	}

	private float GetTargetX()
	{
		return ship.position.x;
	}
	
}

/// <summary>
/// Moves into the wider free gap beside the ship's range. A new spot is chosen only while
/// overlapping that range, or when the current target overlaps it.
/// </summary>
public class EscapeMovementBehavior : MonsterMovementBehavior
{
	protected override void UpdateTargetX()
	{
		
		if(ship.isDead || monster.isDead){
			return;
		}
		
		bool isInShipsRange = CheckIfInShipsRange(targetTransform.position.x);

		// is in ship's range
		if (isInShipsRange)
		{
			// update once to maintain velocity when on exit ship's range
			targetX = GetTargetX();
			return;
		}
		
		bool isNextTargetInShipsRange = CheckIfInShipsRange(targetX);

		if (isNextTargetInShipsRange)
		{
			targetX = GetTargetX();
		}

	}

	private float GetTargetX()
	{
		
		float xTarget = 0f;
		
		float borderLeft = -oceanWidth * 0.5f;
		float shipLeft = ship.position.x - ship.range;
		
		float leftNicheWidth = (shipLeft - borderLeft);
		
		float borderRight = oceanWidth * 0.5f;
		float shipRight = ship.position.x + ship.range;
		
		float rightNicheWidth = (borderRight - shipRight);

		float begin = -1;
		float end = -1;

		if (leftNicheWidth == rightNicheWidth)
		{
			// pick randomly a side
			float rand = UnityEngine.Random.value;
			begin = rand > 0.5f ? borderLeft : shipRight;
			end = rand > 0.5f ? shipLeft : borderRight;
		}
		else if (leftNicheWidth > rightNicheWidth)
		{
			// its cleaner to go to the left niche
			begin = borderLeft;
			end = shipLeft;
		}
		else
		{
			// its cleaner to go to the right niche
			begin = shipRight;
			end = borderRight;
		}

		// The range is narrowed by half the monster's width on each side. If the gap is narrower
		// than the monster, the bounds cross.
		xTarget = UnityEngine.Random.Range(
			begin + monsterBaseConfig.monsterWidth * 0.5f,
			end - monsterBaseConfig.monsterWidth * 0.5f);

		return xTarget;

	}
}

/// <summary>
/// Like the chase behavior, but tracks the mirrored position -ship.x.
/// </summary>
public class MirrorMovementBehavior : MonsterMovementBehavior
{
	protected override void UpdateTargetX()
	{
		if(ship.isDead || monster.isDead){
			return;
		}
		
		bool isInShipsRange = IsNearShipMirror(targetTransform.position.x);

		// not yet on range
		if (!isInShipsRange)
		{
			// update once to maintain velocity when on enter ship's range
			targetX = GetTargetX();
			return;
		}
		
		// next position is checked as well
		bool isInNextShipsRange = IsNearShipMirror(targetX);

		if (isInNextShipsRange)
		{
			targetX = GetTargetX();
		}

	}
	
	private bool IsNearShipMirror(float xPos)
	{
		float left = -ship.position.x - 0.5f * monster.monsterWidth;
		float right = -ship.position.x + 0.5f * monster.monsterWidth;

		if (xPos < left)
		{
			return false;
		}
	
		if (xPos > right)
		{
			return false;
		}
		
		return true;
	
	}

	private float GetTargetX()
	{
		return -ship.position.x;
	}
	
}

public abstract class MonsterMovementBehavior : MonoBehaviour
{

	protected float oceanWidth;
	protected ShipController ship;
	protected MonsterController monster;

	protected Transform targetTransform;
	protected float currentSpeed;
	protected MonsterBaseConfig monsterBaseConfig;
	protected float targetX;

	protected abstract void UpdateTargetX();

	public void Configure(Transform _target, MonsterBaseConfig _monsterBaseConfig, float _oceanWidth)
	{
		ship = DisposableSingleton<SceneReferences>.instance.ship;
		monster = DisposableSingleton<SceneReferences>.instance.monster;
		targetTransform = _target;
		monsterBaseConfig = _monsterBaseConfig;
		this.oceanWidth = _oceanWidth;

		// The SlowMonster blessing scales maximum speed and acceleration. Otherwise both factors
		// stay at 1.
		if (DisposableSingleton<LogicReferences>.instance.minigameController.dm.blessingType == BlessingType.SlowMonster)
		{
			maxSpeedFactor = DisposableSingleton<LogicReferences>.instance.minigameController.blessingsConfig.maxSpeedFactor;
			maxAccelFactor = DisposableSingleton<LogicReferences>.instance.minigameController.blessingsConfig.accelFactor;
		}
	}

	public void SetPosition(Vector3 newPos)
	{
		targetX = newPos.x;
		targetTransform.position = newPos;
		currentSpeed = 0f;
	}
	
	public void SetTargetX(float newTargetX)
	{
		targetX = newTargetX;
	}

	private float maxSpeedFactor = 1;
	private float maxAccelFactor = 1;
	
	public void _Update()
	{
		if (Time.deltaTime == 0)
		{
			return;
		}
		UpdateTargetX();
		UpdatePosition(monsterBaseConfig.maxSpeed * maxSpeedFactor, monsterBaseConfig.maxAccel * maxAccelFactor);
	}

	/// <summary>
	/// The ship's range is widened by half the monster's width before the overlap test.
	/// </summary>
	protected bool CheckIfInShipsRange(float posX)
	{
		float left = posX - 0.5f * monsterBaseConfig.monsterWidth;
		float right = posX + 0.5f * monsterBaseConfig.monsterWidth;

		float shipLeft = ship.position.x - ship.range - monsterBaseConfig.monsterWidth * 0.5f;
		float shipRight = ship.position.x + ship.range + monsterBaseConfig.monsterWidth * 0.5f;

		if ( (shipLeft >= left && shipLeft <= right) ||
		     (shipRight >= left && shipRight <= right) ||
		     (left >= shipLeft && left <= shipRight) ||
		     (right >= shipLeft && right <= shipRight))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public void UpdateSink()
	{
		if(!monster.isDead){
			return;
		}
		if(monster.isReviving){
			return;
		}
		// After death, the remaining speed decays by 30% each frame, so the body drifts to a stop.
		currentSpeed *= 0.7f;
		float newPosX = targetTransform.position.x + currentSpeed * Time.deltaTime;
		targetTransform.position = new Vector3(newPosX, targetTransform.position.y, targetTransform.position.z);
	}
	
	public void UpdatePosition(float maxSpeed, float maxAccel)
	{
		if(ship.isDead){
			return;
		}
		if (Time.deltaTime == 0f) {
			return;
		}

		float currentX = targetTransform.position.x;

		// Frame-rate-independent smoothing, with movementSmoothing defined per 60 fps frame. The
		// resulting step is then limited by maxAccel and maxSpeed.
		float coefFloat = Mathf.Pow(monsterBaseConfig.movementSmoothing, Time.deltaTime * 60f);

		float newX = currentX * coefFloat + targetX * (1f - coefFloat);

		// we calculate speed so that we reach the new position, ignoring acceleration
		float newSpeed = (newX - currentX) / Time.deltaTime;

		// acceleration to get to this speed, basically acceleration in this frame
		float newAcceleration = newSpeed - currentSpeed;


		// maximum acceleration in this frame
		float maxAccelThisFrame = maxAccel * Time.deltaTime;

		// new acceleration, so that we dont speed up more than we can
		newAcceleration = Mathf.Clamp(newAcceleration, -maxAccelThisFrame, maxAccelThisFrame);

		// attempted new speed
		newSpeed = currentSpeed + newAcceleration;

		// speed cap
		newSpeed = Mathf.Clamp(newSpeed, -maxSpeed, maxSpeed);
		
		// finally 
		newX = currentX + newSpeed * Time.deltaTime;

		targetTransform.position = new Vector3(newX, targetTransform.position.y, targetTransform.position.z);
		// calculate currentSpeed, so that we maintain velocity on a switch to new targetPosition
		currentSpeed = (targetTransform.position.x - currentX) / Time.deltaTime;

	}

}
