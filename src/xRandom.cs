/// <summary>
/// Linear congruential generator: getRandomInt sets the seed to seed × 22695477 + 1, wrapping on
/// int overflow, and returns bits 16 to 30 of it, a value from 0 to 32767. Seeds keep only their
/// low 15 bits; float helpers scale results to about 0 to 1, and range and bool helpers build on
/// that.
/// </summary>
public class xRandom {

	const int MAX_RANDOM_INT = 32767;		// 0x00007FFF = 0b0111111111111111
	const int MASK_RANDOM_INT = 32767;
	
	int m_seed;

	public xRandom ()
	{
		setSeed (1);
	}

	xRandom(int a_seed)
	{
		setSeed (a_seed);
	}
	
	public void setSeed(int a_seed) { m_seed = a_seed & MASK_RANDOM_INT; }
	int getMaxRandomInt() { return MAX_RANDOM_INT; }

	public int getRandomInt() {
		int a = 22695477;
		
		m_seed = a * m_seed + 1;
		return (m_seed >> 16) & MASK_RANDOM_INT;
	}

	int getLastRandomInt() { return (m_seed >> 16) & MASK_RANDOM_INT; }

	int getRandomInt(int a, int b) {
		return (a>=b)? b + (int)(getRandomFloat()*(a-b) + 0.5f) : a + (int)(getRandomFloat()*(b-a) + 0.5f);
	}

	float getRandomFloat() {
		return getRandomInt() * 0.00003051851f;
	}

	float getRandomFloat(float a, float b) {
		return a + getRandomFloat() * (b-a);
	}

	bool getRandomBool() {
		return (getRandomInt() > MAX_RANDOM_INT>>1);
	}

}
