/*
 * Pins how CreateNumericStringWithCutback shortens numbers with k, M and MM; the second argument
 * is no hard length cap, since 12345678 with 5 gives the six-character 12345k.
 */
using Xunit;

public class CoinTextTests
{
	[Fact]
	public void LobbyCoinsAreCutToThousandsAndMillions()
	{
		Assert.Equal("12345", StringUtils2.CreateNumericStringWithCutback(12345, 5));
		Assert.Equal("123k", StringUtils2.CreateNumericStringWithCutback(123456, 5));
		Assert.Equal("12345k", StringUtils2.CreateNumericStringWithCutback(12345678, 5));
		Assert.Equal("123M", StringUtils2.CreateNumericStringWithCutback(123456789, 5));
	}

	[Fact]
	public void TenDigitsInFewCharsAreCutToThousandMillions()
	{
		Assert.Equal("1MM", StringUtils2.CreateNumericStringWithCutback(1234567890, 3));
	}
}
