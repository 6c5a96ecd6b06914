/*
 * Formats a reward amount with an explicit sign: 5 shows "+5", 0 shows "+0", and -3 shows "-3".
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RewardFlyupController : MonoBehaviour
{
	public Text quantityLabel;

    public void Configure(int quantity)
    {
        if (quantity >= 0)
        {
            quantityLabel.text = string.Format("+{0}", quantity);
        }
        else
        {
            quantityLabel.text = string.Format("{0}", quantity);
        }
    }
}
