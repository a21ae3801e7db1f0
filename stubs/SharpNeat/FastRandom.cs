// Stand-in for SharpNeat's FastRandom (a random number library): a seeded xorshift generator. The same
// seed gives the same sequence in every process, which online clients rely on to build the same clock.
namespace SharpNeat.Utility
{
	public sealed class FastRandom
	{
		uint x, y, z, w;

		public FastRandom(int seed)
		{
			// Marsaglia's xorshift128 with the seed folded into its first word.
			x = (uint)seed ^ 123456789u;
			y = 362436069u;
			z = 521288629u;
			w = 88675123u;
		}

		uint NextUInt()
		{
			uint t = x ^ (x << 11);
			x = y; y = z; z = w;
			w = w ^ (w >> 19) ^ t ^ (t >> 8);
			return w;
		}

		/// <summary>A number in 0 up to, not including, 1.</summary>
		public double NextDouble()
		{
			return (NextUInt() >> 1) * (1.0 / 2147483648.0);
		}

		/// <summary>An int from lowerBound up to, not including, upperBound.</summary>
		public int Next(int lowerBound, int upperBound)
		{
			return lowerBound + (int)(NextDouble() * (upperBound - lowerBound));
		}
	}
}
