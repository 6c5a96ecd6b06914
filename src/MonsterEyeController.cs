/*
 * Runs one of the monster's eyes, which has its own share of health. DoDamage applies hits, shows
 * a damage number, flashes the hit overlay and tints the pupil from hurtColor toward white in step
 * with remaining health. At zero health the eye closes and disables its hurt box, so collision
 * checks skip it. _Update shifts the pupil texture to look at the ship.
 */
using System;
using System.Collections;
using UnityEngine;

public class MonsterEyeController : MonoBehaviour {
    public CircleCollider2D hurtBox;
    public SpriteRenderer openEyeBg;
    public MeshRenderer pupil;
    public GameObject openEye;
    public GameObject closedEye;
    [Range(0,1)]
    public float pupilOffsetRange;
    public GameObject eyeHit;
    [NonSerialized]
    public bool isDead;
    float maxHp;
    float currentHp;
    Material pupilMaterial;
    Transform myTransform;
    ShipController ship;
    Coroutine currentCoroutine = null;

    string mainTextName = "_MainTex";

    public Color hurtColor = Color.red;

    public void Configure(float _maxHp)
    {
        maxHp = _maxHp;
        isDead = false;
        openEye.gameObject.SetActive(true);
        closedEye.SetActive(false);
        hurtBox.enabled = true;
        currentHp = maxHp;
        pupilMaterial = pupil.material;
        myTransform = transform;
        ship = DisposableSingleton<SceneReferences>.instance.ship;
        UpdateEyeColor();
    }

    /// <summary>
    /// Returns the damage actually applied: 0 if the ship or the eye is dead, otherwise capped at
    /// the remaining health. For example, 20 hp hit for 35 applies 20 and kills the eye. The flyup
    /// rounds up, so 12.2 shows as 13.
    /// </summary>
    public float DoDamage(float damage, bool isStormDamage, bool isCritical)
    {
	    ShipController shipCtrl = DisposableSingleton<SceneReferences>.instance.ship;
	    if(shipCtrl.isDead){
		    return 0f;
	    }
        if(isDead){
            return 0f;
        }
        damage = Mathf.Clamp(damage, 0, currentHp);
        DisposableSingleton<SceneReferences>.instance.damageFlyupManager.CreateFlyup(myTransform.position, Mathf.CeilToInt(damage), isStormDamage, isCritical);

        currentHp -= damage;

        if (currentHp > 0)
        {
	        // Stopping the earlier flash means a quick second hit restarts the full 0.3-second
	        // overlay instead of having it hidden early.
	        if (currentCoroutine != null)
	        {
		        StopCoroutine(currentCoroutine);
	        }
            currentCoroutine = StartCoroutine(EyeHitCoroutine());
            UpdateEyeColor();
            DisposableSingleton<LogicReferences>.instance.audioManager.Play(AudioManager.AudioID.SFX_monsterGrowl);
        }
        else
        {
            Kill();
            DisposableSingleton<LogicReferences>.instance.audioManager.Play(AudioManager.AudioID.SFX_monsterGrowlDead);
        }
        return damage;
    }

    public IEnumerator EyeHitCoroutine()
    {
        eyeHit.SetActive(true);
        yield return StartCoroutine(DisposableSingleton<LogicReferences>.instance.timeManager.WaitForSeconds(0.3f));
        eyeHit.SetActive(false);
        currentCoroutine = null;
    }

    public void _Update()
    {
	    if (Time.deltaTime == 0)
	    {
		    return;
	    }
	    if (!isDead)
	    {
		    Vector2 myToTarget = (ship.position - myTransform.position).normalized;
		    // The texture is offset against the direction to the ship, which moves the drawn pupil
		    // toward the ship, by at most pupilOffsetRange.
		    pupilMaterial.SetTextureOffset(mainTextName, -myToTarget * pupilOffsetRange);
	    }
    }

    void UpdateEyeColor()
    {
        // Full health gives white, and health near zero approaches hurtColor.
        float percentLife = currentHp/ maxHp;
        pupilMaterial.color = Color.Lerp(hurtColor, Color.white, percentLife);
    }

    void Kill()
    {
        isDead = true;
        closedEye.SetActive(true);
        openEye.gameObject.SetActive(false);
        hurtBox.enabled = false;

    }

}
