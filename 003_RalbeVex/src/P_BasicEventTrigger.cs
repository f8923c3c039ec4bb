/*
 * Routes Unity pointer events to registered callbacks. Each pointer handler maps to a P_EventType,
 * and Execute invokes every entry of that type in registration order. The Add overloads take
 * methods of zero, one or two parameters and wrap them through P_Aciton into parameterless
 * Actions, with the arguments bound at registration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Listens to events on the UI and fires callback methods.
/// </summary>
public class P_BasicEventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
{

    /// <summary>
    /// Duplicates are allowed; each registration runs once per matching event.
    /// </summary>
    [HideInInspector]
    public List<EventEntrance> delegates = new List<EventEntrance>();
    public void OnPointerClick(PointerEventData eventData)
    {
        Execute(P_EventType.OnClick);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Execute(P_EventType.OnDown);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Execute(P_EventType.OnEnter);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Execute(P_EventType.OnExit);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Execute(P_EventType.OnUp);
    }

    void Execute(P_EventType id)
    {
        // The count is read once, so entries that a callback adds during this pass are not invoked
        // until the next event.
        for (int i = 0, c = delegates.Count; i < c; ++i)
        {
            EventEntrance entrance = delegates[i];
            // Entries with a null callback are skipped rather than invoked.
            if (entrance.TypeID == id && entrance.Callback != null) entrance.Callback();
        }
    }

    public void Add(Action method, P_EventType type)
    {

        P_Aciton pa = new P_Aciton(method);
        EventEntrance ee = new EventEntrance(pa.Method, type);
        delegates.Add(ee);
    }

    public void Add<T>(Action<T> method, T paraT, P_EventType type)
    {
        // The argument is fixed now: Add<int>(Show, 5, P_EventType.OnClick) calls Show(5) on every
        // click.
        P_Aciton<T> pa = new P_Aciton<T>(method, paraT);
        EventEntrance ee = new EventEntrance(pa.Method, type);
        delegates.Add(ee);
    }

    public void Add<T, V>(Action<T, V> method, T paraT, V paraV, P_EventType type)
    {
        P_Aciton<T, V> pa = new P_Aciton<T, V>(method, paraT, paraV);
        EventEntrance ee = new EventEntrance(pa.Method, type);
        delegates.Add(ee);
    }

    public class EventEntrance
    {
        public Action Callback;
        public P_EventType TypeID;

        public EventEntrance(Action method, P_EventType type)
        {
            Callback = method;
            TypeID = type;
        }
    }
}

/// <summary>   
/// 将有参数的方法包装成无参的封装类   
/// </summary>   
public class P_Aciton                          //无参数的封装类   
{
    public Action Method;
    public P_Aciton(Action method)
    {
        Method = method;
    }
}

/// <summary>   
/// 将有参数的方法包装成无参的封装类   
/// </summary>   
public class P_Aciton<T>      //在构造函数里写明参数的类型和名称： 
                              //  如果方法有2个参数：构造函数里写2个参数：2个类型、2个名称   
{

    public Action Method;
    private Action<T> OrgMethod;        //对应前面的method   

    private T para;

    /// <summary>
    /// Method is bound to Adapt, so callers get a parameterless Action that replays the stored
    /// argument.
    /// </summary>
    public P_Aciton(Action<T> method, T para)
    {
        OrgMethod = method;
        this.para = para;
        Method = new Action(Adapt);
    }

    public void Adapt()
    {
        OrgMethod(para);
    }
}



/// <summary>   
/// 将有参数的方法包装成无参的封装类   
/// </summary>   
public class P_Aciton<T, V>               //对应构造函数里有2个参数   
{

    public Action Method;
    private Action<T, V> OrgMethod;

    private T Tpara;
    private V Vpara;

    /// <summary>
    /// Both arguments are stored here and passed unchanged to the original method each time Method
    /// runs.
    /// </summary>
    public P_Aciton(Action<T, V> method, T tpara, V vpara)                  //对应构造函数里有2个参数   
    {
        OrgMethod = method;

        Tpara = tpara;
        Vpara = vpara;

        Method = new Action(Adapt);
    }

    public void Adapt()
    {
        OrgMethod(Tpara, Vpara);
    }
}
