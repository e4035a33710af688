using System;
using System.Diagnostics;

namespace Util {

/*****************************************************
 * RandomGenerator
 * 
 * An implimentation of a Mersenne Twister, to generate
 * pseudorandom numbers. Optimized for very long streams
 * of random uint rather than float rands.
 *****************************************************/
public class RandomGenerator {
	/// <summary>
	/// mt_ holds 624 words of state, and mtI_ is the index of the next word to output. mtI_ at P
	/// means the whole state must be regenerated before the next read.
	/// </summary>
	private uint currentSeed_;
	private const uint P = 624;
	private uint mtI_;
	private uint[] mt_ = new uint[P];

	private const uint UPPER_BOUND = 0x80000000;
	private const uint LOWER_BOUND = 0x7fffffff;
	private const uint MASK_A = 0x9d2c5680;
	private const uint MASK_B = 0xefc60000;
	private const uint MASK_C = 0x9908b0df;

	public RandomGenerator(uint seed) {
		Debug.Assert(seed != 0, "MersenneTwister can't have a seed equal to 0.");
		setSeed(seed);
	}

	///<summary>
	///Set the seed of the generator. This value can be any non-zero unsigned 
	///integer, and each seed will produce a completely independent stream of randomness.
	///</summary>
	public void setSeed(uint seed) {
		Debug.Assert(seed != 0, "MersenneTwister can't have a seed equal to 0.");
		
		currentSeed_ = seed;
		mt_[0] = seed;
		mtI_ = P;
		// Each word is the previous one times 69069, wrapping mod 2^32; seed 1 gives 1, 69069,
		// 475559465, ... The loop leaves mtI_ at P, so the first nextValue regenerates the state.
		for (mtI_ = 1; mtI_ < P; mtI_++){
			mt_[mtI_] = 69069 * mt_[mtI_-1];
		}
	}

	///<summary>
	///Reutrns the seed that this, and only this, generator instance was 
	///started with. The seed is 0 if uninitialized.
	///</summary>
	public uint getSeed() {
		return currentSeed_;
	
	}

	///<summary>
	///Generates the next value in the random stream using a Mersenne Twister 
	///Algorithm and then applies several masks.
	///</summary>
	private uint nextValue(){
		UInt32 t;
		// Regenerates all 624 words in place. The partner index k+397 must wrap to k-227 once k
		// reaches 227. So the first loop covers k = 0..224 in fives, two single steps bring k to
		// 227, and the second loop covers 227..622 in fours. Word 623 pairs with mt_[0] and
		// mt_[396].
		if (mtI_ >= P){
			int k = 0;
			UInt32 t0 = mt_[0];
			UInt32 t1 = mt_[1];
			while (k < 225){
				// t joins the top bit of the current word with the low 31 bits of the next one.
				// MASK_C is XORed in only when t is odd.
				t = (t0 & UPPER_BOUND) | (t1 & LOWER_BOUND); 
				mt_[k] = mt_[k+397] ^ (t >> 1) ^ ((t & 1) * MASK_C);
				t0 = t1;
				t1 = mt_[(++k + 1) % P];
				t = (t0 & UPPER_BOUND) | (t1 & LOWER_BOUND); 
				mt_[k] = mt_[k+397] ^ (t >> 1) ^ ((t & 1) * MASK_C);
				t0 = t1;
				t1 = mt_[(++k + 1) % P];
				t = (t0 & UPPER_BOUND) | (t1 & LOWER_BOUND); 
				mt_[k] = mt_[k+397] ^ (t >> 1) ^ ((t & 1) * MASK_C);
				t0 = t1;
				t1 = mt_[(++k + 1) % P];
				t = (t0 & UPPER_BOUND) | (t1 & LOWER_BOUND); 
				mt_[k] = mt_[k+397] ^ (t >> 1) ^ ((t & 1) * MASK_C);
				t0 = t1;
				t1 = mt_[(++k + 1) % P];
				t = (t0 & UPPER_BOUND) | (t1 & LOWER_BOUND); 
				mt_[k] = mt_[k+397] ^ (t >> 1) ^ ((t & 1) * MASK_C);
				t0 = t1;
				t1 = mt_[(++k + 1) % P];
			}
			t = (t0 & UPPER_BOUND) | (t1 & LOWER_BOUND); 
			mt_[k] = mt_[k+397] ^ (t >> 1) ^ ((t & 1) * MASK_C);
			t0 = t1;
			t1 = mt_[(++k + 1) % P];
			t = (t0 & UPPER_BOUND) | (t1 & LOWER_BOUND); 
			mt_[k] = mt_[k+397] ^ (t >> 1) ^ ((t & 1) * MASK_C);
			t0 = t1;
			t1 = mt_[(++k + 1) % P];
			while (k < 623){
				t = (t0 & UPPER_BOUND) | (t1 & LOWER_BOUND); 
				mt_[k] = mt_[k-227] ^ (t >> 1) ^ ((t & 1) * MASK_C);
				t0 = t1;
				t1 = mt_[(++k + 1) % P];
				t = (t0 & UPPER_BOUND) | (t1 & LOWER_BOUND); 
				mt_[k] = mt_[k-227] ^ (t >> 1) ^ ((t & 1) * MASK_C);
				t0 = t1;
				t1 = mt_[(++k + 1) % P];
				t = (t0 & UPPER_BOUND) | (t1 & LOWER_BOUND); 
				mt_[k] = mt_[k-227] ^ (t >> 1) ^ ((t & 1) * MASK_C);
				t0 = t1;
				t1 = mt_[(++k + 1) % P];
				t = (t0 & UPPER_BOUND) | (t1 & LOWER_BOUND); 
				mt_[k] = mt_[k-227] ^ (t >> 1) ^ ((t & 1) * MASK_C);
				t0 = t1;
				t1 = mt_[(++k + 1) % P];
			}
			t = (mt_[623] & UPPER_BOUND) | (mt_[0] & LOWER_BOUND); 
			mt_[623] = mt_[396] ^ (t >> 1) ^ ((t & 1) * MASK_C);
			mtI_ = 0;
		}
		// Tempering shifts and masks the raw state word to spread its bits before it is returned.
		t = mt_[mtI_++];
		t ^= t >>11;
		t ^= (t <<7) & MASK_A;
		t ^= (t <<15) & MASK_B;
		t ^= t >>18;
		return t;
	}

	///<summary>
	///Returns a random boolean, based on the next value of the number stream.
	///</summary>
	public bool randBoolean(){
		// True only when the top bit is clear and the value is non-zero.
		return (Int32)nextValue() > 0;
	}

	///<summary>
	///Returns a random integer, based on the next value of the number stream.
	///</summary>
	public int randInt(){
		return (int)nextValue();
	}

	///<summary>
	///Returns a random unsigned integer, based on the next value of the 
	///number stream.
	///</summary>
	public uint randUint(){
		return nextValue();
	}

	///<summary>
	///Returns a random float( ) between 0 and 1.
	///</summary>
	public float randFloat(){
		// Dividing by UInt32.MaxValue gives a result in [0, 1]. Float rounding can produce exactly
		// 1 for values just below the maximum.
		return (float)nextValue()/UInt32.MaxValue;
	}

	///<summary>
	///Returns a random unsigned integer between 0 and maxValue (inclusive).
	///</summary>
	public uint randUintUpto(uint maxValue){
		// Truncation means maxValue comes back only when randFloat gives exactly 1; for example,
		// maxValue 10 and 0.95 give 9.
		return (uint)(randFloat()*maxValue);
	}

	///<summary>
	///Returns a random unsigned integer between the values minValue and 
	///maxValue (inclusive).
	///</summary>
	public uint randUintBetween(uint minValue, uint maxValue){
		Debug.Assert(maxValue >= minValue, "maxValue must always be larger or equal to minValue");

		return minValue + (uint)(randFloat()*(maxValue-minValue));
	}

	///<summary>
	///Returns a random integer between 0 and maxValue (inclusive).
	///</summary>
	public int randIntUpto(int maxValue){
		return  (int)(randFloat()*maxValue);
	}

	///<summary>
	///Returns a random signed integer between the values minValue and maxValue 
	///(inclusive). Note that minValue MUST be less than maxValue.
	///</summary>
	public int randIntBetween(int minValue, int maxValue){
		Debug.Assert(maxValue >= minValue, "maxValue must always be larger or equal to minValue");

		return minValue + (int)(randFloat()*(maxValue-minValue));
	}

	///<summary>
	///Returns a random float between 0 and maxValue (inclusive).
	///</summary>
	public float randFloatUpto(float maxValue){
		return (randFloat()*maxValue);
	}

	///<summary>
	///Returns a random float between the values minValue and maxValue (inclusive).
	///Note that minValue MUST be less than maxValue.
	///</summary>
	public float randFloatBetween(float minValue, float maxValue){
		Debug.Assert(maxValue >= minValue, "maxValue must always be larger or equal to minValue");

		return minValue + randFloat()*(maxValue-minValue);
	}
}

} // end of namespace
