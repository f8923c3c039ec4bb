// Stand-in for the Facebook SDK: the hidden behaviour that hands the SDK's answers to the game's
// callbacks, from a coroutine, in the frame after the call.
using System;
using System.Collections;
using UnityEngine;

namespace Facebook.Unity
{
    internal class FacebookCallbacks : MonoBehaviour
    {
        private static FacebookCallbacks instance;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        /// <summary>Makes a call in the next frame, making the hidden object if the scene has none.</summary>
        public static void Post(Action call)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("FacebookCallbacks", typeof(FacebookCallbacks));
                instance = go.GetComponent<FacebookCallbacks>();
            }

            instance.StartCoroutine(CallNextFrame(call));
        }

        private static IEnumerator CallNextFrame(Action call)
        {
            yield return null;
            call();
        }
    }
}
