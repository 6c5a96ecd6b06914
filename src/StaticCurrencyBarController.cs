/*
 * Fills the three currency labels once, in Start, from PersistenceManager's totals. Later changes
 * to those totals are not shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class StaticCurrencyBarController : MonoBehaviour
{
    public Text goldLabel;
    public Text pearlsLabel;
    public Text embersLabel;
    
    void Start()
    {
        goldLabel.text = PersistenceManager.instance.playerGold.ToString();
        pearlsLabel.text = PersistenceManager.instance.playerPearls.ToString();
        embersLabel.text = PersistenceManager.instance.playerEmbers.ToString();
    }
}
