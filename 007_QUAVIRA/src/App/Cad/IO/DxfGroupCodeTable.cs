/*
 * Maps every numeric DXF group code to the type of its value and to the handlers that turn that
 * value into text, back from text, and into or out of the binary form. The static constructor
 * expands the rows of groupCodeRanges into one GroupCodeEntry per code in the entries array,
 * taking each row's handlers from valueTypeHandlers. The lookup methods index entries by code and
 * pass the string, object or binary stream through the chosen delegate. Codes in 0..MaxGroupCode
 * that no range covers, such as 80..89, keep a null entry and count as invalid. Each method except
 * TryGetValueType indexes the array directly, so callers must keep codes inside 0..MaxGroupCode.
 */
using System;
using System.IO;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model;

namespace QUAVIRA.Cad.IO;

/// <summary>
/// Deals with converting between group code and group values.
/// </summary>
internal sealed class DxfGroupCodeTable
{
    #region Public Methods

    /// <summary>
    /// Get the DXF version required to use the group code.
    /// </summary>
    /// <param name="group_code">
    /// Group code to get DXF version of.
    /// </param>
    /// <returns>
    /// Required DXF version, or <see cref="DxfVersion.Unknown"/> if group
    /// code is invalid/not supported.
    /// </returns>
    internal static DxfVersion GetDxfVersion(int group_code)
    {
        // A null slot is a code inside the table's bounds that no range row covers; for example,
        // 80 returns Unknown, while 70 returns the version its row gives.
        GroupCodeEntry info = entries[group_code];
        if (info == null)
        {
            return DxfVersion.Unknown;
        }
        return info.Version;
    }

    /// <summary>
    /// Get the group value type for group code.
    /// </summary>
    /// <param name="group_code">
    /// Group code to get group value type for.
    /// </param>
    /// <param name="group_value_type">
    /// Group value type, or invalid group value type if group code is not
    /// valid.
    /// </param>
    /// <returns>
    /// <c>true</c> if group code was valid, <c>false</c> otherwise.
    /// </returns>
    internal static bool TryGetValueType(int group_code, out GroupValueType
        group_value_type)
    {
        bool is_valid_group_code = false;
        // This is the only lookup here that checks the bounds first, so a negative code or one
        // above MaxGroupCode gives false with GroupValueType.None instead of throwing.
        if (group_code >= 0 && group_code < entries.Length)
        {
            GroupCodeEntry info = entries[group_code];
            if (info != null)
            {
                group_value_type = info.ValueType;
                is_valid_group_code = true;
            }
            else
            {
                group_value_type = GroupValueType.None;
            }
        }
        else
        {
            group_value_type = GroupValueType.None;
        }
        return is_valid_group_code;
    }

    /// <summary>
    /// Get group value type associated with group code.
    /// </summary>
    /// <param name="group_code">
    /// Group code to get group value type of.
    /// </param>
    internal static GroupValueType GetValueType(int group_code)
    {
        // Unlike TryGetValueType, a gap in the table here raises ArgumentException, with the code
        // built into the message between two lookup strings.
        GroupCodeEntry info = entries[group_code];
        if (info == null)
        {
            throw new ArgumentException(StringLookup.GetString(98652) +
                group_code.ToString() + StringLookup.GetString(98637));
        }
        return info.ValueType;
    }

    /// <summary>
    /// Get the reference type corresponding to the specified group code.
    /// </summary>
    /// <param name="group_code">
    /// Group code to fetch reference type for.
    /// </param>
    /// <returns>
    /// Reference type corrsponding to specified group code.
    /// </returns>
    internal static ReferenceType GetReferenceType(int group_code)
    {
        // An unknown code already throws inside GetValueType, before the switch runs.
        GroupValueType group_value_type = GetValueType(group_code);
        ReferenceType reference_type;
        // Only the four handle types that are listed name a reference kind; codes 330..369 and
        // 5006 map here. For example, 345 is in the HardPointer row, so it gives
        // HardPointerReference. Any other valid code, such as 5, throws.
        switch (group_value_type)
        {
            case GroupValueType.SoftOwner:
                reference_type = ReferenceType.SoftOwnershipReference;
                break;
            case GroupValueType.SoftPointer:
                reference_type = ReferenceType.SoftPointerReference;
                break;
            case GroupValueType.HardOwner:
                reference_type = ReferenceType.HardOwnershipReference;
                break;
            case GroupValueType.HardPointer:
                reference_type = ReferenceType.HardPointerReference;
                break;
            default:
                throw new Exception(StringLookup.GetString(98635) + group_code +
                    StringLookup.GetString(98619));
        }
        return reference_type;
    }

    /// <summary>
    /// Returns the group code to use to archive a reference.
    /// </summary>
    /// <param name="group_code">
    /// Group code.
    /// </param>
    /// <param name="reference_type">
    /// Reference type
    /// </param>
    /// <returns>
    /// Group code to use for reference that has specified reference type.
    /// </returns>
    internal static int AdjustGroupCodeForReference(int group_code, ReferenceType reference_type)
    {
        // The offsets match the table's reference blocks: from base 330, a soft pointer stays at
        // 330, a hard pointer becomes 340, a soft owner 350 and a hard owner 360. Each of these
        // codes then reads back as the same kind through GetReferenceType.
        int result = group_code;
        // A reference type that the switch does not list leaves the code unchanged.
        switch (reference_type)
        {
            case ReferenceType.HardPointerReference:
                result += 10;
                break;
            case ReferenceType.SoftOwnershipReference:
                result += 20;
                break;
            case ReferenceType.HardOwnershipReference:
                result += 30;
                break;
            case ReferenceType.SoftPointerReference:
                result += 0;
                break;
        }
        return result;
    }

    /// <summary>
    /// Parses a string as a value.
    /// </summary>
    /// <param name="dxf_reader">
    /// Dxf reader to use.
    /// </param>
    /// <param name="group_code">
    /// Group code to parse value of.
    /// </param>
    /// <param name="value">
    /// String value to parse.
    /// </param>
    /// <returns>
    /// Parsed value.
    /// </returns>
    internal static object ParseGroupValue(DxfReader dxf_reader, int group_code,
        string value)
    {
        // Converts one text value using the primary parser of the entry for the code, so the boxed
        // result takes that entry's value type.
        GroupCodeEntry info = entries[group_code];
        if (info == null)
        {
            // The reader decides whether a code with no entry is fatal. Otherwise a warning goes
            // into its message list, and the raw text comes back unconverted.
            if (dxf_reader.ThrowExceptionOnInvalidGroupCode)
            {
                throw new ArgumentException(StringLookup.GetString(98577) +
                    group_code.ToString() + StringLookup.GetString(98562));
            }
            else
            {
                // The message carries the bad code, and a named parameter records the tokenizer's
                // position, so the warning can point to its place in the input.
                DxfMessage message = new DxfMessage(
                    DxfStatus.InvalidGroupCode, Severity.Warning,
                    StringLookup.GetString(98560), group_code);
                message.Parameters.Add(StringLookup.GetString(99062),
                    dxf_reader.Tokenizer.Location);
                dxf_reader.Messages.Add(message);
                // Returning the unparsed string lets reading go on; callers must allow a string
                // where the type would have given another object.
                return value;
            }
        }
        // Every entry built by the static constructor has a parser, so the null branch only
        // matters for entries made some other way.
        ParseValueHandler parser = info.Parser;
        return parser == null ? value : parser(dxf_reader, value);
    }

    /// <summary>
    /// Parses a string as a value.
    /// </summary>
    /// <param name="dxf_reader">
    /// Dxf reader to use.
    /// </param>
    /// <param name="group_code">
    /// Group code to parse value of.
    /// </param>
    /// <param name="value">
    /// String value to parse.
    /// </param>
    /// <returns>
    /// Parsed value.
    /// </returns>
    internal static object ParseGroupValueFallback(DxfReader dxf_reader, int group_code,
        string value)
    {
        // Same flow as ParseGroupValue, but it uses the alternate parser. For the four reference
        // types that parser is TryParseHandle, so text that is not a handle gives null instead of
        // an exception.
        GroupCodeEntry info = entries[group_code];
        if (info == null)
        {
            if (dxf_reader.ThrowExceptionOnInvalidGroupCode)
            {
                throw new ArgumentException(StringLookup.GetString(99069) +
                    group_code.ToString() + StringLookup.GetString(99054));
            }
            else
            {
                DxfMessage message = new DxfMessage(
                    DxfStatus.InvalidGroupCode, Severity.Warning,
                    StringLookup.GetString(99052), group_code);
                message.Parameters.Add(StringLookup.GetString(99026),
                    dxf_reader.Tokenizer.Location);
                dxf_reader.Messages.Add(message);
                return value;
            }
        }
        // For every type except the four reference types, the alternate parser is the same method
        // as the primary one, so the result equals ParseGroupValue's.
        ParseValueHandler parser = info.AlternateParser;
        return parser == null ? value : parser(dxf_reader, value);
    }

    /// <summary>
    /// Stringifies a value.
    /// </summary>
    /// <param name="group_code">
    /// Group code to stringify value for.
    /// </param>
    /// <param name="value">
    /// Value to stringify.
    /// </param>
    /// <returns>
    /// Stringified value.
    /// </returns>
    internal static string FormatValue(int group_code, object value)
    {
        // A null value formats to null rather than to an empty string, and the entry is not looked
        // up at all in that case.
        string result = null;
        if (value != null)
        {
            // A code with no entry makes entries[group_code] null, so this dereference throws;
            // only codes from the table can be formatted.
            FormatValueHandler stringifyHelper = entries[group_code].Formatter;
            if (stringifyHelper == null)
            {
                result = value.ToString();
            }
            else
            {
                result = stringifyHelper(value);
            }
        }
        return result;
    }

    /// <summary>
    /// Reads the dxf binary representation of a value.
    /// </summary>
    /// <param name="group_code">
    /// Group code to parse value for.
    /// </param>
    /// <param name="reader">
    /// Reader to parse data from.
    /// </param>
    /// <returns>
    /// Binary value read.
    /// </returns>
    internal static object ReadBinaryValue(int group_code, BinaryGroupReader reader)
    {
        // The static constructor does not check the reader slot, so the null check here is the
        // only guard. A code with no entry fails earlier, when its null entry is dereferenced.
        ReadValueHandler binaryReader = entries[group_code].Reader;
        if (binaryReader == null)
        {
            throw new Exception(StringLookup.GetString(99033) + group_code.ToString());
        }
        return binaryReader(reader);
    }

    /// <summary>
    /// Writes the dxf binary representation of a value.
    /// </summary>
    /// <param name="group_code">
    /// Group code to write value for.
    /// </param>
    /// <param name="value">
    /// Value to write.
    /// </param>
    /// <param name="writer">
    /// Writer to write data to.
    /// </param>
    internal static void WriteBinaryValue(int group_code, object value, BinaryGroupWriter writer)
    {
        // Same guard as ReadBinaryValue, but for the writer slot; the value must already be boxed
        // as the type that the code's writer unboxes.
        WriteValueHandler binaryWriter = entries[group_code].Writer;
        if (binaryWriter == null)
        {
            throw new Exception(StringLookup.GetString(98977) + group_code.ToString());
        }
        binaryWriter(value, writer);
    }

    #endregion Public Methods

    #region Private Parsers Methods

    /// <summary>
    /// Runs four string replacements in a fixed order, each pair taken from the lookup table.
    /// FormatString applies its own four pairs, so changing the order here can change the output
    /// when one replacement creates text that a later one matches.
    /// </summary>
    private static object ParseString(DxfReader dxf_reader, string text)
    {
        return text.Replace(StringLookup.GetString(98952), StringLookup.GetString(98933))
            .Replace(StringLookup.GetString(98931), StringLookup.GetString(98928))
            .Replace(StringLookup.GetString(98942), StringLookup.GetString(98939))
            .Replace(StringLookup.GetString(98937), StringLookup.GetString(98918));
    }

    /// <summary>
    /// Reads a hex text of digit pairs into bytes, for example "0AFF" gives {0x0A, 0xFF}. A null
    /// text gives an empty array, and the text is expected to hold an even number of hex digits.
    /// </summary>
    private static object ParseByteArray(DxfReader dxf_reader, string text)
    {
        if (text == null)
        {
            return new byte[0];
        }
        // Two characters per byte, so the length is halved by shifting right; the byte index below
        // is i >> 1 for the same reason.
        byte[] bytes = new byte[text.Length >> 1];
        // Each step takes two characters, from position i, and parses them as one hex byte.
        for (int i = 0; i < text.Length; i += 2)
        {
            bytes[i >> 1] = byte.Parse(text.Substring(i, 2),
                System.Globalization.NumberStyles.HexNumber);
        }
        return bytes;
    }

    /// <summary>
    /// Tries the invariant format first, then the alternate separator set, and only falls back to
    /// manual clean-up when both fail. Any result that still cannot be read ends in a
    /// FormatException that names the tokenizer location.
    /// </summary>
    private static object ParseDouble(DxfReader dxf_reader, string text)
    {
        double d;
        // The second TryParse only runs if the first fails, and it overwrites d only when it
        // succeeds.
        if (!double.TryParse(text, System.Globalization.NumberStyles.Float, invariantFormat,
                out d) && !double.TryParse(text, System.Globalization.NumberStyles.Float,
                alternateFormat, out d))
        {
            // Two lookup prefixes are checked before any clean-up and map straight to positive or
            // negative infinity, whatever text follows them.
            if (text.StartsWith(StringLookup.GetString(98916)))
            {
                return double.PositiveInfinity;
            }
            if (text.StartsWith(StringLookup.GetString(98925)))
            {
                return double.NegativeInfinity;
            }
            // The first loop skips leading whitespace until it reaches a digit or a character from
            // a lookup set. Any other character that is not whitespace before that point is
            // rejected at once.
            StringBuilder cleansed = new StringBuilder(text.Length);
            int i;
            // i is declared outside the loop so the second loop can resume at the first character
            // the first loop accepted.
            for (i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (char.IsDigit(text[i]) ||
                    StringLookup.GetString(98901).IndexOf(c) >= 0)
                {
                    break;
                }
                if (!char.IsWhiteSpace(c))
                {
                    throw new FormatException(StringLookup.GetString(98897) + dxf_reader.Tokenizer.Location);
                }
            }
            // Copies digits and characters from the second lookup set, drops whitespace between
            // them and stops at the first other character, so trailing text is ignored.
            for (; i < text.Length; i++)
            {
                char c = text[i];
                if (char.IsDigit(c) || StringLookup.GetString(98888).IndexOf(c) >= 0)
                {
                    cleansed.Append(c);
                }
                else if (!char.IsWhiteSpace(c))
                {
                    break;
                }
            }
            // If the cleaned text still cannot be parsed, the parser's exception is replaced by a
            // FormatException, so callers see one exception type on failure.
            try
            {
                d = double.Parse(cleansed.ToString(),
                    System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                throw new FormatException(StringLookup.GetString(98897) + dxf_reader.Tokenizer.Location);
            }
        }
        return d;
    }

    /// <summary>
    /// Parses an integer and returns true only for exactly 1, so 0, 2 and -1 all become false.
    /// </summary>
    private static object ParseBool(DxfReader dxf_reader, string text)
    {
        int value = 0;
        // An integer string is the normal form; anything else goes through the fallbacks below.
        if (!int.TryParse(text, System.Globalization.NumberStyles.Integer, invariantFormat,
                out value))
        {
            double d;
            // A floating-point text is accepted but logged as an error; the cast truncates toward
            // zero, so "1.7" gives 1 and so true, while "0.9" gives 0 and so false.
            if (double.TryParse(text, System.Globalization.NumberStyles.Float, invariantFormat,
                    out d))
            {
                DxfMessage message = new DxfMessage(
                    DxfStatus.ParseIntegralTypeErrorButCouldRoundFromFloatingPoint,
                    Severity.Error, StringLookup.GetString(98866),
                    dxf_reader.Tokenizer.Location);
                message.Parameters.Add(StringLookup.GetString(98873), text);
                dxf_reader.Messages.Add(message);
                // The message has already been added when the truncated value is taken, so callers
                // get both a value and an error entry for this text.
                value = (int)d;
            }
            else
            {
                dxf_reader.Messages.Add(new DxfMessage(DxfStatus.ParseInt32Error,
                    Severity.Error,
                    StringLookup.GetString(98866),
                    dxf_reader.Tokenizer.Location));
                throw new FormatException(StringLookup.GetString(98851) + dxf_reader.Tokenizer.Location);
            }
        }
        // The integer is compared, not tested for nonzero, so only 1 maps to true.
        return value == 1;
    }

    /// <summary>
    /// Accepts 0..255 directly and also -128..-1, which wrap to their unsigned bit pattern: "-1"
    /// gives 255 and "-128" gives 128. Any other text throws.
    /// </summary>
    private static object ParseByte(DxfReader dxf_reader, string text)
    {
        byte value;
        if (!byte.TryParse(text, System.Globalization.NumberStyles.Integer, invariantFormat,
                out value))
        {
            sbyte signedValue;
            // Only reached when the unsigned parse failed, so negative signed values in range are
            // reinterpreted instead of rejected.
            if (sbyte.TryParse(text, System.Globalization.NumberStyles.Integer, invariantFormat,
                    out signedValue))
            {
                value = (byte)signedValue;
            }
            else
            {
                throw new FormatException(StringLookup.GetString(98843) + dxf_reader.Tokenizer.Location);
            }
        }
        return value;
    }

    /// <summary>
    /// Values of this type are boxed as short, not ushort, and FormatUInt16, WriteUInt16 and
    /// ReadUInt16 all follow the same convention. For example, "65535" parses as ushort 65535 and
    /// is returned as short -1, which FormatUInt16 turns back into "65535".
    /// </summary>
    private static object ParseUInt16(DxfReader dxf_reader, string text)
    {
        ushort value;
        // Fallback order is unsigned, then signed, then floating point, so negative integers such
        // as "-5" still succeed through the short parse.
        if (!ushort.TryParse(text, System.Globalization.NumberStyles.Integer, invariantFormat,
                out value))
        {
            short signedValue;
            // A failed TryParse sets its out value to 0, so value stays 0 on every path below that
            // does not assign it.
            if (!short.TryParse(text, System.Globalization.NumberStyles.Integer, invariantFormat,
                    out signedValue))
            {
                double floatingPointValue;
                bool parsedAsFloatingPointValue;
                // A floating-point text in the combined range -32768..65535 is truncated, for
                // example "12.9" gives 12. The value is kept, and an error message is logged.
                if ((parsedAsFloatingPointValue = double.TryParse(text,
                       System.Globalization.NumberStyles.Float, invariantFormat,
                       out floatingPointValue)) &&
                    floatingPointValue >= short.MinValue &&
                    floatingPointValue <= ushort.MaxValue)
                {
                    // The double is cast to int before ushort, so a negative such as -5.7 becomes
                    // -5 and then its 16-bit pattern 65531.
                    value = (ushort)(int)floatingPointValue;
                    dxf_reader.Messages.Add(new DxfMessage(
                        DxfStatus.ParseIntegralTypeErrorButCouldRoundFromFloatingPoint,
                        Severity.Error, StringLookup.GetString(99316),
                        dxf_reader.Tokenizer.Location));
                }
                else
                {
                    dxf_reader.Messages.Add(new DxfMessage(DxfStatus.ParseUInt16Error,
                        Severity.Error, StringLookup.GetString(99316), dxf_reader.Tokenizer.Location));
                    // A text that parses as floating point but falls outside the range logs an
                    // error and returns 0. Only text that is not a number at all throws.
                    if (!parsedAsFloatingPointValue)
                    {
                        throw new FormatException(StringLookup.GetString(99323) + dxf_reader.Tokenizer.Location);
                    }
                }
            }
            else
            {
                // A negative short keeps its bit pattern: -1 becomes 65535.
                value = (ushort)signedValue;
            }
        }
        // Reinterprets the unsigned value as short for boxing, so 40000 is stored as -25536.
        return (short)value;
    }

    /// <summary>
    /// Mirrors ParseUInt16 with the signed parse tried first. For example "40000" fails as short,
    /// succeeds as ushort and is returned as -25536.
    /// </summary>
    private static object ParseInt16(DxfReader dxf_reader, string text)
    {
        short value;
        if (!short.TryParse(text, System.Globalization.NumberStyles.Integer, invariantFormat,
                out value))
        {
            ushort unsignedValue;
            // A failed short.TryParse has already set value to 0, which is what an out-of-range
            // floating-point text returns below.
            if (!ushort.TryParse(text, System.Globalization.NumberStyles.Integer, invariantFormat,
                    out unsignedValue))
            {
                double floatingPointValue;
                bool parsedAsFloatingPointValue;
                // The accepted floating-point range, -32768..65535, is the same as in ParseUInt16,
                // so values above 32767 wrap negative after the casts.
                if ((parsedAsFloatingPointValue = double.TryParse(text,
                       System.Globalization.NumberStyles.Float, invariantFormat,
                       out floatingPointValue)) &&
                    floatingPointValue >= short.MinValue &&
                    floatingPointValue <= ushort.MaxValue)
                {
                    value = (short)(int)floatingPointValue;
                    dxf_reader.Messages.Add(new DxfMessage(
                        DxfStatus.ParseIntegralTypeErrorButCouldRoundFromFloatingPoint,
                        Severity.Error, StringLookup.GetString(99282),
                        dxf_reader.Tokenizer.Location));
                }
                else
                {
                    dxf_reader.Messages.Add(new DxfMessage(DxfStatus.ParseInt16Error,
                        Severity.Error, StringLookup.GetString(99282), dxf_reader.Tokenizer.Location));
                    if (!parsedAsFloatingPointValue)
                    {
                        throw new FormatException(StringLookup.GetString(99289) + dxf_reader.Tokenizer.Location);
                    }
                }
            }
            else
            {
                // Wraps unsigned text into the signed range, keeping the 16 bits unchanged.
                value = (short)unsignedValue;
            }
        }
        return value;
    }

    /// <summary>
    /// An integer text is used directly. A floating-point text within the int range is truncated,
    /// for example "3.9" gives 3, and an error message is logged.
    /// </summary>
    private static object ParseInt32(DxfReader dxf_reader, string text)
    {
        int value;
        if (!int.TryParse(text, System.Globalization.NumberStyles.Integer, invariantFormat,
                out value))
        {
            double floatingPointValue;
            bool parsedAsFloatingPointValue;
            // The bounds check keeps the int cast from going out of range. For example "1e20"
            // parses as a double but fails the check, so an error is logged and 0 is returned.
            if ((parsedAsFloatingPointValue = double.TryParse(text,
                    System.Globalization.NumberStyles.Float, invariantFormat,
                    out floatingPointValue)) &&
                floatingPointValue >= int.MinValue &&
                floatingPointValue <= int.MaxValue)
            {
                value = (int)floatingPointValue;
                dxf_reader.Messages.Add(new DxfMessage(
                    DxfStatus.ParseIntegralTypeErrorButCouldRoundFromFloatingPoint,
                    Severity.Error, StringLookup.GetString(99249),
                    dxf_reader.Tokenizer.Location));
            }
            else
            {
                dxf_reader.Messages.Add(new DxfMessage(DxfStatus.ParseInt32Error,
                    Severity.Error, StringLookup.GetString(99249), dxf_reader.Tokenizer.Location));
                // Only text that is not numeric at all throws; numeric text outside the range
                // returns the 0 that the failed int.TryParse left behind.
                if (!parsedAsFloatingPointValue)
                {
                    throw new FormatException(StringLookup.GetString(99256) + dxf_reader.Tokenizer.Location);
                }
            }
        }
        return value;
    }

    /// <summary>
    /// Unlike the narrower integer parsers, there is no floating-point fallback, so "1.5" throws at
    /// once.
    /// </summary>
    private static object ParseInt64(DxfReader dxf_reader, string text)
    {
        long value;
        if (!long.TryParse(text, System.Globalization.NumberStyles.Integer, invariantFormat,
                out value))
        {
            throw new FormatException(StringLookup.GetString(99216) + dxf_reader.Tokenizer.Location);
        }
        return value;
    }

    /// <summary>
    /// Null or empty text gives handle 0. Any other text must be hex, and the hex parse throws if
    /// it is not.
    /// </summary>
    internal static object ParseHandle(DxfReader dxf_reader, string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return 0UL;
        }
        else
        {
            return ulong.Parse(text, System.Globalization.NumberStyles.HexNumber,
                invariantFormat);
        }
    }

    /// <summary>
    /// Returns a boxed ulong or null, never throwing for bad text; null and empty text also give
    /// null here, unlike ParseHandle.
    /// </summary>
    internal static object TryParseHandle(DxfReader dxf_reader, string text)
    {
        ulong value;
        if (!ulong.TryParse(text, System.Globalization.NumberStyles.HexNumber,
                invariantFormat, out value))
        {
            return null;
        }
        return value;
    }

    #endregion Private Parsers Methods

    #region Private Stringifier Methods

    /// <summary>
    /// Applies four lookup replacement pairs to the string, using a set separate from
    /// ParseString's. The value must be a string, or the cast throws.
    /// </summary>
    private static string FormatString(object value)
    {
        return ((string)value).Replace(StringLookup.GetString(99208), StringLookup.GetString(99190))
            .Replace(StringLookup.GetString(99187), StringLookup.GetString(99185))
            .Replace(StringLookup.GetString(99198), StringLookup.GetString(99196))
            .Replace(StringLookup.GetString(99193), StringLookup.GetString(99175));
    }

    /// <summary>
    /// Appends each byte formatted with one lookup format string, in array order.
    /// </summary>
    private static string FormatByteArray(object value)
    {
        byte[] bytes = (byte[])value;
        // Capacity is set to twice the byte count, the size of a pair of characters per byte.
        StringBuilder builder = new StringBuilder(bytes.Length << 1);
        for (int i = 0; i < bytes.Length; i++)
        {
            builder.Append(bytes[i].ToString(StringLookup.GetString(99172)));
        }
        return builder.ToString();
    }

    /// <summary>
    /// Infinities are checked first and map to lookup strings. All other values, including NaN, go
    /// through a lookup format string with the invariant format.
    /// </summary>
    private static string FormatDouble(object value)
    {
        double doubleValue = (double)value;
        if (double.IsNegativeInfinity(doubleValue))
        {
            return StringLookup.GetString(99169);
        }
        if (double.IsPositiveInfinity(doubleValue))
        {
            return StringLookup.GetString(99178);
        }
        return doubleValue.ToString(StringLookup.GetString(99156), invariantFormat);
    }

    internal static string FormatByte(object value)
    {
        return ((byte)value).ToString(invariantFormat);
    }

    internal static string FormatInt16(object value)
    {
        return ((short)value).ToString(invariantFormat);
    }

    /// <summary>
    /// Unboxes the value as short, the form ParseUInt16 returns, then reinterprets it as ushort, so
    /// -1 prints as "65535".
    /// </summary>
    internal static string FormatUInt16(object value)
    {
        return ((ushort)(short)value).ToString(invariantFormat);
    }

    private static string FormatInt32(object value)
    {
        return ((int)value).ToString(invariantFormat);
    }

    private static string FormatInt64(object value)
    {
        return ((long)value).ToString(invariantFormat);
    }

    /// <summary>
    /// Used for every handle and reference type and for HandleAsString, so the value must be a
    /// boxed ulong.
    /// </summary>
    internal static string FormatHandle(object value)
    {
        return ((ulong)value).ToString(StringLookup.GetString(99154), invariantFormat);
    }

    /// <summary>
    /// Maps true and false to two lookup strings.
    /// </summary>
    private static string FormatBool(object value)
    {
        return (bool)value ? StringLookup.GetString(99166) : StringLookup.GetString(99152);
    }

    #endregion Private Stringifier Methods

    #region Private Binary Readers

    /// <summary>
    /// Reads bytes until a zero byte and collects them in the reader's shared buffer, then decodes
    /// them with the reader's encoding. The zero terminator itself is consumed but never stored.
    /// </summary>
    private static object ReadString(BinaryGroupReader reader)
    {
        try
        {
            // Reaching the end of the stream before a terminator gives null instead of a string.
            for (byte b = reader.Reader.ReadByte(); b != 0; b = reader.Reader.ReadByte())
            {
                reader.Buffer.WriteByte(b);
            }
        }
        catch (EndOfStreamException)
        {
            return null;
        }
        // Only the first Length bytes of the buffer are decoded, since the buffer's backing array
        // can be longer than the data written to it.
        string value = reader.Encoding.GetString(reader.Buffer.GetBuffer(), 0,
            (int)reader.Buffer.Length);
        // Resetting length and position empties the shared buffer, so the next string or handle
        // read starts clean; without this, it would append to this value.
        reader.Buffer.SetLength(0);
        reader.Buffer.Position = 0;
        return value;
    }

    /// <summary>
    /// Reads a one-byte count, then that many bytes, so a stored array holds at most 255 bytes; the
    /// layout matches WriteByteArray.
    /// </summary>
    private static object ReadByteArray(BinaryGroupReader reader)
    {
        byte[] value = null;
        try
        {
            // End of stream while reading the count or the data gives null.
            byte count = reader.Reader.ReadByte();
            value = reader.Reader.ReadBytes(count);
        }
        catch (EndOfStreamException)
        {
            return null;
        }
        return value;
    }

    private static object ReadDouble(BinaryGroupReader reader)
    {
        return reader.Reader.ReadDouble();
    }

    /// <summary>
    /// A byte value is stored in binary as a 16-bit integer, matching WriteByte, and only its low 8
    /// bits are kept.
    /// </summary>
    private static object ReadByte(BinaryGroupReader reader)
    {
        return (byte)reader.Reader.ReadInt16();
    }

    private static object ReadInt16(BinaryGroupReader reader)
    {
        return reader.Reader.ReadInt16();
    }

    /// <summary>
    /// Reads 16 unsigned bits but boxes them as short, the same form ParseUInt16 returns.
    /// </summary>
    private static object ReadUInt16(BinaryGroupReader reader)
    {
        return (short)reader.Reader.ReadUInt16();
    }

    private static object ReadInt32(BinaryGroupReader reader)
    {
        return reader.Reader.ReadInt32();
    }

    private static object ReadInt64(BinaryGroupReader reader)
    {
        return reader.Reader.ReadInt64();
    }

    /// <summary>
    /// Same zero-terminated text read as ReadString, followed by a hex parse into a ulong; end of
    /// stream gives null.
    /// </summary>
    internal static object ReadHandle(BinaryGroupReader reader)
    {
        try
        {
            for (byte b = reader.Reader.ReadByte(); b != 0; b = reader.Reader.ReadByte())
            {
                reader.Buffer.WriteByte(b);
            }
        }
        catch (EndOfStreamException)
        {
            return null;
        }
        string value = reader.Encoding.GetString(reader.Buffer.GetBuffer(), 0,
            (int)reader.Buffer.Length);
        reader.Buffer.SetLength(0);
        reader.Buffer.Position = 0;
        // Hex text that cannot be parsed throws here, after the shared buffer has already been
        // reset.
        return ulong.Parse(value, System.Globalization.NumberStyles.HexNumber,
            invariantFormat);
    }

    /// <summary>
    /// Reads one byte; only 1 is true, matching the values WriteBool emits.
    /// </summary>
    private static object ReadBool(BinaryGroupReader reader)
    {
        return reader.Reader.ReadByte() == 1;
    }

    #endregion Private Binary Readers

    #region Private Binary Writers

    /// <summary>
    /// Writes the encoded string bytes followed by a zero terminator, the layout ReadString scans
    /// for; a null string writes just the terminator.
    /// </summary>
    internal static void WriteStringValue(object value, BinaryGroupWriter writer)
    {
        if (value != null)
        {
            writer.Writer.Write(writer.Encoding.GetBytes((string)value));
        }
        writer.Writer.Write((byte)0);
    }

    /// <summary>
    /// Writes a one-byte length prefix followed by the raw bytes, the layout ReadByteArray expects.
    /// </summary>
    private static void WriteByteArray(object value, BinaryGroupWriter writer)
    {
        // A null array writes only a zero length byte.
        if (value != null)
        {
            byte[] bytes = (byte[])value;
            // The cast keeps only the low 8 bits of the length.
            byte length = (byte)bytes.Length;
            writer.writer.Write(length);
            writer.Writer.Write(bytes);
        }
        else
        {
            writer.Writer.Write((byte)0);
        }
    }

    private static void WriteDouble(object value, BinaryGroupWriter writer)
    {
        writer.Writer.Write((double)value);
    }

    /// <summary>
    /// Unboxes as byte and widens to short, so each byte value takes two bytes in binary, as
    /// ReadByte expects.
    /// </summary>
    internal static void WriteByte(object value, BinaryGroupWriter writer)
    {
        writer.Writer.Write((short)(byte)value);
    }

    internal static void WriteInt16(object value, BinaryGroupWriter writer)
    {
        writer.Writer.Write((short)value);
    }

    /// <summary>
    /// Expects a boxed short, the form the UInt16 parsers and ReadUInt16 produce, and writes its
    /// 16-bit unsigned pattern.
    /// </summary>
    internal static void WriteUInt16(object value, BinaryGroupWriter writer)
    {
        writer.Writer.Write((ushort)(short)value);
    }

    private static void WriteInt32(object value, BinaryGroupWriter writer)
    {
        writer.Writer.Write((int)value);
    }

    private static void WriteInt64(object value, BinaryGroupWriter writer)
    {
        writer.Writer.Write((long)value);
    }

    /// <summary>
    /// Formats the handle as text with a lookup format string and ends it with a zero byte, the
    /// layout ReadHandle reads and then parses as hex.
    /// </summary>
    internal static void WriteHandle(object value, BinaryGroupWriter writer)
    {
        string s = ((ulong)value).ToString(StringLookup.GetString(99164), invariantFormat);
        writer.Writer.Write(writer.Encoding.GetBytes(s));
        writer.Writer.Write((byte)0);
    }

    /// <summary>
    /// Writes one byte, 1 for true and 0 for false, which ReadBool decodes.
    /// </summary>
    private static void WriteBool(object value, BinaryGroupWriter writer)
    {
        writer.Writer.Write((byte)((bool)value ? 1 : 0));
    }

    #endregion Private Binary Writers

    #region Private Data

    // Specifies the maximum group code recognized by AutoCad.
    private const int MaxGroupCode = 5020;

    /// <summary>
    /// Indexed directly by group code, with MaxGroupCode + 1 slots; a slot is null for each code
    /// that no range covers.
    /// </summary>
    private static GroupCodeEntry[] entries;
    /// <summary>
    /// Shared culture-independent number format, used by every text parser and formatter, so
    /// results do not depend on the machine's culture.
    /// </summary>
    private static System.Globalization.NumberFormatInfo invariantFormat =
        System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
    /// <summary>
    /// Second number format that ParseDouble tries when the invariant parse fails; its separators
    /// come from the lookup table.
    /// </summary>
    private static System.Globalization.NumberFormatInfo alternateFormat =
        new System.Globalization.NumberFormatInfo()
        {
            NumberDecimalSeparator = StringLookup.GetString(99162),
            NumberGroupSeparator = StringLookup.GetString(99160)
        };

    /// <summary>
    /// Each row is start code, inclusive end code, value type and DXF version. Rows must not
    /// overlap, because the static constructor would let a later row overwrite an earlier one.
    /// Point3D rows hold a single coordinate per code and use the double handlers.
    /// </summary>
    private static readonly object[][] groupCodeRanges = new object[][]
    {
        new object[] { 0, 4, GroupValueType.String, DxfVersion.Dxf12 },
        new object[] { 5, 5, GroupValueType.HandleAsString, DxfVersion.Dxf12 },
        new object[] { 6, 9, GroupValueType.String, DxfVersion.Dxf12 },
        new object[] { 10, 19, GroupValueType.Point3D, DxfVersion.Dxf12 },
        new object[] { 20, 39, GroupValueType.Double, DxfVersion.Dxf12 },
        new object[] { 40, 59, GroupValueType.Double, DxfVersion.Dxf12 },
        new object[] { 60, 61, GroupValueType.UInt16, DxfVersion.Dxf12 },
        new object[] { 62, 62, GroupValueType.Int16, DxfVersion.Dxf12 },
        new object[] { 63, 69, GroupValueType.UInt16, DxfVersion.Dxf12 },
        new object[] { 70, 70, GroupValueType.Int16, DxfVersion.Dxf12 },
        new object[] { 71, 79, GroupValueType.UInt16, DxfVersion.Dxf12 },
        new object[] { 90, 99, GroupValueType.Int32, DxfVersion.Dxf12 },
        new object[] { 100, 100, GroupValueType.String, DxfVersion.Dxf12 },
        new object[] { 101, 101, GroupValueType.String, DxfVersion.Dxf24 },
        new object[] { 102, 102, GroupValueType.String, DxfVersion.Dxf12 },
        new object[] { 105, 105, GroupValueType.Handle, DxfVersion.Dxf12 },
        new object[] { 110, 119, GroupValueType.Point3D, DxfVersion.Dxf12 },
        new object[] { 120, 129, GroupValueType.Double, DxfVersion.Dxf12 },
        new object[] { 130, 139, GroupValueType.Double, DxfVersion.Dxf12 },
        new object[] { 140, 149, GroupValueType.Double, DxfVersion.Dxf12 },
        new object[] { 160, 169, GroupValueType.Int64, DxfVersion.Dxf24 },
        new object[] { 170, 179, GroupValueType.Int16, DxfVersion.Dxf12 },
        new object[] { 210, 219, GroupValueType.Point3D, DxfVersion.Dxf12 },
        new object[] { 220, 230, GroupValueType.Double, DxfVersion.Dxf12 },
        new object[] { 231, 233, GroupValueType.Point3D, DxfVersion.Dxf12 },
        new object[] { 234, 239, GroupValueType.Double, DxfVersion.Dxf12 },
        new object[] { 270, 279, GroupValueType.Int16, DxfVersion.Dxf12 },
        new object[] { 280, 289, GroupValueType.Byte, DxfVersion.Dxf12 },
        new object[] { 290, 299, GroupValueType.Bool, DxfVersion.Dxf18 },
        new object[] { 300, 309, GroupValueType.String, DxfVersion.Dxf12 },
        new object[] { 310, 319, GroupValueType.ByteArray, DxfVersion.Dxf12 },
        new object[] { 320, 329, GroupValueType.ObjectId, DxfVersion.Dxf12 },
        new object[] { 330, 339, GroupValueType.SoftPointer, DxfVersion.Dxf12 },
        new object[] { 340, 349, GroupValueType.HardPointer, DxfVersion.Dxf12 },
        new object[] { 350, 359, GroupValueType.SoftOwner, DxfVersion.Dxf12 },
        new object[] { 360, 369, GroupValueType.HardOwner, DxfVersion.Dxf12 },
        new object[] { 370, 370, GroupValueType.Int16, DxfVersion.Dxf12 },
        new object[] { 371, 379, GroupValueType.Int16, DxfVersion.Dxf12 },
        new object[] { 380, 389, GroupValueType.Int16, DxfVersion.Dxf12 },
        new object[] { 390, 399, GroupValueType.ObjectId, DxfVersion.Dxf12 },
        new object[] { 400, 409, GroupValueType.Int16, DxfVersion.Dxf12 },
        new object[] { 410, 419, GroupValueType.String, DxfVersion.Dxf12 },
        new object[] { 420, 429, GroupValueType.Int32, DxfVersion.Dxf12 },
        new object[] { 430, 439, GroupValueType.String, DxfVersion.Dxf12 },
        new object[] { 440, 449, GroupValueType.Int32, DxfVersion.Dxf12 },
        new object[] { 450, 459, GroupValueType.Int32, DxfVersion.Dxf12 },
        new object[] { 460, 469, GroupValueType.Double, DxfVersion.Dxf12 },
        new object[] { 470, 479, GroupValueType.String, DxfVersion.Dxf12 },
        new object[] { 999, 999, GroupValueType.String, DxfVersion.Dxf12 },
        new object[] { 1000, 1003, GroupValueType.String, DxfVersion.Dxf12 },
        new object[] { 1004, 1004, GroupValueType.ByteArray, DxfVersion.Dxf12 },
        new object[] { 1005, 1005, GroupValueType.Handle, DxfVersion.Dxf12 },
        new object[] { 1006, 1009, GroupValueType.String, DxfVersion.Dxf12 },
        new object[] { 1010, 1013, GroupValueType.Point3D, DxfVersion.Dxf12 },
        new object[] { 1014, 1059, GroupValueType.Double, DxfVersion.Dxf12 },
        new object[] { 1060, 1070, GroupValueType.Int16, DxfVersion.Dxf12 },
        new object[] { 1071, 1071, GroupValueType.Int32, DxfVersion.Dxf12 },
        new object[] { 5001, 5001, GroupValueType.Double, DxfVersion.Dxf12 },
        new object[] { 5002, 5002, GroupValueType.Point3D, DxfVersion.Dxf12 },
        new object[] { 5003, 5003, GroupValueType.Int16, DxfVersion.Dxf12 },
        new object[] { 5004, 5004, GroupValueType.Double, DxfVersion.Dxf12 },
        new object[] { 5005, 5005, GroupValueType.String, DxfVersion.Dxf12 },
        new object[] { 5006, 5006, GroupValueType.HardPointer, DxfVersion.Dxf12 },
        new object[] { 5007, 5007, GroupValueType.EmptyToBeDiscarded, DxfVersion.Dxf12 },
        new object[] { 5008, 5008, GroupValueType.Double, DxfVersion.Dxf12 },
        new object[] { 5009, 5009, GroupValueType.Point3D, DxfVersion.Dxf12 },
        new object[] { 5010, 5010, GroupValueType.Int32, DxfVersion.Dxf12 },
        new object[] { 5011, 5019, GroupValueType.EmptyToBeDiscarded, DxfVersion.Dxf12 },
        new object[] { 5020, 5020, GroupValueType.String, DxfVersion.Dxf12 },
    };
    /// <summary>
    /// Each row is a value type, then primary parser, alternate parser, formatter, binary reader
    /// and binary writer, in the column order the static constructor reads. Each type used in
    /// groupCodeRanges needs a row here, or type initialization fails.
    /// </summary>
    private static object[][] valueTypeHandlers = new object[][]
    {
        new object[]{GroupValueType.String, new ParseValueHandler(ParseString),
            new ParseValueHandler(ParseString), new FormatValueHandler(FormatString),
            new ReadValueHandler(ReadString), new WriteValueHandler(WriteStringValue)},
        new object[]{GroupValueType.HandleAsString, new ParseValueHandler(ParseString),
            new ParseValueHandler(ParseString), new FormatValueHandler(FormatHandle),
            new ReadValueHandler(ReadString), new WriteValueHandler(WriteHandle)},
        new object[]{GroupValueType.Double, new ParseValueHandler(ParseDouble),
            new ParseValueHandler(ParseDouble), new FormatValueHandler(FormatDouble),
            new ReadValueHandler(ReadDouble), new WriteValueHandler(WriteDouble)},
        new object[]{GroupValueType.Point3D, new ParseValueHandler(ParseDouble),
            new ParseValueHandler(ParseDouble), new FormatValueHandler(FormatDouble),
            new ReadValueHandler(ReadDouble), new WriteValueHandler(WriteDouble)},
        new object[]{GroupValueType.UInt16, new ParseValueHandler(ParseUInt16),
            new ParseValueHandler(ParseUInt16), new FormatValueHandler(FormatUInt16),
            new ReadValueHandler(ReadUInt16), new WriteValueHandler(WriteUInt16)},
        new object[]{GroupValueType.Int16, new ParseValueHandler(ParseInt16),
            new ParseValueHandler(ParseInt16), new FormatValueHandler(FormatInt16),
            new ReadValueHandler(ReadInt16), new WriteValueHandler(WriteInt16)},
        new object[]{GroupValueType.Int32, new ParseValueHandler(ParseInt32),
            new ParseValueHandler(ParseInt32), new FormatValueHandler(FormatInt32),
            new ReadValueHandler(ReadInt32), new WriteValueHandler(WriteInt32)},
        new object[]{GroupValueType.Handle, new ParseValueHandler(ParseHandle),
            new ParseValueHandler(ParseHandle), new FormatValueHandler(FormatHandle),
            new ReadValueHandler(ReadHandle), new WriteValueHandler(WriteHandle)},
        new object[]{GroupValueType.ObjectId, new ParseValueHandler(ParseHandle),
            new ParseValueHandler(ParseHandle), new FormatValueHandler(FormatHandle),
            new ReadValueHandler(ReadHandle), new WriteValueHandler(WriteHandle)},
        new object[]{GroupValueType.SoftPointer, new ParseValueHandler(ParseHandle),
            new ParseValueHandler(TryParseHandle), new FormatValueHandler(FormatHandle),
            new ReadValueHandler(ReadHandle), new WriteValueHandler(WriteHandle)},
        new object[]{GroupValueType.HardPointer, new ParseValueHandler(ParseHandle),
            new ParseValueHandler(TryParseHandle), new FormatValueHandler(FormatHandle),
            new ReadValueHandler(ReadHandle), new WriteValueHandler(WriteHandle)},
        new object[]{GroupValueType.SoftOwner, new ParseValueHandler(ParseHandle),
            new ParseValueHandler(TryParseHandle), new FormatValueHandler(FormatHandle),
            new ReadValueHandler(ReadHandle), new WriteValueHandler(WriteHandle)},
        new object[]{GroupValueType.HardOwner, new ParseValueHandler(ParseHandle),
            new ParseValueHandler(TryParseHandle), new FormatValueHandler(FormatHandle),
            new ReadValueHandler(ReadHandle), new WriteValueHandler(WriteHandle)},
        new object[]{GroupValueType.Int64, new ParseValueHandler(ParseInt64),
            new ParseValueHandler(ParseInt64), new FormatValueHandler(FormatInt64),
            new ReadValueHandler(ReadInt64), new WriteValueHandler(WriteInt64)},
        new object[]{GroupValueType.Byte, new ParseValueHandler(ParseByte),
            new ParseValueHandler(ParseByte), new FormatValueHandler(FormatByte),
            new ReadValueHandler(ReadByte), new WriteValueHandler(WriteByte)},
        new object[]{GroupValueType.Bool, new ParseValueHandler(ParseBool),
            new ParseValueHandler(ParseBool), new FormatValueHandler(FormatBool),
            new ReadValueHandler(ReadBool), new WriteValueHandler(WriteBool)},
        new object[]{GroupValueType.ByteArray, new ParseValueHandler(ParseByteArray),
            new ParseValueHandler(ParseByteArray), new FormatValueHandler(FormatByteArray),
            new ReadValueHandler(ReadByteArray), new WriteValueHandler(WriteByteArray)},
        new object[]{GroupValueType.EmptyToBeDiscarded, new ParseValueHandler(ParseString),
            new ParseValueHandler(ParseString), new FormatValueHandler(FormatString),
            new ReadValueHandler(ReadString), new WriteValueHandler(WriteStringValue)},
    };

    /// <summary>
    /// Turns one text value into a boxed object; the reader supplies the message list and tokenizer
    /// location for diagnostics.
    /// </summary>
    private delegate object ParseValueHandler(DxfReader dxf_reader, string text);

    /// <summary>
    /// Turns a boxed value into its text form; the value must be of the type its entry's parser
    /// produces.
    /// </summary>
    private delegate string FormatValueHandler(object value);

    /// <summary>
    /// Reads one value of a code's type from the binary group stream.
    /// </summary>
    private delegate object ReadValueHandler(BinaryGroupReader reader);

    /// <summary>
    /// Writes one boxed value of a code's type to the binary group stream.
    /// </summary>
    private delegate void WriteValueHandler(object value, BinaryGroupWriter writer);

    /// <summary>
    /// Immutable apart from Version: one instance holds a code's value type, DXF version and five
    /// handlers. Every code in a range shares the same handler delegates, but each code gets its
    /// own instance.
    /// </summary>
    private class GroupCodeEntry
    {
        private readonly GroupValueType valueType;
        /// <summary>
        /// Unlike the other fields it is not readonly, since the Version property has a setter.
        /// </summary>
        private DxfVersion version;
        private readonly ParseValueHandler parser;
        private readonly ParseValueHandler alternateParser;
        private readonly FormatValueHandler formatter;
        private readonly ReadValueHandler reader;
        private readonly WriteValueHandler writer;

        public GroupCodeEntry(GroupValueType valueType, DxfVersion version,
            ParseValueHandler parser, ParseValueHandler alternateParser,
            FormatValueHandler formatter, ReadValueHandler reader,
            WriteValueHandler writer)
        {
            this.valueType = valueType;
            this.version = version;
            this.parser = parser;
            this.alternateParser = alternateParser;
            this.formatter = formatter;
            this.reader = reader;
            this.writer = writer;
        }

        public GroupValueType ValueType
        {
            get { return valueType; }
        }

        public DxfVersion Version
        {
            get { return version; }
            set { version = value; }
        }

        public ParseValueHandler Parser
        {
            get { return parser; }
        }

        public ParseValueHandler AlternateParser
        {
            get { return alternateParser; }
        }

        public FormatValueHandler Formatter
        {
            get { return formatter; }
        }

        public ReadValueHandler Reader
        {
            get { return reader; }
        }

        public WriteValueHandler Writer
        {
            get { return writer; }
        }
    }

    #endregion Private Data

    #region <clinit>

    /// <summary>
    /// Builds the group code table.
    /// </summary>
    static DxfGroupCodeTable()
    {
        // Creates 5021 slots so that codes 0 through 5020 index directly; every slot starts null
        // until a range fills it.
        entries = new GroupCodeEntry[MaxGroupCode + 1];
        // Ranges are filled in table order, so a later overlapping row would replace the earlier
        // entries.
        foreach (object[] infos in groupCodeRanges)
        {
            int rangeStart = (int)infos[0];
            int rangeEnd = (int)infos[1];
            GroupValueType group_value_type = (GroupValueType)infos[2];
            DxfVersion dxfVersion = (DxfVersion)infos[3];
            object[] groupValueTypeInfo = null;
            // Linear search for the handler row whose first column matches the range's value type;
            // the first match wins.
            foreach (object[] valueTypeInfo in valueTypeHandlers)
            {
                if ((GroupValueType)valueTypeInfo[0] == group_value_type)
                {
                    groupValueTypeInfo = valueTypeInfo;
                    break;
                }
            }
            // A value type with no handler row stops type initialization with an exception that
            // includes the type.
            if (groupValueTypeInfo == null)
            {
                throw new Exception(StringLookup.GetString(99142) + group_value_type
                    + StringLookup.GetString(99160));
            }
            // The parser, alternate parser and formatter columns are each checked for null, and a
            // missing one throws with the range's start and end codes in the message.
            ParseValueHandler parser = (ParseValueHandler)groupValueTypeInfo[1];
            if (parser == null)
            {
                throw new Exception(StringLookup.GetString(99092) +
                                    rangeStart.ToString() +
                                    StringLookup.GetString(99545) +
                                    rangeEnd.ToString() +
                                    StringLookup.GetString(99527));
            }
            ParseValueHandler prefixedParser = (ParseValueHandler)groupValueTypeInfo[2];
            if (prefixedParser == null)
            {
                throw new Exception(StringLookup.GetString(99524) +
                                    rangeStart.ToString() +
                                    StringLookup.GetString(99545) +
                                    rangeEnd.ToString() +
                                    StringLookup.GetString(99527));
            }
            FormatValueHandler stringifier = (FormatValueHandler)groupValueTypeInfo[3];
            if (stringifier == null)
            {
                throw new Exception(StringLookup.GetString(99445) +
                                    rangeStart.ToString() +
                                    StringLookup.GetString(99545) +
                                    rangeEnd.ToString() +
                                    StringLookup.GetString(99527));
            }
            // The reader and writer columns are not checked here; ReadBinaryValue and
            // WriteBinaryValue test them at call time instead.
            ReadValueHandler binaryReader = (ReadValueHandler)groupValueTypeInfo[4];
            WriteValueHandler binaryWriter = (WriteValueHandler)groupValueTypeInfo[5];
            // Both range bounds are inclusive, so a row such as 10..19 fills ten slots.
            for (int group_code = rangeStart; group_code <= rangeEnd;
                 group_code++)
            {
                entries[group_code] = new GroupCodeEntry(group_value_type, dxfVersion, parser,
                    prefixedParser, stringifier, binaryReader, binaryWriter);
            }
        }
    }

    #endregion <clinit>
}
