// Stand-in for UnityEngine.Random (Unity engine): random numbers with Unity's ranges.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random source = new System.Random();

		/// <summary>A number in 0..1.</summary>
		public static float value { get { return (float)source.NextDouble(); } }

		/// <summary>An int from min up to, not including, max.</summary>
		public static int Range(int min, int max) { return max <= min ? min : source.Next(min, max); }

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = source.NextDouble() * 2 * Math.PI, radius = Math.Sqrt(source.NextDouble());
				return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
			}
		}
	}
}
