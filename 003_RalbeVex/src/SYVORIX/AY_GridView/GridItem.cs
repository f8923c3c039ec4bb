using System.Collections;
using UnityEngine;

namespace SYVORIX.AY_GridView
{
    /// <summary>
    /// The data of one item of an AY_GridView, handed to its item view on commit.
    /// </summary>
    public class GridItem
    {
        public string caption;
        public Sprite icon;
        public bool interactable = true;
        public Hashtable args;
    }
}
