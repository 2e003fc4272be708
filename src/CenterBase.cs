/*
 * Base class that lazily finds and caches a GameConfigManager, using the singleton during play and
 * a type search over scene objects otherwise.
 */
using UnityEngine;

public class CenterBase {
    protected GameConfigManager currentGameConfigManager;

    public CenterBase() {
    }

    protected GameConfigManager GetGameConfigManager() {
        // A null lookup result isn't cached, so later calls search again until one is found.
        if (currentGameConfigManager == null)
        {
            if (Application.isPlaying)
            {
                currentGameConfigManager = GameConfigManager.Instance;
            }
            else
            {
                currentGameConfigManager = GameObjectUtil.FindObjectByType <GameConfigManager>();
            }
        }
        return currentGameConfigManager;
    }
}
