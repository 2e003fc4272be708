/*
 * On Start, sets the title logo sprite from the UI language and the active game config, then
 * resizes it to the sprite's native size and places it.
 */
using UnityEngine;

public class GameNameLocalization : MonoBehaviour {	

	public UISprite title;

	void Start () {
		// Only Chinese picks a logo per config; every other language takes the else branch.
		if (Language.CurrentLanguage() == LanguageCode.ZH)
		{
			switch (GameConfigManager.Instance.currentConfigName)
			{
			case GameConfigEnum.STAndroid:
			case GameConfigEnum.STTest:
			case GameConfigEnum.TelleRenAppleStore2:
				title.spriteName = "logo_MagicFate";
				// Runs after the sprite swap, so the widget matches the new sprite's pixel size.
				title.MakePixelPerfect();
				title.transform.localPosition = new Vector3(0, -40, 0);
				break;
			case GameConfigEnum.DalbeZoAndroid:
				title.spriteName = "logo_GemsFighting";
				title.MakePixelPerfect();
				// Only this logo is centred; all others sit 40 units lower.
				title.transform.localPosition = Vector3.zero;
				break;
			default:
				title.spriteName = "logo_MagicFate";
				title.MakePixelPerfect();
				title.transform.localPosition = new Vector3(0, -40, 0);
				break;
			}
		}
		else
		{
			// Listed cases and default set identical values here.
			switch (GameConfigManager.Instance.currentConfigName)
			{
			case GameConfigEnum.STAndroid:
			case GameConfigEnum.STTest:
			case GameConfigEnum.DalbeZoAndroid:
			case GameConfigEnum.TelleRenAppleStore2:
				title.spriteName = "logo_GemsSmash";
				title.MakePixelPerfect();
				title.transform.localPosition = new Vector3(0, -40, 0);
				break;
			default:
				title.spriteName = "logo_GemsSmash";
				title.MakePixelPerfect();
				title.transform.localPosition = new Vector3(0, -40, 0);
				break;
			}
		}
	}
}
