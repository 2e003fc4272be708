/// <summary>
/// Base for the manager classes that gives them a cached GameConfigManager: the static Instance
/// while playing, otherwise one found in the scene. A null result is retried on the next call.
/// </summary>
public class ManagerBase
{
    protected GameConfigManager currentGameConfigManager;


    protected GameConfigManager GetGameConfigManager()
    {
        if (currentGameConfigManager == null)
        {
            if (UnityEngine.Application.isPlaying)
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
