using System;

namespace Beltetro.SerialProtocol
{
	/// <summary>
	/// Implements a CRC (Cyclic Redundancy Code).
	/// </summary>
	public class CRC
	{
		// The length of the CRC to produce
		private int width;

		// The CRC polynomial to use for division
		private uint polynomial;

		// The initial value to use in the CRC register
		private uint initialValue;

		// The value to XOR with the generated CRC before returning
		private uint finalXORValue;

		// True if data being processed is to be reflected (sent/received least significant bit first)
		private bool reflectData;

		// True if generated CRC should be reflected (sent/received least significant bit first)
		private bool reflectResult;
	
		/// <summary>
		/// Returns an instance of the CCITT CRC: x^16 + x^12 + x^5 +1.
		/// </summary>
		public static CRC CCITT
		{
			get
			{
				// Width 16, polynomial 0x1021, initial value 0xFFFF, no final XOR and no
				// reflection. Each get builds a new instance and recomputes its 256-entry table.
				return new CRC(16, 0x1021, 0xFFFF, 0, false, false);
			}
		}
		/// <summary>
		/// Returns an instance of the CRC16 CRC: x^16 + x^15 + x^2 + 1.
		/// </summary>
		public static CRC CRC16
		{
			get
			{
				// Reflected variant: initial value 0 and no final XOR.
				return new CRC(16, 0x8005, 0, 0, true, true);
			}
		}
		/// <summary>
		/// Returns an instance of CRC32: x^32+ x^26 + x^23 + x^22 + x^16 + x^12 + x^11 + x^10 +x^8 + x^7 + x^5 + x^4 + x^2 + x^1 + 1.
		/// </summary>
		public static CRC CRC32
		{
			get
			{
				// Reflected variant with an all-ones initial value and final XOR.
				return new CRC(32, 0x04c11db7, 0xFFFFFFFF, 0xFFFFFFFF, true, true);
			}
		}

		// Lookup table for calculating CRC
		private uint[] crcTable = new uint[256];

		// The top bit of the CRC register
		private uint topBit;

		// Mask representing the valid bits in the register
		private uint resultMask;

		/// <summary>
		/// Initializes a new intance of a <see cref="CRC"/> class with specified properties.
		/// </summary>
		/// <param name="width">The number of bits in the CRC polynomial.</param>
		/// <param name="polynomial">The intermediate value XOR'ed with the shifted next byte.</param>
		/// <param name="initialValue">The value to initialize the register with.</param>
		/// <param name="finalXORValue">The value to XOR the register with before returning it.</param>
		/// <param name="reflectData">True to send or receive the data least-signficant bit first.</param>
		/// <param name="reflectResult">True to invert the bits of the resulting CRC before returning.</param>
		public CRC(int width, uint polynomial, uint initialValue, uint finalXORValue, bool reflectData, bool reflectResult)
		{
			// Width must be supportable
			if (width < 8 || width > 32)
			{
				throw new ArgumentOutOfRangeException("CRC width must be between 8 and 32");
			}

			// Width must be on byte boundaries
			if (width % 8 != 0)
			{
				throw new ArgumentException("CRC width must be a multiple of 8");
			}

			// Initialize the parameters
			this.width = width;
			// topBit and resultMask are derived from width. For width 16, topBit = 0x8000 and
			// resultMask = 0xFFFF. For width 32 they are 0x80000000 and 0xFFFFFFFF.
			this.polynomial = polynomial;
			this.initialValue = initialValue;
			this.finalXORValue = finalXORValue;
			this.reflectData = reflectData;
			this.reflectResult = reflectResult;

			// Calculate top bit
			topBit = (uint) (1 << (width-1));

			// Create valid bit mask
			resultMask = topBit | ~(uint) -topBit; 

			// Pre-calculate the CRC table
			InitTable();
		}

		/// <summary>
		/// Gets the width of the CRC (always a multiple of 8).
		/// </summary>
		public int Width
		{
			get 
			{
				return width;
			}
		}

		/// <summary>
		/// Calculates the CRC for the specified byte array.
		/// </summary>
		/// <param name="buffer">The bytes to calculate the CRC for.</param>
		/// <param name="offset">The offset to start at in the buffer.</param>
		/// <param name="count">The number of bytes to process.</param>
		/// <returns>The CRC code.</returns>
		public uint Calculate(byte[] buffer, int offset, int count)
		{
			// Start with initial value
			uint crcRegister = this.initialValue;

			// In reflected mode the table and register are held least significant bit first. The
			// register shifts right, and the initial value is reflected to match.
			if (reflectData)
			{
				// Reflect initial value
				crcRegister = ReflectBits(crcRegister, width);

				// Process bytes last bit first
				for (int i = offset; i - offset < count; i++)
				{
					// XOR next byte with bottom byte of register
					byte index = (byte) (buffer[i] ^ crcRegister);

					// Shift register down and XOR with CRC
					crcRegister = (crcTable[index] ^ (crcRegister >> 8));
				}

				// Reflect the CRC if not already done
				if (!reflectResult)
				{
					// The register already holds the reflected result here, so reflecting again
					// undoes it when an unreflected result is wanted.
					crcRegister = ReflectBits(crcRegister, width);
				}
			}
			else
			{
				// Process bytes last bit last
				for (int i = offset; i - offset < count; i++)
				{
					// XOR next byte with top byte of register
					byte index = (byte) (buffer[i] ^ (crcRegister >> (width-8)));

					// Shift register up and XOR with CRC
					crcRegister = (crcTable[index] ^ (crcRegister << 8));
				}

				// Reflect the CRC if required
				if (reflectResult)
				{
					// Unreflected mode produces a normal result, so reflection happens only on
					// request.
					crcRegister = ReflectBits(crcRegister, width);
				}
			}


			// Final XOR
			return resultMask & (crcRegister ^ finalXORValue);
		}

		/// <summary>
		/// Pre-calculates the temporary table used in performing the division.
		/// </summary>
		protected void InitTable()
		{
			// For each possible byte value
			for (uint i = 0; i < crcTable.Length; i++)
			{
				// Each entry is the register contribution of one byte value pushed through eight
				// polynomial steps starting from zero.
				uint register = i;

				// Reflect as needed
				if (reflectData)
				{
					// Get register of 8 paramters bits reflected
					register = ReflectBits(register, 8);
				}

				// Put at top of register
				register <<= (width-8);

				// For each bit in the extended value
				for (int j = 0; j < 8; j++)
				{ 
					// Check bit about to be XORed away
					if ((register & topBit) != 0)
					{
						// XOR the top bit and shift up one bit
						register = (register << 1) ^ polynomial;
					}
					else
					{
						// Just shift up
						register <<= 1;
					}
				}

				// Reflect whole value if needed
				if (reflectData)
				{
					// Reflect result
					register = ReflectBits(register, width);
				}

				// Save table entry
				crcTable[i] = resultMask & register;
			}
		}

		/// <summary>
		/// Reflect all the bits of the input value.
		/// </summary>
		/// <param name="input">The input value to reflect.</param>
		/// <param name="count">The number of bits to reflect.</param>
		/// <returns></returns>
		protected static uint ReflectBits(uint input, int count)
		{
			uint output = 0;
			// Reads from bit count-1 down to bit 0. Bits above count are dropped. Example:
			// ReflectBits(0x01, 8) = 0x80, and ReflectBits(0x0003, 16) = 0xC000.
			uint readBit = (uint) (1 << count-1);
			uint writeBit = 1;

			// For each bit
			while (readBit != 0)
			{
				// Check bit and write out
				if ((input & readBit) != 0)
				{
					output |= writeBit;
				}

				// Move bits over
				writeBit <<= 1;
				readBit >>= 1;
			}

			// Bits at position count and above in the input never reach the output.
			return output;
		}
	}
}
