/*
 * Decodes text entries stored in an embedded resource stream, keyed by an integer id, and caches
 * the results. On first use GetString opens the resource and reads a header that fixes the key
 * scheme. Each call then seeks to an offset derived from the id, reads an entry key and a header
 * word, and follows redirects to other ids. It decodes the payload with PayloadDecoder, optionally
 * decompresses it, and turns the bytes into ASCII or UTF-16 text. All state is static and used
 * only under the cache lock.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;

internal static class StringLookup
{
	/// <summary>
	/// Stays open until the cache fills; null means the next miss must reopen the resource and
	/// reread the key header.
	/// </summary>
	private static BinaryReader reader;
	/// <summary>
	/// When set, one key serves every entry; otherwise keyLength gives the per-entry key length,
	/// and -1 means each entry stores its own length.
	/// </summary>
	private static byte[] sharedKey;
	private static short keyLength;
	private static int state;
	private static byte[] publicKeyToken;
	private static int seed;
	/// <summary>
	/// Its capacity matches the count at which the reader and keys are released.
	/// </summary>
	private static readonly Dictionary<int, string> cache = new Dictionary<int, string>(413);

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string GetString(int id)
	{
		// The lock serialises seeks and reads on the shared reader, so concurrent callers cannot
		// interleave positions.
		lock (cache)
		{
			string result;
			byte[] entryKey;
			int header;
			// The loop repeats only when an entry's header is the redirect marker -2, and each
			// pass first checks the cache for the current id.
			while (true)
			{
				if (cache.TryGetValue(id, out result))
				{
					return result;
				}
				int seedValue;
				if (reader == null)
				{
					Assembly executingAssembly = Assembly.GetExecutingAssembly();
					state = 1610370;
					Stream stream = executingAssembly.GetManifestResourceStream("\u2004\u200B\u2004\u2007\u2007\u200A\u200A\u2006\u2000\u2006\u2005");
					reader = new BinaryReader(stream);
					// A non-zero first value is the length of a shared key that follows; zero
					// means a per-entry key length follows instead.
					short length = (short)(reader.ReadInt16() ^ -25545);
					if (length == 0)
					{
						keyLength = (short)(reader.ReadInt16() ^ -31812);
					}
					else
					{
						sharedKey = reader.ReadBytes((int)length);
					}
					AssemblyName assemblyName = executingAssembly.GetName();
					publicKeyToken = assemblyName.GetPublicKeyToken();
					// An empty token is treated as no token, so the token pass over the data is
					// skipped.
					if (publicKeyToken != null && publicKeyToken.Length == 0)
					{
						publicKeyToken = null;
					}
					seedValue = -2094597407 ^ -326312201;
					seed = seedValue;
					state = state & 268435314 ^ 6788;
				}
				else
				{
					seedValue = seed;
				}
				// The offset depends only on the id and the seed, so each id always maps to the
				// same stream position.
				int position = id ^ -151949917 ^ seedValue;
				reader.BaseStream.Position = (long)position;
				if (sharedKey != null)
				{
					entryKey = sharedKey;
				}
				else
				{
					short entryKeyLength;
					if (keyLength == -1)
					{
						entryKeyLength = (short)(reader.ReadInt16() ^ 13699 ^ position);
					}
					else
					{
						entryKeyLength = keyLength;
					}
					if (entryKeyLength == 0)
					{
						entryKey = null;
					}
					else
					{
						entryKey = reader.ReadBytes((int)entryKeyLength);
						// Entry key bytes are XORed with seed bytes 0, 1, 2, 3 in turn, cycling
						// every four bytes.
						for (int i = 0; i != entryKey.Length; i++)
						{
							entryKey[i] ^= (byte)(seed >> ((i & 3) << 3));
						}
					}
				}
				header = reader.ReadInt32() ^ position ^ 1206680326 ^ seedValue;
				if (header != -2)
				{
					break;
				}
				// The four redirect bytes are assembled in the order 1, 3, 0, 2 from high to low
				// before being combined with the seed into the next id.
				byte[] redirect = reader.ReadBytes(4);
				id = 1206680326 ^ seedValue;
				id = (((int)redirect[2] | (int)redirect[3] << 16 | (int)redirect[0] << 8 | (int)redirect[1] << 24) ^ -id);
			}
			// The top three header bits are the ASCII, compressed and do-not-cache flags; the low
			// 29 bits are the payload length in bytes.
			bool isAscii = (header & int.MinValue) != 0;
			bool isCompressed = (header & 0x40000000) != 0;
			bool noCache = (header & 0x20000000) != 0;
			header &= 536870911;
			byte[] data = PayloadDecoder.Decode(entryKey, reader.ReadBytes(header));
			if (publicKeyToken != null && state == 1607814)
			{
				for (int i = 0; i < header; i++)
				{
					byte tokenByte = publicKeyToken[i & 7];
					tokenByte = (byte)((int)tokenByte << 3 | (int)tokenByte >> 5);
					data[i] = (byte)((int)data[i] ^ tokenByte);
				}
			}
			int check = state - 12;
			byte[] text;
			int textLength;
			if (!isCompressed)
			{
				text = data;
				textLength = header;
			}
			else
			{
				// A compressed payload starts with its output length in four bytes of mixed order,
				// and the compressed data begins at offset 4.
				textLength = ((int)data[2] | (int)data[0] << 16 | (int)data[3] << 8 | (int)data[1] << 24);
				text = new byte[textLength];
				Decompress(data, 4, text);
			}
			if (isAscii && check == 1607802)
			{
				char[] chars = new char[textLength];
				for (int i = 0; i < textLength; i++)
				{
					chars[i] = (char)text[i];
				}
				result = new string(chars);
			}
			else
			{
				// Non-ASCII text is read as UTF-16 little-endian over the whole buffer.
				result = Encoding.Unicode.GetString(text, 0, text.Length);
			}
			check += 127 + (check & 3) << 5;
			if (check != 1611930)
			{
				result = (id + header ^ 936568 ^ check & 1293).ToString("X");
			}
			// Entries flagged do-not-cache are decoded again on every request; cached ones are
			// interned first.
			if (!noCache)
			{
				result = String.Intern(result);
				cache.Add(id, result);
				if (cache.Count == 413)
				{
					// Reaching 413 cached entries releases the stream and keys; later misses
					// reopen the resource from scratch.
					reader.Close();
					reader = null;
					publicKeyToken = null;
					sharedKey = null;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// A flag byte governs each group of eight items: a set bit means a two-byte back-reference, a
	/// clear bit means one literal byte. For example, bytes 0x0C 0x05 give count (0x0C &gt;&gt; 2)
	/// + 3 = 6 and distance 0x0C05 &amp; 1023 = 5.
	/// </summary>
	private static void Decompress(byte[] source, int offset, byte[] target)
	{
		int written = 0;
		int flags = 0;
		int mask = 128;
		int length = target.Length;
		while (written < length)
		{
			// Because mask starts at 128, the first shift reaches 256, so a flag byte is read
			// before the first item.
			if ((mask = mask << 1) == 256)
			{
				mask = 1;
				flags = (int)source[offset++];
			}
			if ((flags & mask) != 0)
			{
				int count = ((int)source[offset] >> 2) + 3;
				int distance = ((int)source[offset] << 8 | ((int)source[offset + 1])) & 1023;
				offset += 2;
				int from;
				// A reference that points before the start of the output ends decoding, and any
				// remaining target bytes stay zero.
				if ((from = (written - distance)) < 0)
				{
					break;
				}
				// Copying one byte at a time lets a distance shorter than the count repeat freshly
				// written output.
				while ((count = count - 1) >= 0 && written < length)
				{
					target[written++] = target[from++];
				}
			}
			else
			{
				target[written++] = source[offset++];
			}
		}
	}
}
