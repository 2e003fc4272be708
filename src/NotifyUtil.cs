/*
 * Delivers Unity SendMessage calls by name to game objects found by tag or under the UI root, and
 * caches each lookup in a static field. SendNotifyToUI depends on GetUIObjects, which finds the
 * first UIRoot on the UI layer once and then gathers the distinct GameObjects carrying
 * GameBasePanel beneath it on every call. Every send uses DontRequireReceiver, so a target without
 * a matching method is skipped silently.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class NotifyUtil
{
    /// <summary>
    /// Tag lookups are cached here and in gameLogicGO. Each one is searched again only when the
    /// reference is null or, by Unity's equality, its object has been destroyed.
    /// </summary>
    static GameObject hamster;
    static GameObject enemy;
    
    public NotifyUtil()
    {
        
    }
    private static GameObject gameLogicGO = null;
    /// <summary>
    /// This is set by the first successful GetUIObjects search and reused on later calls.
    /// </summary>
    private static GameObject uiParent;

    /// <summary>
    /// 获取ui层所有的GameObject
    /// </summary>
    /// <returns></returns>
    private static GameObject[] GetUIObjects()
    {
        List<GameBasePanel> BasePanels = new List<GameBasePanel>();

        if (uiParent == null)
        {
            // Only the first UIRoot on the UI layer is used. If there is none, null is returned
            // and SendNotifyToUI sends nothing.
            UIRoot[] roots = UIRoot.FindObjectsOfType(typeof(UIRoot)) as UIRoot[];
            for (int i = 0; i < roots.Length; i++)
            {
                if (roots[i].gameObject.layer == LayerMask.NameToLayer(LayerMaskEnum.UI.ToString()))
                {
                    uiParent = roots[i].gameObject;
                    break;
                }
            }

            if (uiParent == null)
            {
                Debug.Log("Can not find UI Parent!!!!!!");
                return null;
            }
        }
        // Panels are collected again on each call, so panels added later also receive messages.
        // GetComponentsInChildren skips inactive objects by default.
        GameBasePanel[] basePanel = uiParent.GetComponentsInChildren<GameBasePanel>();
        BasePanels.AddRange(basePanel);
        List<GameObject> list = new List<GameObject>();
        for (int i = 0, imax = BasePanels.Count; i < imax; i++)
        {
            // Without this step, a GameObject carrying several GameBasePanel components would
            // receive the same message more than once.
            AddGameObject(BasePanels[i].gameObject, ref list);
        }

        return list.ToArray();
    }

    public static Transform GetLogicObject()
    {
        if (gameLogicGO == null)
        {
            gameLogicGO = GameObject.FindGameObjectWithTag(GameTagEnum.GameController.ToString());
        }

        return gameLogicGO.transform;
    }

    private static void AddGameObject(GameObject obj, ref List<GameObject> list)
    {
        if (list == null)
        {
            return;
        }

        // This linear scan uses Unity object equality, so an object already in the list is not
        // added again.
        for (int i = 0; i < list.Count; i++)
        {
            if (obj == list[i])
            {
                return;
            }
        }
        list.Add(obj);
    }

    public static void SendNotifyToTarget(Transform target, string function, System.Object obj)
    {
        if (target == null)
        {
            // A null target is logged and ignored instead of throwing.
            Debug.LogError("sender is null!!!!");
            return;
        }
        target.SendMessage(function, obj, SendMessageOptions.DontRequireReceiver);
    }

    public static void SendNotifyToHamster(string function, System.Object obj)
    {
        if (hamster == null)
        {
            hamster = GameObject.FindGameObjectWithTag(GameTagEnum.Pet.ToString());
        }

        hamster.SendMessage(function, obj, SendMessageOptions.DontRequireReceiver);
    }

    

    public static void SendNotifyToEnemy(string function, System.Object obj)
    {
        if (enemy == null)
        {
            enemy = GameObject.FindGameObjectWithTag(GameTagEnum.Enemy.ToString());            
        }

        enemy.SendMessage(function, obj, SendMessageOptions.DontRequireReceiver);
    }

    public static void SendNotifyToUI(UIMessageEnum function, System.Object obj = null)
    {
        GameObject[] gameUIPanels = GetUIObjects();
        if (gameUIPanels == null)
        {
            return;
        }

        foreach (GameObject logic in gameUIPanels)
        {
            // The enum member's name is used as the name of the method invoked on each panel
            // object.
            logic.SendMessage(function.ToString(), obj, SendMessageOptions.DontRequireReceiver);
        }
    }
}
