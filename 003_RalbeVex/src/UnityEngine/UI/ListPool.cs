/*
 * Shares one pool of lists per element type. The pool is built with a callback that clears a list,
 * so lists are handed back for reuse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
	// Object pooling
	internal static class ListPool<T>
	{
		// Object pool to avoid allocations.
		private static readonly global::ObjectPool<List<T>> s_ListPool = new global::ObjectPool<List<T>>(null, l => l.Clear());

		public static List<T> Get()
		{
			return s_ListPool.Get();
		}

		public static void Release(List<T> toRelease)
		{
			s_ListPool.Release(toRelease);
		}
	}
}
