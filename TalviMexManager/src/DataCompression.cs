namespace TalviMex.Manager {
	#region Using directives

	using System;
	using System.IO;
	using System.Collections;

	#endregion

	/// <summary>
	/// Methods to compress and decompress the LZW files
	/// </summary>
	public partial class DataCompression {
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public DataCompression() { }

		#endregion
		#region Private definations

		private sealed class Pair {
			#region Properties
			public int First { get; set; }
			public int Second { get; set; }
			#endregion

			#region Constructor

			public Pair(int first, int second) {
				First = first;
				Second = second;
			}

			#endregion
		}

		private sealed partial class TableHelper {
			public TableHelper() { }
		}

		#endregion

		#region Private attributes

		private static int IN_BYTE;
		private static bool HAVE_HALFBYTE = false;
		private static Stream inputStream;
		private static MemoryStream outputBuf;
		private static int[] expansion_stack = null;
		private static int expansion_stack_Ptr;
		private static Pair[] expansion_table = null;

		#endregion

		#region GetCode
		/// <summary>
		/// Read a code, 12 bits length.
		/// </summary>
		/// <returns>A 12bits code or -1 (in case of End Of data stream)</returns>
		static private int GetCode() {
			int code;
			int tmp;

			if ((tmp = inputStream.ReadByte()) == -1) { return -1; }

			if (HAVE_HALFBYTE) {
				code = (IN_BYTE << 8) + tmp;
			} else {
				int octet2 = inputStream.ReadByte();
				code = (tmp << 4) + (octet2 >> 4);
				IN_BYTE = (octet2 & 0xf);
			}

			HAVE_HALFBYTE = !HAVE_HALFBYTE;

			return code;
		}
		#endregion
		#region PutCode
		/// <summary>
		/// Write a code
		/// </summary>
		/// <param name="code">The code to be write</param>
		/// <remarks>Write a 12 bits long code</remarks>
		static private void PutCode(int code) {
			if (HAVE_HALFBYTE) {
				int lastByte = code & 0xff;
				int firstByte = (IN_BYTE << 4) + (code >> 8);

				outputBuf.WriteByte((byte)firstByte);
				outputBuf.WriteByte((byte)lastByte);
				HAVE_HALFBYTE = false;
			} else {
				IN_BYTE = (code & 0xf);
				int firstByte = code >> 4;
				outputBuf.WriteByte((byte)firstByte);
				HAVE_HALFBYTE = true;
			}
		}
		#endregion
		#region Expand
		/// <summary>
		/// Expand a code
		/// </summary>
		/// <param name="code">The code to expand</param>
		/// <remarks>The expanded code is added to the output buffer</remarks>
		static private void Expand(int code) {
			expansion_stack_Ptr = -1;

			while (code >= 256) {
				expansion_stack[++expansion_stack_Ptr] = expansion_table[code].Second;
				code = expansion_table[code].First;
			}

			expansion_stack[++expansion_stack_Ptr] = code;

			for (int i = expansion_stack_Ptr; i >= 0; i--) {
				outputBuf.WriteByte((byte)expansion_stack[i]);
			}
		}

		#endregion

		#region Compress

		/// <summary>
		/// Compress the specified byte stream.
		/// </summary>
		/// <param name="input">Byte stream to compress</param>
		/// <returns>MemoryStream containing the compressed bytes</returns>
		public static MemoryStream Compress(Stream input) {
			IN_BYTE = 0;
			HAVE_HALFBYTE = false;
			expansion_stack = null;
			expansion_stack_Ptr = 0;
			expansion_table = null;


			inputStream = input;
			outputBuf = new MemoryStream();

			Hashtable lzw_table = new Hashtable();

			int next_avail_code = 256;
			int inc = inputStream.ReadByte();


			if (inc != -1) {
				int q = inc;
				inc = inputStream.ReadByte();
				while (inc != -1) {
					var lkey = (q << 8) + inc;
					if (!lzw_table.ContainsKey(lkey)) {
						PutCode(q);

						if (next_avail_code < 4096) { TableHelper.Set(lzw_table, lkey, next_avail_code++); }

						q = inc;
					} else {
						q = (int)lzw_table[lkey];
					}
					inc = inputStream.ReadByte();
				}

				PutCode(q);
				if (HAVE_HALFBYTE) { outputBuf.WriteByte((byte)(IN_BYTE << 4)); }
			}

			return outputBuf;
		}

		#endregion
		#region Decompress
		/// <summary>
		/// Decompress the specified byte stream.
		/// </summary>
		/// <param name="input">Byte stream to decompress</param>
		/// <returns>MemoryStream containing the decompressed bytes</returns>
		public static MemoryStream Decompress(Stream input) {
			IN_BYTE = 0;
			HAVE_HALFBYTE = false;
			expansion_stack = null;
			expansion_stack_Ptr = 0;
			expansion_table = null;

			inputStream = input;
			outputBuf = new MemoryStream();

			int next_avail_code = 256;
			expansion_stack = new int[4096];
			expansion_table = new Pair[4096];

			int c = GetCode();
			if (c >= 0) {
				expansion_stack[0] = c;
				outputBuf.WriteByte((byte)expansion_stack[0]);
				expansion_stack_Ptr = 0;

				int code;

				while ((code = GetCode()) >= 0) {
					if (code < next_avail_code) {
						Expand(code);

						if (next_avail_code < 4096) {
							expansion_table[next_avail_code++] = new Pair(c, expansion_stack[expansion_stack_Ptr]);
						}
					} else {
						expansion_table[next_avail_code++] = new Pair(c, expansion_stack[expansion_stack_Ptr]);
						Expand(code);
					}

					c = code;
				}
			}
			return outputBuf;
		}
		#endregion
	}
}
