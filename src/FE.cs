/*
 * Starts the front-end music. After 0.1 seconds, FixFonts runs through Invoke by name and passes
 * each child label's dynamic font to UILabel.OnFontChanged.
 */
using UnityEngine;

public class FE : MonoBehaviour 
{
	public MapMissionPanel _mapPanel;
	public SettingScreen _settingScreen;
	public CreditsScreen _creditsScreen;

	protected void Start()
	{
		Game.sounds.PlayFEMusic();
		Invoke("FixFonts", 0.1f);
	}
	
	public void FixFonts()
	{
		UILabel[] labels = GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			Font f = label.trueTypeFont;
			if (f != null)
			{
				UILabel.OnFontChanged(f);
			}
		}
	}
}
