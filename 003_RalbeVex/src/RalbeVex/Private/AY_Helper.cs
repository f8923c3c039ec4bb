using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;

namespace RalbeVex.Private
{
	/// <summary>
	/// The framework's behaviour in the scene, made on first use: it runs the framework's
	/// coroutines and delays, and tells the registered system handlers when the app is paused
	/// (true) or resumes (false).
	/// </summary>
	public class AY_Helper : MonoBehaviour
	{
		private class SystemHandler
		{
			public string tag;
			public Action<bool> handler;
			public int priority;
		}

		private static AY_Helper instance;
		private static List<SystemHandler> systemHandlers = new List<SystemHandler>();

		public static AY_Helper GetInstance()
		{
			if (instance == null)
			{
				GameObject go = new GameObject("AY_Helper");
				instance = go.AddComponent<AY_Helper>();
			}
			return instance;
		}

		public static void AddOnSystem(Action<bool> handler)
		{
			AddOnSystem(null, handler, 0);
		}

		/// <summary>
		/// Handlers run in ascending priority, in the order added within a priority. A handler
		/// added under a tag replaces the one added earlier under the same tag.
		/// </summary>
		public static void AddOnSystem(string tag, Action<bool> handler, int priority)
		{
			GetInstance();
			if (handler == null)
			{
				return;
			}
			if (!string.IsNullOrEmpty(tag))
			{
				systemHandlers.RemoveAll(h => h.tag == tag);
			}
			SystemHandler systemHandler = new SystemHandler();
			systemHandler.tag = tag;
			systemHandler.handler = handler;
			systemHandler.priority = priority;
			int index = systemHandlers.FindIndex(h => h.priority > priority);
			systemHandlers.Insert(index < 0 ? systemHandlers.Count : index, systemHandler);
		}

		/// <summary>
		/// Runs action after delay seconds of game time, times times (at least once), delay apart.
		/// </summary>
		public static void PerformWithDelay(float delay, Action action, int times)
		{
			GetInstance().StartCoroutine(DelayRoutine(delay, action, Math.Max(1, times)));
		}

		/// <summary>
		/// Runs action once after seconds of unscaled time.
		/// </summary>
		public static void PerformWithDelayRealtime(int seconds, Action action)
		{
			GetInstance().StartCoroutine(RealtimeRoutine(seconds, action));
		}

		/// <summary>
		/// Posts form to url. The callback gets the request when it is done, or, when it is not done
		/// within timeout seconds, the unfinished request (isDone false), which is then dropped.
		/// </summary>
		public static void NetworkHelper(string url, int timeout, WWWForm form, Action<WWW> callback)
		{
			GetInstance().StartCoroutine(RequestRoutine(new WWW(url, form), timeout, callback));
		}

		/// <summary>
		/// Posts a JSON text to url, with a timeout of 30 seconds.
		/// </summary>
		public static void NetworkHelper(string url, string json, Action<WWW> callback)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers["Content-Type"] = "application/json";
			WWW www = new WWW(url, Encoding.UTF8.GetBytes(json), headers);
			GetInstance().StartCoroutine(RequestRoutine(www, 30, callback));
		}

		private static IEnumerator DelayRoutine(float delay, Action action, int times)
		{
			for (int i = 0; i < times; i++)
			{
				yield return new WaitForSeconds(delay);
				action();
			}
		}

		private static IEnumerator RealtimeRoutine(int seconds, Action action)
		{
			float end = Time.unscaledTime + seconds;
			while (Time.unscaledTime < end)
			{
				yield return null;
			}
			action();
		}

		// The request runs on the network in real time, so its timeout is measured in real time.
		private static IEnumerator RequestRoutine(WWW www, int timeout, Action<WWW> callback)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!www.isDone && watch.Elapsed.TotalSeconds < timeout)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback(www);
			}
			if (!www.isDone)
			{
				www.Dispose();
			}
		}

		private void OnApplicationPause(bool pauseStatus)
		{
			foreach (SystemHandler systemHandler in systemHandlers.ToArray())
			{
				try
				{
					systemHandler.handler(pauseStatus);
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogError("AY_Helper OnApplicationPause: " + e);
				}
			}
		}
	}
}
