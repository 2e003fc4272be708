/*
 * Fills one shop entry for a coin purchase: its localized name, its icon from ConfigContext and a
 * price string with a currency symbol.
 */
using UnityEngine;
using System;

public class CoinComponent : GameBaseComponent
{
    public PurchaseProperty purchaseData;

    public UITexture _coinTexture;

    public UILabel _coinName;

    public UILabel _coinPrice;

    protected override void Awake()
    {
        base.Awake();
    }

    public void UpdateTexture(Texture2D icon)
    {
        // A null icon leaves the previous texture in place.
        if (icon == null) return;
        _coinTexture.mainTexture = icon;
    }

    /// <summary>
    /// 设置金币信息
    /// </summary>
    /// <param name="_coin"></param>
    public void SetCoinInfo(PurchaseProperty _coin)
    {
        purchaseData = _coin;
        _coinName.text = Language.Get(_coin.name);
        string priceStr = _coin.price.ToString();
        // Whole prices get two decimals, e.g. 6 becomes "6.00", while 1.5 stays "1.5".
        if (!priceStr.Contains("."))
        {
            priceStr = priceStr + ".00";
        }

        string symbol = string.Empty;

        // Only TelleRenAppleStore2 uses a fixed "$ "; every other config takes the localized
        // Symbol text.
        switch (GameConfigManager.Instance.currentConfigName)
        {
            case GameConfigEnum.STAndroid:
            case GameConfigEnum.BestTVAndroid:
            case GameConfigEnum.STTest: symbol = Language.Get("Symbol"); break;
            case GameConfigEnum.TelleRenAppleStore2: symbol = "$ "; break;
            default: symbol = Language.Get("Symbol"); break;
        }

        priceStr = symbol + priceStr;

        _coinPrice.text = Language.Get<string>("ShopPanel.Label.priceFormat", priceStr);
        UpdateTexture(ConfigContext.Instance.GetTexture2D(_coin.image));
    }
}
