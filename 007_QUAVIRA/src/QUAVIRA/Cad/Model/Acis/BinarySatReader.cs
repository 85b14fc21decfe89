using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model.Acis.SatEntities;
using QUAVIRA.Math;
using QUAVIRA.Text;

namespace QUAVIRA.Cad.Model.Acis {
  /// <summary>
  /// Reads the binary stream SAT representation.
  /// </summary>
  /// <remarks>
  /// When a literal character string is found where other data is expected, an inner reader is created from that literal and the reading is delegated to it until the next terminator.
  /// </remarks>
  internal class BinarySatReader : SatReaderBase, IEntityReader, ISubEntityRegistry {
    /// <summary>
    /// The types of data as they can occur in the binary stream SAT.
    /// </summary>
    public enum DataType : byte {
      None = 0x00,
      Byte = 0x01,
      Char = 0x02,
      Short = 0x03,
      Long = 0x04,
      Float = 0x05,
      Double = 0x06,
      ShortCharString = 0x07,
      CharString = 0x08,
      LongCharSring = 0x09,
      True = 0x0A,
      False = 0x0B,
      Pointer = 0x0C,
      Level1Id = 0x0D,
      Level2Id = 0x0E,
      SubtypeStart = 0x0F,
      SubtypeEnd = 0x10,
      Terminator = 0x11,
      LiteralCharString = 0x12,
      Position = 0x13,
      Vector = 0x14,
      Enum = 0x15
    }

    /// <summary>
    /// Create a binary SAT reader instance.
    /// </summary>
    internal BinarySatReader(IEntityReader baseHandler, ISubEntityRegistry adapterContainer, int version,
      MemoryStream stream, Action<TraceKind, object> missingHandlerMethod = null) {
      this.baseHandler = baseHandler;
      this.adapterContainer = adapterContainer;
      this.version = version;
      this.stream = stream;
      this.missingHandlerMethod = missingHandlerMethod;
    }

    /// <summary>
    /// Gets or sets the action that is told about everything that is read.
    /// </summary>
    public Action<TraceKind, object> Tracer { get => missingHandlerMethod; set => missingHandlerMethod = value; }

    private static void CheckLength(MemoryStream stream, int len) {
      // Rejects negative lengths and lengths past the end of the stream before any buffer is
      // allocated.
      if (len < 0 || len > stream.Length - stream.Position)
        throw new SatFormatException("Invalid binary stream string length");
    }

    private static SatReaderBase CreateLiteralReader(IEntityReader baseHandler, ISubEntityRegistry adapterContainer, int version, MemoryStream stream) {
      // A literal is a 32-bit length followed by that many single-byte characters.
      int len = StreamHelpers.ReadInt32(stream);
      CheckLength(stream, len);
      string literal = string.Empty;
      for (int i = 0; i < len; i++)
        literal += (char)stream.ReadByte();
      TextSatReader.Tokenizer tokenizer = new TextSatReader.Tokenizer(literal);

      // The text reader kind depends on the version thresholds, checked from oldest to newest.
      if (version < AcisFormat.AcisVersion1_3_Gate07) {
        return new TextSatReader(baseHandler, adapterContainer, version, tokenizer);
      }
      else if (version < AcisFormat.AcisVersion7_0_Gate63) {
        return new PointerSatReader(baseHandler, adapterContainer, version, tokenizer);
      }
      else {
        return new AcisIdReference(baseHandler, adapterContainer, version, tokenizer);
      }
    }

    /// <summary>
    /// Continue reading from the literal character string at the current stream position.
    /// </summary>
    protected void SwitchToLiteral() {
      // From here on reads go to the inner reader until ReadTerminator finds the entity
      // terminator.
      adapter = CreateLiteralReader(baseHandler, adapterContainer, version, stream);
    }

    /// <summary>
    /// Stop delegating to the inner reader.
    /// </summary>
    protected void ResetInner() {
      adapter = null;
    }

    /// <summary>
    /// Whether reading is delegated to an inner reader.
    /// </summary>
    protected bool HasInner() {
      return adapter != null;
    }

    /// <summary>
    /// Create a reader of the same type as this one.
    /// </summary>
    protected virtual SatReaderBase CreateSibling(IEntityReader baseHandler, ISubEntityRegistry adapterContainer, int version, MemoryStream stream) {
      return new BinarySatReader(baseHandler, adapterContainer, version, stream, missingHandlerMethod);
    }

    /// <summary>
    /// Reads a double value, or "*" if something else is found.
    /// </summary>
    /// <returns>A double value.</returns>
    public object ReadValue() {
      object val = null;
      // ReadValue never delegates to an inner reader; anything other than a double consumes only
      // the lead byte and yields "*".
      DataType dataType = (DataType)(byte)stream.ReadByte();
      if (missingHandlerMethod != null)
        missingHandlerMethod(TraceKind.LeadByte, dataType);
      if (dataType == DataType.Double)
        val = StreamHelpers.ReadDouble(stream);
      else
        val = "*";
      return val;
    }

    /// <summary>
    /// Translates an entity index; the binary stream holds the indices as they are.
    /// </summary>
    public virtual int TranslateIndex(int index) {
      return index;
    }

    /// <summary>
    /// Reads the SAT header.
    /// </summary>
    /// <param name="header"></param>
    public virtual void ReadHeader(SatHeader header) {
      header.NumberOfRecords = StreamHelpers.ReadInt32(stream);
      header.EntityCount = StreamHelpers.ReadInt32(stream);
      int historySaved = StreamHelpers.ReadInt32(stream);
      header.HistorySaved = historySaved != 0;
      if (version >= AcisFormat.AcisVersion2_0_Gate28) {
        header.Product = ReadString();
        header.AcisVersion = ReadString();
        header.SetDate(ReadString());
        header.MmPerUnit = ReadDouble();
        header.AbsoluteResolution = ReadDouble();
        header.NormalResolution = ReadDouble();
      }
    }

    /// <summary>
    /// Reads a position.
    /// </summary>
    public virtual Point3D ReadPoint() {
      Point3D pos = new Point3D();
      // A literal found here switches to the inner reader, which then supplies this very value.
      if (!HasInner()) {
        DataType dataType = (DataType)(byte)stream.ReadByte();
        if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.LeadByte, dataType);
        if (DataType.Position == dataType) {
          pos.X = StreamHelpers.ReadDouble(stream);
          pos.Y = StreamHelpers.ReadDouble(stream);
          pos.Z = StreamHelpers.ReadDouble(stream);
        }
        else if (DataType.LiteralCharString == dataType) {
          SwitchToLiteral();
        }
        else
          throw new SatFormatException("Invalid binary stream position");
      }
      // Runs both for a reader that was already delegating and for one that just switched.
      if (HasInner()) {
        pos = adapter.ReadPoint();
      }
      if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.Position, pos);
      return pos;
    }

    /// <summary>
    /// Reads a vector.
    /// </summary>
    public virtual Vector3D ReadVector() {
      Vector3D vector = new Vector3D();
      if (!HasInner()) {
        DataType dataType = (DataType)(byte)stream.ReadByte();
        if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.LeadByte, dataType);
        if (DataType.Vector == dataType) {
          vector.X = StreamHelpers.ReadDouble(stream);
          vector.Y = StreamHelpers.ReadDouble(stream);
          vector.Z = StreamHelpers.ReadDouble(stream);
        }
        else if (DataType.LiteralCharString == dataType) {
          SwitchToLiteral();
        }
        else
          throw new SatFormatException("Invalid binary stream vector");
      }
      if (HasInner()) {
        vector = adapter.ReadVector();
      }
      if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.Vector, vector);
      return vector;
    }

    /// <summary>
    /// Reads a long value.
    /// </summary>
    /// <returns>The long value.</returns>
    public virtual int ReadInt() {
      try {
        if (!HasInner()) {
          DataType dataType = (DataType)(byte)stream.ReadByte();
          if (missingHandlerMethod != null)
            missingHandlerMethod(TraceKind.LeadByte, dataType);
          if (DataType.Long == dataType) {
            int val = StreamHelpers.ReadInt32(stream);
            if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.Long, val);
            return val;
          }
          // Any other lead byte falls through to the exception below unless an inner reader was
          // set.
          if (DataType.LiteralCharString == dataType)
            SwitchToLiteral();
        }
        if (HasInner()) {
          int val = adapter.ReadInt();
          if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.Long, val);
          return val;
        }
        // Reached only when the lead byte is neither Long nor a literal and no inner reader
        // exists.
        throw new SatFormatException("Invalid binary stream long");
      }
      catch (FormatException ex) {
        throw new SatFormatException("Unable to parse long", ex);
      }
    }

    /// <summary>
    /// Reads a pointer value.
    /// </summary>
    /// <returns>The pointer value.</returns>
    public virtual int ReadPointer() {
      try {
        if (!HasInner()) {
          DataType dataType = (DataType)(byte)stream.ReadByte();
          if (missingHandlerMethod != null)
            missingHandlerMethod(TraceKind.LeadByte, dataType);
          if (DataType.Pointer == dataType) {
            int val = StreamHelpers.ReadInt32(stream);
            if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.Pointer, val);
            return val;
          }
          if (DataType.LiteralCharString == dataType)
            SwitchToLiteral();
        }
        if (HasInner()) {
          int val = adapter.ReadPointer();
          if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.Pointer, val);
          return val;
        }
        throw new SatFormatException("Invalid binary stream pointer");
      }
      catch (FormatException ex) {
        throw new SatFormatException("Unable to parse pointer", ex);
      }
    }

    /// <summary>
    /// Reads a double value.
    /// </summary>
    /// <returns>The double value.</returns>
    public virtual double ReadDouble() {
      try {
        if (!HasInner()) {
          DataType dataType = (DataType)(byte)stream.ReadByte();
          if (missingHandlerMethod != null)
            missingHandlerMethod(TraceKind.LeadByte, dataType);
          if (DataType.Double == dataType) {
            double val = StreamHelpers.ReadDouble(stream);
            if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.Double, val);
            return val;
          }
          if (DataType.LiteralCharString == dataType)
            SwitchToLiteral();
        }
        if (HasInner()) {
          double val = adapter.ReadDouble();
          if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.Double, val);
          return val;
        }
        throw new SatFormatException("Unable to parse double");
      }
      catch (FormatException ex) {
        throw new SatFormatException("Unable to parse double", ex);
      }
    }

    /// <summary>
    /// Reads the start of a subtype.
    /// </summary>
    public virtual void ReadSubtypeStart() {
      try {
        if (!HasInner()) {
          DataType dataType = (DataType)(byte)stream.ReadByte();
          if (missingHandlerMethod != null)
            missingHandlerMethod(TraceKind.LeadByte, dataType);
          if (DataType.SubtypeStart != dataType) {
            if (DataType.LiteralCharString == dataType)
              SwitchToLiteral();
            else
              throw new SatFormatException("Unable to parse subtype start");
          }
        }
        if (HasInner())
          adapter.ReadSubtypeStart();
        if (missingHandlerMethod != null)
          missingHandlerMethod(TraceKind.SubtypeStart, null);
      }
      catch (FormatException ex) {
        throw new SatFormatException("Unable to parse subtype start", ex);
      }
    }

    /// <summary>
    /// An empty block holds no data in the binary stream.
    /// </summary>
    public virtual void ReadEmptyBlock() {
    }

    /// <summary>
    /// Reads the end of a subtype.
    /// </summary>
    public virtual void ReadSubtypeEnd() {
      try {
        if (!HasInner()) {
          DataType dataType = (DataType)(byte)stream.ReadByte();
          if (missingHandlerMethod != null)
            missingHandlerMethod(TraceKind.LeadByte, dataType);
          if (DataType.SubtypeEnd != dataType) {
            if (DataType.LiteralCharString == dataType)
              SwitchToLiteral();
            else
              throw new SatFormatException("Unable to parse subtype end");
          }
        }
        if (HasInner())
          adapter.ReadSubtypeEnd();
        if (missingHandlerMethod != null)
          missingHandlerMethod(TraceKind.SubtypeEnd, null);
      }
      catch (FormatException ex) {
        throw new SatFormatException("Unable to parse subtype end", ex);
      }
    }

    /// <summary>
    /// Reads a string.
    /// </summary>
    /// <returns>The string.</returns>
    public virtual string ReadString() {
      try {
        // Strings are always read from the binary stream, even while an inner reader is active.
        DataType dataType = (DataType)(byte)stream.ReadByte();
        if (missingHandlerMethod != null)
          missingHandlerMethod(TraceKind.LeadByte, dataType);
        switch (dataType) {
          case DataType.ShortCharString:
            // A short string has a one-byte length, so at most 255 bytes; this length is not
            // checked against the stream end.
            byte len = (byte)stream.ReadByte();
            byte[] str1 = new byte[len];
            stream.Read(str1, 0, len);
            string s1 = Encodings.Ascii.GetString(str1, 0, str1.Length);
            if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.String, s1);
            return s1;
          case DataType.CharString:
            // A 16-bit length; a negative value is rejected by CheckLength.
            short len2 = StreamHelpers.ReadInt16(stream);
            CheckLength(stream, len2);
            byte[] str2 = new byte[len2];
            stream.Read(str2, 0, len2);
            string s2 = Encodings.Ascii.GetString(str2, 0, str2.Length);
            if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.String, s2);
            return s2;
          case DataType.LongCharSring:
            int len3 = StreamHelpers.ReadInt32(stream);
            CheckLength(stream, len3);
            byte[] str3 = new byte[len3];
            stream.Read(str3, 0, len3);
            string s3 = Encodings.Ascii.GetString(str3, 0, str3.Length);
            if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.String, s3);
            return s3;
          // A literal string read here is returned as text, not used to switch to an inner reader.
          case DataType.LiteralCharString:
            int len4 = StreamHelpers.ReadInt32(stream);
            CheckLength(stream, len4);
            byte[] str4 = new byte[len4];
            stream.Read(str4, 0, len4);
            string s4 = Encodings.Ascii.GetString(str4, 0, str4.Length);
            if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.String, s4);
            return s4;
          default:
            throw new SatFormatException("Invalid binary stream string lead byte");
        }
      }
      catch (FormatException ex) {
        throw new SatFormatException("Unable to parse string", ex);
      }
    }

    /// <summary>
    /// Reads a flag.
    /// </summary>
    /// <param name="flag">
    /// The flag holder that receives the value.
    /// </param>
    public virtual void ReadFlag(IFlagHolder flag) {
      if (!HasInner()) {
        DataType dataType = (DataType)(byte)stream.ReadByte();
        if (missingHandlerMethod != null)
          missingHandlerMethod(TraceKind.LeadByte, dataType);
        if (DataType.LiteralCharString == dataType)
          SwitchToLiteral();
        else if (DataType.Long == dataType) {
          int val = StreamHelpers.ReadInt32(stream);
          // A Long flag must be exactly 0 or 1.
          if (val != 0 && val != 1)
            throw new SatFormatException("Invalid binary flag");
          flag.IsEnabled = val != 0;
        }
        else if (DataType.True == dataType)
          flag.IsEnabled = true;
        else if (DataType.False == dataType)
          flag.IsEnabled = false;
        else
          throw new SatFormatException("Invalid binary flag");
      }
      if (HasInner())
        adapter.ReadFlag(flag);
      if (missingHandlerMethod != null)
        missingHandlerMethod(TraceKind.Flag, flag.IsEnabled);
    }

    /// <summary>
    /// Reads an enumeration value.
    /// </summary>
    /// <param name="enums">
    /// An array of possible enumeration values.
    /// </param>
    /// <param name="keys">
    /// The valid enumeration values, or null if the indices of <paramref name="enums"/> are valid.
    /// </param>
    /// <returns>The enumeration value.</returns>
    public virtual int ReadEnum(string[] enums, int[] keys) {
      if (!HasInner()) {
        DataType dataType = (DataType)(byte)stream.ReadByte();
        if (missingHandlerMethod != null)
          missingHandlerMethod(TraceKind.LeadByte, dataType);
        if (DataType.LiteralCharString == dataType) {
          SwitchToLiteral();
        }
        else if (DataType.Enum == dataType) {
          int val = StreamHelpers.ReadInt32(stream);
          if (keys != null) {
            // With keys, the value must equal one of them; without keys, it must be an index into
            // enums.
            for (int i = keys.Length - 1; i >= 0; i--) {
              if (val == keys[i]) {
                if (missingHandlerMethod != null)
                  missingHandlerMethod(TraceKind.Enum, val);
                return val;
              }
            }
          } else if (val >= 0 && val < enums.Length) {
            if (missingHandlerMethod != null)
              missingHandlerMethod(TraceKind.Enum, val);
            return val;
          }
        }
      }
      // An Enum value that fails validation skips this block unless delegating, and ends in the
      // exception.
      if (HasInner()) {
        int val = adapter.ReadEnum(enums, keys);
        if (missingHandlerMethod != null)
          missingHandlerMethod(TraceKind.Enum, val);
        return val;
      }
      throw new SatFormatException("Invalid enumeration");
    }

    /// <summary>
    /// Reads an enumeration value.
    /// </summary>
    /// <param name="enums">
    /// An array of possible enumeration values.
    /// </param>
    /// <returns>The enumeration value.</returns>
    public virtual int ReadEnum(string[] enums) {
      return ReadEnum(enums, null);
    }

    /// <summary>
    /// Reads an entity identifier; level 2 identifiers are joined by '-'.
    /// </summary>
    /// <returns>The identifier.</returns>
    public virtual string ReadIdentifier() {
      DataType leadByte = (DataType)(byte)stream.ReadByte();
      if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.LeadByte, leadByte);
      // Identifiers are read only from the binary stream; a literal here is rejected.
      if (DataType.Level1Id != leadByte && DataType.Level2Id != leadByte)
        throw new SatFormatException("InvalidCrossSubytpeAdapterDescriptor");
      StringBuilder sb = new StringBuilder(255);
      byte len = (byte)stream.ReadByte();
      byte[] str = new byte[len];
      stream.Read(str, 0, len);
      sb.Append(Encodings.Ascii.GetString(str, 0, str.Length));
      // A Level2Id part means another part follows; the chain ends with the first part whose lead
      // byte is not Level2Id. E.g. "a" then "b" gives "a-b".
      while (leadByte == DataType.Level2Id) {
        leadByte = (DataType)(byte)stream.ReadByte();
        len = (byte)stream.ReadByte();
        str = new byte[len];
        stream.Read(str, 0, len);
        sb.Append('-');
        sb.Append(Encodings.Ascii.GetString(str, 0, str.Length));
      }
      string ytdString = sb.ToString();
      if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.Identifier, ytdString);
      return ytdString;
    }

    /// <summary>
    /// Reads the unknown data up to the terminator.
    /// </summary>
    /// <param name="unknownData">
    /// Is filled with any encountered unknown data (in order).
    /// </param>
    public virtual bool ReadUnknownData(ref List<UnknownDataElementBase> unknownData) {
      for (; ; ) {
        // The lead byte is peeked and the position restored, so the typed readers below can read
        // it again.
        long pos = stream.Position;
        DataType dataType = (DataType)(byte)stream.ReadByte();
        if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.LeadByte, dataType);
        stream.Seek(pos, SeekOrigin.Begin);
        switch (dataType) {
          case DataType.Byte:
          case DataType.Char:
          case DataType.Short:
          case DataType.Float:
          case DataType.SubtypeStart:
          case DataType.SubtypeEnd:
            throw new SatFormatException("We really shouldn't be parsing a Byte, Char, Short, Float, SubtypeStart or SubtypeEnd here");
          case DataType.Level1Id:
          case DataType.Level2Id:
            // Skips the lead byte already peeked.
            stream.ReadByte();
            byte len1 = (byte)stream.ReadByte();
            byte[] str1 = new byte[len1];
            stream.Read(str1, 0, len1);
            unknownData.Add(new UnknownDataElement<string>(dataType, Encodings.Ascii.GetString(str1, 0, len1)));
            if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.UnknownData, unknownData[unknownData.Count - 1]);
            break;
          case DataType.Long:
            unknownData.Add(new UnknownDataElement<long>(dataType, ReadInt()));
            if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.UnknownData, unknownData[unknownData.Count - 1]);
            break;
          case DataType.Double:
            unknownData.Add(new UnknownDataElement<double>(dataType, ReadDouble()));
            if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.UnknownData, unknownData[unknownData.Count - 1]);
            break;
          case DataType.ShortCharString:
          case DataType.CharString:
          case DataType.LongCharSring:
          case DataType.LiteralCharString:
            unknownData.Add(new UnknownDataElement<string>(dataType, ReadString()));
            if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.UnknownData, unknownData[unknownData.Count - 1]);
            break;
          case DataType.True:
          case DataType.False:
            // Skips the lead byte and stores the following byte as the value.
            unknownData.Add(new UnknownDataElement<int>(dataType, stream.ReadByte()));
            if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.UnknownData, unknownData[unknownData.Count - 1]);
            break;
          case DataType.Pointer:
            unknownData.Add(new UnknownDataElement<int>(dataType, ReadPointer()));
            if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.UnknownData, unknownData[unknownData.Count - 1]);
            break;
          case DataType.Position:
            unknownData.Add(new UnknownDataElement<Point3D>(dataType, ReadPoint()));
            if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.UnknownData, unknownData[unknownData.Count - 1]);
            break;
          case DataType.Vector:
            unknownData.Add(new UnknownDataElement<Vector3D>(dataType, ReadVector()));
            if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.UnknownData, unknownData[unknownData.Count - 1]);
            break;
          case DataType.Enum:
            stream.ReadByte();
            unknownData.Add(new UnknownDataElement<int>(dataType, StreamHelpers.ReadInt32(stream)));
            if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.UnknownData, unknownData[unknownData.Count - 1]);
            break;
          // None bytes are skipped as padding.
          case DataType.None:
            stream.ReadByte();
            break;
          case DataType.Terminator:
            // The terminator is left unread for ReadTerminator.
            return false;
          default:
            throw new SatFormatException("Unknown datatype");
        }
      }
    }

    /// <summary>
    /// Reads the terminator of an entity.
    /// </summary>
    /// <param name="tolerateMismatch">
    /// Whether a mismatch results in a false return value (true) or an exception (false).
    /// </param>
    /// <returns>Whether the terminator was found.</returns>
    public virtual bool ReadTerminator(bool tolerateMismatch) {
      DataType dataType = (DataType)(byte)stream.ReadByte();
      if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.LeadByte, dataType);
      if (DataType.Terminator != dataType) {
        if (tolerateMismatch) {
          // In tolerant mode a pointer found here is consumed with its value, so reading resumes
          // after it.
          if (dataType == DataType.Pointer) {
            // A pointer in place of the terminator is skipped.
            int val = StreamHelpers.ReadInt32(stream);
            if (missingHandlerMethod != null) missingHandlerMethod(TraceKind.SkippedPointer, val);
          }
          // Other lead bytes are consumed but their payload is left in the stream.
          return false;
        }
        throw new SatFormatException("Context mismatch in between data elements!");
      }
      // Delegation to the inner reader lasts only up to the end of the current entity.
      if (HasInner()) {
        // The end of the entity ends the delegation to the inner reader.
        ResetInner();
      }
      return true;
    }

    /// <summary>
    /// The SAT version.
    /// </summary>
    public virtual int Version {
      get { return version; }
    }

    /// <summary>
    /// Create a reader of the same type on the same stream.
    /// </summary>
    /// <returns></returns>
    public virtual SatReaderBase Fork() {
      // The clone shares the same stream and position, but starts with no inner reader.
      return CreateSibling(baseHandler, adapterContainer, version, stream);
    }

    /// <summary>
    /// Gets the entity with the given index.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public SatEntity this[int index] {
      get {
        return baseHandler[index];
      }
    }

    /// <summary>
    /// Registers a callback for the entity with the given index.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="callback"></param>
    public void RegisterEntity(int index, SatEntityHandler callback) {
      baseHandler.RegisterEntity(index, callback);
    }

    /// <summary>
    /// Gets the sub entity with the given index.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public SatSubEntity SubEntity(int index) {
      return adapterContainer.SubEntity(index);
    }

    /// <summary>
    /// Registers the next sub entity.
    /// </summary>
    /// <param name="subEntity"></param>
    public void RegisterNextSubEntity(SatSubEntity subEntity) {
      adapterContainer.RegisterNextSubEntity(subEntity);
    }

    /// <summary>
    /// Sub entity indices are not known to this reader.
    /// </summary>
    /// <param name="subEntity"></param>
    public int SubEntityIndex(SatSubEntity subEntity) {
      // Always -1, as this reader keeps no sub entity indices.
      return -1;
    }

    /// <summary>
    /// The separator between the parts of a level 2 identifier.
    /// </summary>
    public const char LevelSeparator = '-';

    private readonly IEntityReader baseHandler;
    private readonly ISubEntityRegistry adapterContainer;
    private readonly int version;
    private readonly MemoryStream stream;
    /// <summary>
    /// Optional; every read step tests it for null before calling it.
    /// </summary>
    private Action<TraceKind, object> missingHandlerMethod;
    /// <summary>
    /// The inner reader to which reading is delegated after a literal character string.
    /// </summary>
    private SatReaderBase adapter;
  }
}
