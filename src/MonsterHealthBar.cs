/*
 * Shows the scene monster's level and HP. UpdateBar scales the bar horizontally by current HP over
 * total HP, clamped to 0..1, and writes the text as current HP rounded up, then a slash, then
 * total HP.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonsterHealthBar : MonoBehaviour {
	public Image bar;
	public Text levelLabel;
	public Text hpLabel;

	public void Configure(int monsterLevel) {
		levelLabel.text = monsterLevel.ToString ();
	}

	public void UpdateBar() {
		MonsterController monster = DisposableSingleton<SceneReferences>.instance.monster; 
		float fillPercentage = Mathf.Clamp01(monster.currentHp / monster.monsterDefinition.totalHp);
		bar.transform.localScale = new Vector3(fillPercentage, 1, 1);

		hpLabel.text = string.Format("{0}/{1}", Mathf.CeilToInt(monster.currentHp), (int) monster.monsterDefinition.totalHp);
	}
}
