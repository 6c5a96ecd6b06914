/*
 * Runs the store popup. Settings arrive through the static model, which Start consumes. Taps are
 * blocked by tapBlocker and Escape by isBlocked while the intro and outro animations play. When
 * the quit animation finishes, the close callback runs and the scene unloads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StorePopupController : MonoBehaviour {

	public class StorePopupModel {
		public System.Action onCloseCb;
		public AudioManager audioManager;
	}

	public static StorePopupModel model;
	private StorePopupModel dm;

	public Animator myAnimator;
	public AnimatorListener animatorListener;

	/// <summary>
	/// True while either transition plays; it is cleared only when the intro finishes.
	/// </summary>
	private bool isBlocked;

	public GameObject tapBlocker;

	// Use this for initialization
	void Start () {
		dm = model;
		model = null;

		tapBlocker.SetActive (true);
		isBlocked = true;
		animatorListener.Configure (OnTransitionInFinished, OnTransitionOutFinished);
	}

	private void Update() {
		//for desktop tests
		if (Input.GetKeyDown (KeyCode.Escape) && !isBlocked) {
			OnExitButton ();
		}
	}

	public void OnTransitionInFinished() {
		isBlocked = false;
		tapBlocker.SetActive (false);
	}

	public void OnExitButton() {
		// Ignores exit requests during transitions, so the quit trigger fires at most once.
		if (isBlocked) {
			return;
		}

		if (dm.audioManager != null) {
			dm.audioManager.Play (AudioManager.AudioID.SFX_system);
		}

		isBlocked = true;
		tapBlocker.SetActive (true);
		myAnimator.SetTrigger ("quit");
	}

	public void OnTransitionOutFinished() {
		if (dm.onCloseCb != null) {
			dm.onCloseCb ();
		}

		SceneManager.UnloadSceneAsync ("StorePopupScene");
	}
}
