/*
 * Shows a gift's icon and count.
 */
using UnityEngine;

public class GiftItemComponent : GameBaseComponent {
    public UITexture giftTexture;

	public TextMeshProController giftLabel;

    public void UpdateItem(Texture2D icon, int count)
	{
        // A null icon skips the count too; a count of 3 shows as "x3".
        if (icon == null) return;
         giftTexture.mainTexture = icon;
        
        giftLabel.text = "x" + count;
	}
}
