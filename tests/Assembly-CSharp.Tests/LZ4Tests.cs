/*
 * Round-trips a repetitive UTF-8 payload through the LZ4 compressors and decompressors, checking
 * that a compressed block is shorter than its input and that every decompressor, the static
 * LZ4.Decompress included, returns the exact original bytes.
 */
using System.Text;
using LZ4Sharp;
using Xunit;

// SydanoCore decompresses the edge server's message payloads with LZ4.
public class LZ4Tests
{
	/// <summary>
	/// Two hundred near-identical records, with role_id cycling from 0 to 6, give the compressor
	/// plenty of repeats, so the block must come out shorter.
	/// </summary>
	private static byte[] Payload()
	{
		StringBuilder text = new StringBuilder();
		for (int i = 0; i < 200; i++)
		{
			text.Append("{\"role_id\":").Append(i % 7).Append(",\"name\":\"knight\"},");
		}
		return Encoding.UTF8.GetBytes(text.ToString());
	}

	[Fact]
	public void FactoriesRoundTripAPayload()
	{
		byte[] payload = Payload();
		byte[] block = LZ4CompressorFactory.CreateNew().Compress(payload);
		Assert.True(block.Length < payload.Length);
		Assert.Equal(payload, LZ4DecompressorFactory.CreateNew().Decompress(block));
		Assert.Equal(payload, LZ4.Decompress(block));
	}

	[Fact]
	public void The32BitDecompressorReadsWhatTheCompressorsWrite()
	{
		byte[] payload = Payload();
		// Blocks written by both the 64-bit and the 32-bit compressor must decode with the 32-bit
		// decompressor.
		Assert.Equal(payload, new LZ4Decompressor32().Decompress(new LZ4Compressor64().Compress(payload)));
		Assert.Equal(payload, new LZ4Decompressor32().Decompress(new LZ4Compressor32().Compress(payload)));
	}
}
