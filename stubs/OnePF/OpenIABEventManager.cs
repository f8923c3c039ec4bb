// Stand-in for the OpenIAB billing plug-in: the behaviour on the "OpenIABEventManager" object that
// reports the store's answers to the game as static events. OpenIAB's answers are raised from a
// coroutine of this behaviour in the frame after the call.
using System;
using System.Collections;
using OnePF;
using UnityEngine;

public class OpenIABEventManager : MonoBehaviour
{
    public static event Action billingSupportedEvent;
    public static event Action<Inventory> queryInventorySucceededEvent;
    public static event Action<Purchase> purchaseSucceededEvent;
    public static event Action<int, string> purchaseFailedEvent;
    public static event Action<Purchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;
    public static event Action restoreSucceededEvent;

#pragma warning disable CS0067
    // The game subscribes to these; the stand-in's store never has cause to raise them.
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string> transactionRestoredEvent;
    public static event Action<string> restoreFailedEvent;
    public static event Action openIABDestroyedEvent;
#pragma warning restore CS0067

    private static OpenIABEventManager instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    /// <summary>Raises an answer in the next frame, making the manager object if the scene has none.</summary>
    internal static void Post(Action raise)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("OpenIABEventManager", typeof(OpenIABEventManager));
            instance = go.GetComponent<OpenIABEventManager>();
        }

        instance.StartCoroutine(RaiseNextFrame(raise));
    }

    private static IEnumerator RaiseNextFrame(Action raise)
    {
        yield return null;
        raise();
    }

    internal static void RaiseBillingSupported()
    {
        if (billingSupportedEvent != null)
        {
            billingSupportedEvent();
        }
    }

    internal static void RaiseQueryInventorySucceeded(Inventory inventory)
    {
        if (queryInventorySucceededEvent != null)
        {
            queryInventorySucceededEvent(inventory);
        }
    }

    internal static void RaisePurchaseSucceeded(Purchase purchase)
    {
        if (purchaseSucceededEvent != null)
        {
            purchaseSucceededEvent(purchase);
        }
    }

    internal static void RaisePurchaseFailed(int errorCode, string error)
    {
        if (purchaseFailedEvent != null)
        {
            purchaseFailedEvent(errorCode, error);
        }
    }

    internal static void RaiseConsumePurchaseSucceeded(Purchase purchase)
    {
        if (consumePurchaseSucceededEvent != null)
        {
            consumePurchaseSucceededEvent(purchase);
        }
    }

    internal static void RaiseConsumePurchaseFailed(string error)
    {
        if (consumePurchaseFailedEvent != null)
        {
            consumePurchaseFailedEvent(error);
        }
    }

    internal static void RaiseRestoreSucceeded()
    {
        if (restoreSucceededEvent != null)
        {
            restoreSucceededEvent();
        }
    }
}
