/*
 * Declares a dialog view with no behaviour of its own beyond what AY_DialogView provides.
 */
using UnityEngine;
using SYVORIX.UIFrame;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RalbeVex.Public;
using DG.Tweening;
using SelbeRix.Analytics.GTA;

public class BuyLifeSucDialog: AY_DialogView
{
    public BuyLifeSucDialog()
    {
    }
}
