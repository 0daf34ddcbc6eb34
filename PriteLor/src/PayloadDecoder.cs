internal static class PayloadDecoder
{
	public static byte[] Decode(byte[] key, byte[] data)
	{
		byte keyByte = key[1];
		int length;
		uint seed;
		byte previous;
		byte mask;
		byte current;
		ushort stream;
		length = data.Length;
		previous = (byte)(length + 11 ^ keyByte + 7);
		stream = 0;
		seed = (key[0] | (uint)key[2] << 8) + ((uint)previous << 3);
		current = 0;
		for (int i = 0; i < length; i++)
		{
			if (i % 2 == 0)
			{
				seed = seed * 214013u + 2531011u;
				stream = (ushort)(seed >> 16);
			}
			mask = (byte)(stream & 0xFF);
			stream >>= 8;
			current = data[i];
			data[i] = (byte)(current ^ keyByte ^ (previous + 3) ^ mask);
			previous = current;
		}
		return data;
	}
}
