/*
 * Abstract base for the store back ends. It holds the state they share: the init flag, a buying
 * flag, a temp product id, the pending purchase callback qi and a restore callback. It declares
 * init, purchase by enum and by string, restore and id conversion for subclasses to implement, and
 * subclasses raise OnStoreInited through OnStoreInit.
 */
using System;
using UnityEngine;


public abstract class StoreBase
{
    public bool isStoreInited;

    protected bool buying;
    protected string tempProductId;
    protected Action<PurchaseResultData> qi;
    protected Action<RestoredItem> restoreCallback;

    protected GameConfigManager currentGameConfigManager;

    public abstract void InitStore();
    public abstract void PurchaseItem(ProductEnum product, Action<PurchaseResultData> purchaseCallback);
    public abstract void PurchaseItem(string productId, Action<PurchaseResultData> purchaseCallback);
    public abstract void RestoreTransactions(Action<RestoredItem> callback);
    protected abstract string ConvertGeneralProductIdToStoreId(ProductEnum product);

    //Events
    public event Action<bool> OnStoreInited;
    
    //Event Handler
    protected void OnStoreInit(bool success)
    {
        if (OnStoreInited != null)
            OnStoreInited(success);
    }
    
    /// <summary>
    /// The result is cached after the first lookup. In play mode it comes from the
    /// GameConfigManager singleton, otherwise from a scene search, so it also resolves in the
    /// editor.
    /// </summary>
    protected GameConfigManager GetGameConfigManager()
    {
        if (currentGameConfigManager == null)
        {
            if (Application.isPlaying)
            {
                currentGameConfigManager = GameConfigManager.Instance;
            }
            else
            {
                currentGameConfigManager = GameObjectUtil.FindObjectByType<GameConfigManager>();
            }
        }
        return currentGameConfigManager;
    }
}
