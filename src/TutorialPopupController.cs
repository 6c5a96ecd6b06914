/*
 * Shows one tutorial slide per scene. Slides are chained by putting the same model back into the
 * static field and loading nextSceneName additively. slidesToShow drops by one on each slide, and
 * the chain ends when nextSceneName is empty or the count reaches zero. At that point the overlay
 * fades out and onClose runs.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TutorialPopupController : MonoBehaviour {
	public class TutorialPopupModel {
		public System.Action onClose;
		public AudioManager audioManager;
        /// <summary>
        /// At the default of -1 the first decrement gives -2, so the count never reaches zero and
        /// only an empty nextSceneName ends the chain; with 2, the second slide reaches 0 and ends
        /// it.
        /// </summary>
        public int slidesToShow = -1;
        public bool isFirstSlide;
    }

	public static TutorialPopupModel model;
	private TutorialPopupModel dm;

	public GameObject ContinueButton;
	public Animator animator;

	public string sceneName;
	public string nextSceneName;
	public Image overlay;
	private Color overlayColor;

	void Start () {
		dm = model;
		model = null;

		dm.slidesToShow--;
        ContinueButton.SetActive (false);
		overlayColor = overlay.color;

		// Only the first slide fades the overlay in, over half a second; SetUpdate(true) keeps the
		// tween running even if the time scale is zero.
		if (dm.isFirstSlide) {
			dm.isFirstSlide = false;
			overlay.color = new Color (overlayColor.r, overlayColor.g, overlayColor.b, 0f);
			overlay.DOFade (overlayColor.a, 0.5f).SetUpdate (true);
		}
	}

	private void Update() {
		//for desktop tests
		if (Input.GetKeyDown (KeyCode.Escape) && ContinueButton.activeSelf) {
			OnContinue ();
		}
	}

	public void OnContinue() {
		if (dm.audioManager != null) {
			dm.audioManager.Play (AudioManager.AudioID.SFX_system);
		}
		ContinueButton.SetActive (false);
		animator.SetTrigger ("transitionOut");

		// The overlay fades out only on the last slide, so it stays visible between chained
		// slides.
		if (string.IsNullOrEmpty(nextSceneName) || dm.slidesToShow == 0) {
			overlay.DOFade (0f, 0.5f).SetUpdate (true) ;
		}
	}

	public void OnTransitionInFinished() {
        ContinueButton.SetActive (true);
	}

	public void OnTransitionOutFinished() {
		if (string.IsNullOrEmpty(nextSceneName) || dm.slidesToShow == 0) {
			dm.onClose ();
		} else {
			// Passes the same model on so the next slide's Start picks up the decremented count.
			model = dm;
			SceneManager.LoadScene (nextSceneName, LoadSceneMode.Additive);
		}
		SceneManager.UnloadSceneAsync (sceneName);
	}
}
