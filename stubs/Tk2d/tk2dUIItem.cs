// Stand-in for 2D Toolkit: tk2dUIItem (a clickable item; on the OnClick message it sends
// SendMessageOnClickMethodName with itself to sendMessageTarget).
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName = "";

    void OnClick()
    {
        if (!enabled || sendMessageTarget == null || string.IsNullOrEmpty(SendMessageOnClickMethodName)) return;
        sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this, SendMessageOptions.DontRequireReceiver);
    }
}
