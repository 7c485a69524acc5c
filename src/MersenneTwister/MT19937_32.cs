namespace MersenneTwister {
	/// <summary>
	/// Standard 32-bit MT19937. The constructor only stores the seed. The state table is built on
	/// the first Random32 call, so equal seeds always give equal sequences.
	/// </summary>
	public class MT19937_32 {
		// Period parameters
		private const int N = 624;
		private const int M = 397;
		private const ulong MATRIX_A                    = 0x9908b0dful;   // constant vector a 
		private const ulong UPPER_MASK                  = 0x80000000ul;   // most significant w-r bits 
		private const ulong LOWER_MASK					= 0x7ffffffful;   // least significant r bits 
		private const ulong TEMPERING_MASK_B			= 0x9d2c5680ul;
		private const ulong TEMPERING_MASK_C            = 0xefc60000ul;
              
		private ulong _curSeed;
		
		/* the array for the state vector  */ 
		private ulong[] mt = new ulong[N];
		
		/* mti==N+1 means mt[N] is not initialized */ 
		private uint mti = N + 1;
		
		/// <summary>
		/// Only the low 32 bits of the seed are used, so seeds that differ only above bit 31 give
		/// the same sequence.
		/// </summary>
		public MT19937_32 (ulong seed = 5498) {
			_curSeed = seed;
		}
		
		// a magic vector for generating random numbers
		private static ulong[] mag01 = {0x0ul, MATRIX_A};
		
		/* Tempering parameters */ 
		private static ulong TEMPERING_SHIFT_U(ulong y)
		{
			return (y >> 11);
		}
		private static ulong TEMPERING_SHIFT_S(ulong y)
		{
			return (y << 7);
		}
		private static ulong TEMPERING_SHIFT_T(ulong y)
		{
			return (y << 15);
		}
		private static ulong TEMPERING_SHIFT_L(ulong y)
		{
			return (y >> 18);
		}

		/* initializes mt[N] with a seed */
		private void InitGenRand()
		{
			mt[0] = _curSeed & 0xfffffffful;
			for (mti = 1; mti < N; mti++)
			{
				mt[mti] =
					 (1812433253ul * (mt[mti-1] ^ (mt[mti-1] >> 30)) + mti);
				/* See Knuth TAOCP Vol2. 3rd Ed. P.106 for multiplier. */
				/* In the previous versions, MSBs of the seed affect   */
				/* only MSBs of the array mt[].                        */
				mt[mti] &= 0xfffffffful;
				/* for >32 bit machines */
			}
		}
		
		/* generates a random number on [0,0xffffffff]-interval */
		public ulong Random32() 
		{
			int kk;
			ulong y;
			
			/* mag01[x] = x * MATRIX_A in the X=0/1 space. */
			/* mag01[0] = 0;                               */
			
			if (mti >= N) { /* generate N words at one time */

				/* if the state has not been initialized, */
				/* it is seeded with the current seed     */
				if (mti == N+1) {
					InitGenRand();
				}
				
				// The twist is split into three loops so the index kk+M never needs a modulo. The
				// first loop reads words still ahead. The second reaches words already rewritten
				// through kk+(M-N). The last word pairs with mt[0].
				for (kk = 0; kk < N-M; kk++) 
				{
					y = (mt[kk] & UPPER_MASK) | (mt[kk+1] & LOWER_MASK);
					mt[kk] = mt[kk+M] ^ (y >> 1) ^ mag01[y & 0x1ul];
				}
				for (; kk < N - 1; kk++) 
				{
					y = (mt[kk] & UPPER_MASK) | (mt[kk+1] & LOWER_MASK);
					mt[kk] = mt[kk+(M-N)] ^ (y >> 1) ^ mag01[y & 0x1ul];
				}
				y = (mt[N-1] & UPPER_MASK) | (mt[0] & LOWER_MASK);
				mt[N-1] = mt[M-1] ^ (y >> 1) ^ mag01[y & 0x1ul];
				
				mti = 0;
			}
			
			// Each refill yields N outputs before the next twist; mti counts 0..N-1 between
			// refills.
			y = mt[mti++];
			
			/* Tempering */
			y ^= TEMPERING_SHIFT_U(y);
			y ^= (TEMPERING_SHIFT_S(y) & TEMPERING_MASK_B);
			y ^= (TEMPERING_SHIFT_T(y) & TEMPERING_MASK_C);
			y ^= (TEMPERING_SHIFT_L(y));
			
			return y; 
		}

		/* generates a random number on [0,1]-real-interval */
		public double RandomReal()
		{
			// Both ends are reachable: 0 maps to 0.0 and 0xffffffff maps to exactly 1.0.
			return Random32() * (1.0 / 4294967295.0); 
			/* divided by 2^32-1 */ 
		}

	}
}
