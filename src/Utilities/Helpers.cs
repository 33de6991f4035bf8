namespace Utilities
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	
	public static class Helpers
	{
		/// <summary>
		/// Fisher-Yates shuffle in place; the ref only makes the in-place change explicit. It draws
		/// from UnityEngine.Random, so the same seed gives the same order.
		/// </summary>
		public static void Shuffle<T>(ref List<T> TList)
		{
			int n = TList.Count;
			while (n > 1)
			{
				n--;
				// Range(0, n + 1) picks from 0..n inclusive, so an element may stay where it is;
				// this keeps every order equally likely.
				int k = UnityEngine.Random.Range(0, n + 1);
				T value = TList[k];
				TList[k] = TList[n];
				TList[n] = value;
			}
		}
		
		public static void Shuffle<T>(ref T [] TArray)
		{
			int n = TArray.Length;
			while (n > 1)
			{
				n--;
				int k = UnityEngine.Random.Range(0, n + 1);
				T value = TArray[k];
				TArray[k] = TArray[n];
				TArray[n] = value;
			}
		}
		
		public static List<T> RandomHandFromPool<T>(List<T> TList, int NumItems)
		{
			// Shuffles the caller's list in place. A NumItems larger than the pool gives the whole
			// pool, and zero or less gives an empty hand.
			Shuffle<T>(ref TList);
			
			List<T> hand = new List<T>();
			
			for (int i = 0; i < NumItems && i < TList.Count; i++)
			{
				hand.Add(TList[i]);
			}
			
			return hand;
		}
		
		/// <summary>
		/// Min and Max are both inclusive. With RequiredDifference 3, a hand holding 5 rejects 3 to
		/// 7. The hand can end up shorter than NumItems when the range is too small.
		/// </summary>
		public static List<int> RandomHandFromRange(int Min, int Max, int NumItems, int RequiredDifference = 1)
		{
			List<int> pool = new List<int>();
			
			for (int i = Min; i <= Max; i++)
			{
				pool.Add(i);
			}
			
			Shuffle<int>(ref pool);
			
			List<int> hand = new List<int>();
			
			for (int i = 0; (hand.Count < NumItems) && (i < pool.Count); i++)
			{
				bool isValid = true;
				
				if (RequiredDifference > 1)
				{
					foreach (int alreadyThere in hand)
					{
						if (Mathf.Abs(alreadyThere - pool[i]) < RequiredDifference)
						{
							isValid = false;
							break;
						}
					}
				}
				
				if (isValid)
				{
					hand.Add(pool[i]);
				}
			}
			
			return hand;
		}
		
		/// <summary>
		/// Tolerance is clamped to 0..1, so value 10 with tolerance .5 gives 5 to 15; a negative
		/// value flips the bounds.
		/// </summary>
		public static float RandomTolerance(float value, float tolerance = .5f)
		{
			tolerance = Mathf.Clamp01(tolerance);

			return UnityEngine.Random.Range(value * (1f - tolerance), value * (1f + tolerance));
		}
		
		public static Vector3 RandomOnUnitCircle()
		{
			Vector2 v = UnityEngine.Random.insideUnitCircle;
			
			// insideUnitCircle can return a near-zero vector that cannot be normalized, so forward
			// is used as a fallback.
			if (Mathf.Approximately(v.sqrMagnitude, 0f))
			{
				return Vector3.forward;
			}
			else
			{
				v.Normalize();
				return new Vector3(v.x, 0f, v.y);
			}
		}
		
		public static int GetCreatureKillXP(int level, float exp)
		{
			// exp(level / exp) rounded and never below 1; level 10 with exp 5 gives e^2, which
			// rounds to 7.
			return Mathf.Max(Mathf.RoundToInt(Mathf.Exp(((float) level) / exp)), 1);
		}
	}
}
