/*
 * Localizes the Text on its own GameObject from a serialized key: it applies the language font if
 * one exists, then sets the translated text. This runs once in Awake and again whenever Localize
 * is called with format arguments.
 */
using UnityEngine;
using UnityEngine.UI;

public class Localizator : MonoBehaviour {

	[SerializeField]
	private string key;


	private Text label;

	private bool hasInitialized;

	void Awake () {
		Localize ();
	}

	/// <summary>
	/// The key is trimmed on first use only; later calls return the stored trimmed value.
	/// </summary>
	public string GetKey() {
		if (!hasInitialized) {
			hasInitialized = true;
			key = key.Trim ();
		}
		return key;
	}

	public void Localize(params object[] args) {
		// An empty key or a missing Text component leaves the label unchanged.
		if (string.IsNullOrEmpty (key)) {
			return;
		}

		if (label == null) {
			label = gameObject.GetComponent<Text> ();
		}
		if (label == null) {
			return;
		}

		Font font = Singleton<LocalizationManager>.instance.GetFont();

		if (font != null) {
			label.font = font;
		}

		label.text = Singleton<LocalizationManager>.instance.GetString(GetKey(), args);
	}
}
