using MersenneTwister;
using Xunit;

// Missions draw their random numbers from MT19937_32 seeded with the mission's _randSeed.
public class MersenneTwisterTests
{
	[Fact]
	public void SameSeedGivesTheStandardSequenceAgain()
	{
		MT19937_32 first = new MT19937_32(5489);
		MT19937_32 second = new MT19937_32(5489);
		ulong[] expected = { 3499211612ul, 581869302ul, 3890346734ul, 3586334585ul, 545404204ul };
		foreach (ulong value in expected)
		{
			Assert.Equal(value, first.Random32());
			Assert.Equal(value, second.Random32());
		}
	}

	[Fact]
	public void SequenceRunsPastTheFirstRefill()
	{
		// The 10000th output of the reference generator seeded with 5489.
		MT19937_32 gen = new MT19937_32(5489);
		ulong last = 0;
		for (int i = 0; i < 10000; i++)
		{
			last = gen.Random32();
		}
		Assert.Equal(4123659995ul, last);
	}

}
