/*
 * Implements Reed-Solomon coding over GF(2^8). The constructor builds exponent and log tables from
 * the polynomial bits, then a generator polynomial with 2 × capacity roots. ApplyErrorLocator runs
 * a shift register over a message to produce parity bytes. Decode corrects a 255-byte block in
 * place using syndromes, an iterative locator search, a root search and an error-value formula.
 * PrimaryCodec has 239 message and 16 parity bytes, and SecondaryCodec has 251 and 4.
 */
namespace QUAVIRA.Cad.IO.Dwg.Dwg2007;

internal class ReedSolomonCodec
{
	public static readonly byte[] PrimaryPolynomialBits = new byte[8] { 1, 0, 0, 1, 0, 1, 1, 0 };

	public static readonly byte[] SecondaryPolynomialBits = new byte[8] { 1, 0, 1, 1, 1, 0, 0, 0 };

	private uint codeLength;

	private uint messageLength;

	private uint errorCapacity;

	public static readonly ReedSolomonCodec PrimaryCodec = new ReedSolomonCodec(PrimaryPolynomialBits, 8u, 8u);

	public static readonly ReedSolomonCodec SecondaryCodec = new ReedSolomonCodec(SecondaryPolynomialBits, 8u, 2u);

	private byte[] polynomial;

	private uint symbolBits = 8u;

	private uint[] expTable;

	private uint[] logTable;

	private uint[] generator;

	public uint CodeLength => codeLength;

	public uint MessageLength => messageLength;

	/// <summary>
	/// messageLength drops two symbols per correctable error, so bitCount 8 with capacity 8 gives
	/// 255 and 239. The tables must exist before the generator is built, because it reads them.
	/// </summary>
	public ReedSolomonCodec(byte[] polynomialBits, uint bitCount, uint capacity)
	{
		polynomial = polynomialBits;
		symbolBits = bitCount;
		codeLength = (1u << (int)bitCount) - 1;
		errorCapacity = capacity;
		messageLength = codeLength - 2 * errorCapacity;
		expTable = new uint[codeLength + 1];
		logTable = new uint[codeLength + 1];
		generator = new uint[codeLength - messageLength + 1];
		GenerateTables();
		GenerateGeneratorPolynomial();
	}

	/// <summary>
	/// Walks the message from its last byte to its first. Each byte is XORed with the top parity
	/// byte; a nonzero result shifts the register up while adding scaled generator terms, and a
	/// zero result shifts in a zero. Parity's incoming contents take part, so a fresh run starts
	/// from zeros over codeLength - messageLength bytes.
	/// </summary>
	public unsafe void ApplyErrorLocator(byte* data, byte* parity)
	{
		data += messageLength - 1;
		for (int i = (int)messageLength - 1; i >= 0; i--)
		{
			// logTable maps 0 to uint.MaxValue, which marks a zero feedback term.
			uint feedback = logTable[*data ^ parity[codeLength - messageLength - 1]];
			if (feedback != uint.MaxValue)
			{
				for (int j = (int)(codeLength - messageLength) - 1; j > 0; j--)
				{
					if (generator[j] != ulong.MaxValue)
					{
						parity[j] = (byte)(parity[j - 1] ^ expTable[(generator[j] + feedback) % codeLength]);
					}
					else
					{
						parity[j] = parity[j - 1];
					}
				}
				*parity = (byte)expTable[(generator[0] + feedback) % codeLength];
			}
			else
			{
				for (int j = (int)(codeLength - messageLength) - 1; j > 0; j--)
				{
					parity[j] = parity[j - 1];
				}
				*parity = 0;
			}
			data--;
		}
	}

	public void Decode(byte[] data)
	{
		// Works in log form, where zero bytes become uint.MaxValue, read as -1 once cast to int.
		// data needs at least codeLength bytes, and only those bytes are rewritten.
		uint[] received = new uint[data.Length];
		int i = 0;
		while ((uint)i < codeLength)
		{
			received[i] = logTable[data[i]];
			i++;
		}
		int[,] locator = new int[codeLength - messageLength + 2, codeLength - messageLength];
		int[] discrepancy = new int[codeLength - messageLength + 2];
		int[] degree = new int[codeLength - messageLength + 2];
		int[] stepOffset = new int[codeLength - messageLength + 2];
		int[] syndromes = new int[codeLength - messageLength + 1];
		bool hasErrors = false;
		int[] roots = new int[errorCapacity];
		int[] locations = new int[errorCapacity];
		int[] evaluator = new int[errorCapacity + 1];
		int[] errors = new int[codeLength];
		int[] register = new int[errorCapacity + 1];
		i = 1;
		// Syndrome i evaluates the block at alpha^i for i = 1 to 2 × capacity. If all are zero,
		// the block is written back unchanged.
		while ((uint)i <= codeLength - messageLength)
		{
			syndromes[i] = 0;
			for (int j = 0; j < codeLength; j++)
			{
				if (received[j] != uint.MaxValue)
				{
					syndromes[i] ^= (int)expTable[(long)((ulong)received[j] + (ulong)(i * j)) % (long)codeLength];
				}
			}
			if (syndromes[i] != 0)
			{
				hasErrors = true;
			}
			syndromes[i] = (int)logTable[syndromes[i]];
			i++;
		}
		if (hasErrors)
		{
			discrepancy[0] = 0;
			discrepancy[1] = syndromes[1];
			locator[0, 0] = 0;
			locator[1, 0] = 1;
			i = 1;
			while ((uint)i < codeLength - messageLength)
			{
				locator[0, i] = -1;
				locator[1, i] = 0;
				i++;
			}
			degree[0] = 0;
			degree[1] = 0;
			stepOffset[0] = -1;
			stepOffset[1] = 0;
			int step = 0;
			// Each step carries the locator forward on a zero discrepancy, or else combines it
			// with the earlier nonzero-discrepancy row that has the largest step minus degree. It
			// stops after 2 × capacity steps or once the degree exceeds capacity.
			do
			{
				step++;
				if (discrepancy[step] == -1)
				{
					degree[step + 1] = degree[step];
					for (i = 0; i <= degree[step]; i++)
					{
						locator[step + 1, i] = locator[step, i];
						locator[step, i] = (int)logTable[locator[step, i]];
					}
				}
				else
				{
					int previous = step - 1;
					while (discrepancy[previous] == -1 && previous > 0)
					{
						previous--;
					}
					if (previous > 0)
					{
						int candidate = previous;
						do
						{
							candidate--;
							if (discrepancy[candidate] != -1 && stepOffset[previous] < stepOffset[candidate])
							{
								previous = candidate;
							}
						}
						while (candidate > 0);
					}
					degree[step + 1] = ((degree[step] > degree[previous] + step - previous) ? degree[step] : (degree[previous] + step - previous));
					for (i = 0; (uint)i < codeLength - messageLength; i++)
					{
						locator[step + 1, i] = 0;
					}
					for (i = 0; i <= degree[previous]; i++)
					{
						if (locator[previous, i] != -1)
						{
							locator[step + 1, i + step - previous] = (int)expTable[(discrepancy[step] + codeLength - discrepancy[previous] + locator[previous, i]) % codeLength];
						}
					}
					for (i = 0; i <= degree[step]; i++)
					{
						locator[step + 1, i] ^= locator[step, i];
						locator[step, i] = (int)logTable[locator[step, i]];
					}
				}
				stepOffset[step + 1] = step - degree[step + 1];
				if (step < codeLength - messageLength)
				{
					discrepancy[step + 1] = ((syndromes[step + 1] != -1) ? ((int)expTable[syndromes[step + 1]]) : 0);
					for (i = 1; i <= degree[step + 1]; i++)
					{
						if (syndromes[step + 1 - i] != -1 && locator[step + 1, i] != 0)
						{
							discrepancy[step + 1] ^= (int)expTable[(syndromes[step + 1 - i] + logTable[locator[step + 1, i]]) % codeLength];
						}
					}
					discrepancy[step + 1] = (int)logTable[discrepancy[step + 1]];
					continue;
				}
				break;
			}
			while (degree[step + 1] <= errorCapacity);
			step++;
			// A degree above capacity means too many errors to fix, and the block is returned as
			// received.
			if (degree[step] <= errorCapacity)
			{
				for (i = 0; i <= degree[step]; i++)
				{
					locator[step, i] = (int)logTable[locator[step, i]];
				}
				for (i = 1; i <= degree[step]; i++)
				{
					register[i] = locator[step, i];
				}
				int rootCount = 0;
				// register[k] starts as the log of coefficient k and gains k on each pass, so pass
				// i evaluates the locator at alpha^i. A zero sum marks an error at codeLength - i.
				for (i = 1; i <= codeLength; i++)
				{
					int sum = 1;
					for (int k = 1; k <= degree[step]; k++)
					{
						if (register[k] != -1)
						{
							register[k] = (int)((register[k] + k) % codeLength);
							sum ^= (int)expTable[register[k]];
						}
					}
					if (sum == 0)
					{
						roots[rootCount] = i;
						locations[rootCount] = (int)codeLength - i;
						rootCount++;
					}
				}
				// Errors are fixed only when the root count equals the locator degree; otherwise
				// the block is returned uncorrected.
				if (rootCount == degree[step])
				{
					for (i = 1; i <= degree[step]; i++)
					{
						if (syndromes[i] != -1 && locator[step, i] != -1)
						{
							evaluator[i] = (int)(expTable[syndromes[i]] ^ expTable[locator[step, i]]);
						}
						else if (syndromes[i] != -1 && locator[step, i] == -1)
						{
							evaluator[i] = (int)expTable[syndromes[i]];
						}
						else if (syndromes[i] == -1 && locator[step, i] != -1)
						{
							evaluator[i] = (int)expTable[locator[step, i]];
						}
						else
						{
							evaluator[i] = 0;
						}
						for (int j = 1; j < i; j++)
						{
							if (syndromes[j] != -1 && locator[step, i - j] != -1)
							{
								evaluator[i] ^= (int)expTable[(locator[step, i - j] + syndromes[j]) % codeLength];
							}
						}
						evaluator[i] = (int)logTable[evaluator[i]];
					}
					for (i = 0; (uint)i < codeLength; i++)
					{
						errors[i] = 0;
						if (received[i] != uint.MaxValue)
						{
							received[i] = (byte)expTable[(int)received[i]];
						}
						else
						{
							received[i] = 0u;
						}
					}
					// For each error, the evaluator at the root gives the numerator and the other
					// locator factors give the denominator. Their quotient is XORed into that
					// byte.
					for (i = 0; i < degree[step]; i++)
					{
						errors[locations[i]] = 1;
						for (int j = 1; j <= degree[step]; j++)
						{
							if (evaluator[j] != -1)
							{
								errors[locations[i]] ^= (int)expTable[(evaluator[j] + j * roots[i]) % codeLength];
							}
						}
						if (errors[locations[i]] != 0)
						{
							errors[locations[i]] = (int)logTable[errors[locations[i]]];
							int denominator = 0;
							for (int j = 0; j < degree[step]; j++)
							{
								if (j != i)
								{
									denominator += (int)logTable[1 ^ (int)expTable[(locations[j] + roots[i]) % codeLength]];
								}
							}
							denominator %= (int)codeLength;
							errors[locations[i]] = (int)expTable[(errors[locations[i]] - denominator + codeLength) % codeLength];
							received[locations[i]] ^= (byte)errors[locations[i]];
						}
					}
				}
				else
				{
					for (i = 0; (uint)i < codeLength; i++)
					{
						if (received[i] != uint.MaxValue)
						{
							received[i] = (byte)expTable[(int)received[i]];
						}
						else
						{
							received[i] = 0u;
						}
					}
				}
			}
			else
			{
				for (i = 0; (uint)i < codeLength; i++)
				{
					if (received[i] != uint.MaxValue)
					{
						received[i] = (byte)expTable[(int)received[i]];
					}
					else
					{
						received[i] = 0u;
					}
				}
			}
		}
		else
		{
			for (i = 0; (uint)i < codeLength; i++)
			{
				if (received[i] != uint.MaxValue)
				{
					received[i] = (byte)expTable[(int)received[i]];
				}
				else
				{
					received[i] = 0u;
				}
			}
		}
		for (i = 0; (uint)i < codeLength; i++)
		{
			data[i] = (byte)received[i];
		}
	}

	/// <summary>
	/// Entries below symbolBits are single bits, and expTable[symbolBits] XORs 1 &lt;&lt; i for
	/// each nonzero polynomial bit. Each later entry doubles the previous one, reducing by that
	/// entry when the top bit falls off. Log 0 becomes uint.MaxValue.
	/// </summary>
	private void GenerateTables()
	{
		uint mask = 1u;
		expTable[symbolBits] = 0u;
		for (uint i = 0u; i < symbolBits; i++)
		{
			expTable[i] = mask;
			logTable[mask] = i;
			if (polynomial[i] != 0)
			{
				expTable[symbolBits] ^= mask;
			}
			mask <<= 1;
		}
		logTable[expTable[symbolBits]] = symbolBits;
		mask >>= 1;
		for (uint i = symbolBits + 1; i < codeLength; i++)
		{
			uint previous = expTable[i - 1];
			uint value;
			if (previous >= mask)
			{
				value = (expTable[symbolBits] ^ ((previous ^ mask) << 1));
				expTable[i] = value;
			}
			else
			{
				value = previous << 1;
				expTable[i] = value;
			}
			logTable[value] = i;
		}
		logTable[0] = uint.MaxValue;
	}

	/// <summary>
	/// Multiplies (x + alpha) by (x + alpha^i) for i = 2 to codeLength - messageLength. It updates
	/// from the top down so each coefficient reads the old lower term, then stores every
	/// coefficient as its log.
	/// </summary>
	private void GenerateGeneratorPolynomial()
	{
		generator[0] = 2u;
		generator[1] = 1u;
		for (uint i = 2u; i <= codeLength - messageLength; i++)
		{
			generator[i] = 1u;
			for (uint j = i - 1; j > 0; j--)
			{
				if (generator[j] != 0)
				{
					generator[j] = generator[j - 1] ^ expTable[(logTable[generator[j]] + i) % codeLength];
				}
				else
				{
					generator[j] = generator[j - 1];
				}
			}
			generator[0] = expTable[(logTable[generator[0]] + i) % codeLength];
		}
		for (uint k = 0u; k <= codeLength - messageLength; k++)
		{
			generator[k] = logTable[generator[k]];
		}
	}
}
