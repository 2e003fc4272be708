/*
 * Singleton component that keeps the payload of the first push notification received per
 * foreground session and hands it out once. Awake keeps the object across scene loads and sets
 * instance only for the first object. A payload is stored only while recived is false, and pausing
 * the app resets that flag. GetNotificationInfo returns the payload and clears it.
 */
using UnityEngine;
using Energy;

public class RemotePushNotificator : MonoBehaviour {

    private string notificationInfo = string.Empty;
    private static RemotePushNotificator instance;
	
	public RemotePushNotificator() {
	}
	
	public static RemotePushNotificator Instance {
		get { return instance; }
	}

    private bool recived;

    private void Awake()
    {

        DontDestroyOnLoad(this);
        if (instance == null)
        {
            instance = this;
        }

        this.recived = false;
    }

    // Use this for initialization
    void Start () {
		GameManager.Instance().OnGameStartEvent += RegisterPushwoosh;
	}
	
	void RegisterPushwoosh () {

    }

	void HandleRegisteredForPushNotifications(string token)
	{
		
		string message = "Received token: \n" + token;

        Debug.Log("############## Remote Notification Registered ################ "  + message) ;
	}
	
	void HandleFailedToRegisteredForPushNotifications(string error)
	{
		
		string message = "Error ocurred while registering to push notifications: \n" + error;
        Debug.Log("############ Failed Register Remote Notification ############# " + message);
	}
	
	void HandlePushNotificationsReceived(string payload)
	{

		// Later pushes are ignored until the next pause. Example: payloads A then B arrive, so
		// only A is kept; after a pause, a new payload C is kept.
		if(!recived)
		{
			
			string message = "Received push notificaiton: \n" + payload;

			this.notificationInfo = payload;

			this.recived = true;
		}

	}

    /// <summary>
    /// Read-once: a second call returns string.Empty until another payload is stored.
    /// </summary>
    public string GetNotificationInfo()
    {
        string retVal = this.notificationInfo;
        this.notificationInfo = string.Empty;
        return retVal;
    }

    void OnApplicationPause(bool pause)
    {
        if(pause)
        {
            this.recived = false;
        }
    }

    void OnApplicationQuite()
    {
        this.recived = false;
    }
}
