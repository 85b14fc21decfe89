/*
 * A PointerSatReader variant whose ReadString reads a length token, optionally prefixed with '@',
 * then reads that many characters. CreateReader returns this same type, so the readers it creates
 * keep the behaviour.
 */
using System;

namespace QUAVIRA.Cad.Model.Acis;

internal class AcisIdReference : PointerSatReader
{
	public const char ReferencePrefix = '@';

	internal AcisIdReference(IEntityReader reader, ISubEntityRegistry tokenParser, int tokenIndex, TextSatReader.Tokenizer settings)
		: base(reader, tokenParser, tokenIndex, settings)
	{
	}

	protected override SatReaderBase CreateReader(IEntityReader reader, ISubEntityRegistry tokenParser, int tokenIndex, TextSatReader.Tokenizer settings)
	{
		return new AcisIdReference(reader, tokenParser, tokenIndex, settings);
	}

	public override string ReadString()
	{
		try
		{
			string text = ReadToken();
			// "@12" and "12" both lead to reading twelve characters.
			if (text[0] == '@')
			{
				text = text.Substring(1);
			}
			return ReadChars(Convert.ToInt32(text));
		}
		catch (FormatException ex)
		{
			throw new SatFormatException(StringLookup.GetString(41862), ex);
		}
	}
}
