/*
 * Keeps one shared registry mapping each DefenseEventType to a list of IEventHandler objects,
 * created on the first GetInstance call. Listeners register per type, and DispachEvent calls
 * OnEvent on each handler for that type in the order it was added. ReCreateDefenseEventManager
 * swaps in an empty registry.
 */
using System.Collections.Generic;
using UnityEngine;

public class DefenseEventManager
{
    private static DefenseEventManager instance;

    //以键值对存储事件监听对象
    private Dictionary<DefenseEventType, List<IEventHandler>> dicHandler;
    /// <summary>
    /// 初始化
    /// </summary>
    private DefenseEventManager()
    {
        dicHandler = new Dictionary<DefenseEventType, List<IEventHandler>>();
    }
    /// <summary>
    /// 获取单例
    /// </summary>
    public static DefenseEventManager GetInstance()
    {
        if (instance == null)
        {
            instance = new DefenseEventManager();
        }
        return instance;
    }

    /// <summary>
    /// 重获事件管理器
    /// </summary>
    public static void ReCreateDefenseEventManager()
    {
        instance = new DefenseEventManager();
    }


    public void AddEventListener(DefenseEventType type, IEventHandler listher)
    {
        if (!dicHandler.ContainsKey(type))
        {
            dicHandler.Add(type, new List<IEventHandler>());
        }
        // Duplicates are not checked, so a listener added twice receives each event twice.
        dicHandler[type].Add(listher);
    }

    public void RemoveEventListener(DefenseEventType type)
    {
        if (dicHandler.ContainsKey(type))
        {
            dicHandler.Remove(type);
        }
    }
    public void RemoveEventListener(IEventHandler listener)
    {
        foreach (var item in dicHandler)
        {
            if (item.Value.Contains(listener))
            {
                // List.Remove takes out only the first match, so a listener added twice to one
                // type stays registered once.
                item.Value.Remove(listener);
            }
        }
    }

    public void ClearEventListener()
    {
        Debug.Log("清空对所有所有所有事件的监听");
        if (dicHandler != null)
        {
            dicHandler.Clear();
        }
    }
    public void DispachEvent(DefenseEventType type, object data = null)
    {
        if (!dicHandler.ContainsKey(type))
        {
            return;
        }

        List<IEventHandler> list = dicHandler[type];
        // Count is read on each step, so handlers added for this type during dispatch are called
        // in the same pass.
        for (int i = 0; i < list.Count; i++)
        {
            list[i].OnEvent(type, data);
        }
    }
}
