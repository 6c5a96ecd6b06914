/*
 * Shows the gold, pearls and embers reward and the localized price of the store bundle found by
 * bundleId, and starts buying that bundle when the buy button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreBundleController : MonoBehaviour {
	public string bundleId;

	public Text goldQuantityLabel;
	public Text pearlsQuantityLabel;
	public Text embersQuantityLabel;
	public Text priceLabel;

	// Use this for initialization
	void Start () {
		StoreBundle storeBundle = Singleton<SocialManager>.instance.GetStoreBundle (bundleId);

		goldQuantityLabel.text = storeBundle.reward.gold.ToString ();
		pearlsQuantityLabel.text = storeBundle.reward.pearls.ToString ();
		embersQuantityLabel.text = storeBundle.reward.embers.ToString ();

		Singleton<LocalizationManager>.instance.SetFont(priceLabel);
		// The bundle's price is passed as the format argument of the localized
		// "ui_store_bundle_price" text.
		priceLabel.text = Singleton<LocalizationManager>.instance.GetString ("ui_store_bundle_price", storeBundle.usdPrice);
	}
	
	public void OnBuyButton() {
		Singleton<SocialManager> .instance.BuyConsumable (bundleId);
	}
}
