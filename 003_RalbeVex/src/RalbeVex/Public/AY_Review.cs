/*
 * Declares a public review type with a static RequestReview entry point.
 */
using UnityEngine;
using SimpleJSON;
using SelbeRix.Utils;
using RalbeVex.Private;

namespace RalbeVex.Public
{
	public class AY_Review
	{
		public AY_Review()
		{
		}

		public static void RequestReview()
		{
		}
	}
}
