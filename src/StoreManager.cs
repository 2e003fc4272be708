/*
 * A lazily created singleton that fronts the StoreBase named in the game config's
 * configData.store, taken once at construction. InitStore calls the store's init only while the
 * store reports not inited. Purchases and restores go straight to the store, wrapped so that the
 * result is dropped when the caller passed a null callback.
 */
using UnityEngine;
using System;


public class StoreManager
{
    static StoreManager _instance;
	
	StoreBase store;

    GameConfigManager currentGameConfigManager;

    public bool isStoreInited
    {
        // Reads false when the config supplies no store. InitStore and the purchase and restore
        // calls still dereference store, so a store must be configured before they run.
        get { return store == null ? false : store.isStoreInited; }
    }

    public StoreManager()
    {
        // A GameConfigManager with its configData must exist when the first instance is made.
        store = GetGameConfigManager().configData.store;
    }

	public static StoreManager GetInstance()
	{
        if (_instance == null)
            _instance = new StoreManager();
        
        return _instance;
	}

    public void InitStore()
    {
        if (!isStoreInited)
        {
            store.InitStore();
        }
    }

    public void PurchaseItem(string product, Action<PurchaseResultData> purchaseCallback)
    {
        store.PurchaseItem(product, (PurchaseResultData purchaseResult) =>
        {
            if(purchaseCallback != null)
                purchaseCallback.Invoke(purchaseResult);          
        });
    }

    public void RestoreTransactions(Action<RestoredItem> restoreCallback)
    {
        store.RestoreTransactions((RestoredItem restoredItem) =>
        {
            if(restoreCallback != null)
                restoreCallback.Invoke(restoredItem);
        });        
    }

    GameConfigManager GetGameConfigManager()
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
    
    public static string GetUniqueIdentifier()
    {
        // Returns a new random GUID on every call, formatted as 32 hex digits in 8-4-4-4-12
        // groups.
        return System.Guid.NewGuid().ToString();
    }
}
