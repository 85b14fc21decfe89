using System;
using System.Buffers;
using System.Collections.Generic;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.IO.Dwg;

namespace QUAVIRA.Cad.Model.Acis;

/// <summary>
/// Wraps an ACIS sub-entity.
/// </summary>
public class AcisSubEntity
{
	private int dwgObjectType;

	private int dataSizeInBits;

	private List<byte> binaryData;

	/// <summary>
	/// Gets or sets the DWG object type.
	/// </summary>
	public int DwgObjectType
	{
		get
		{
			return dwgObjectType;
		}
		set
		{
			dwgObjectType = value;
		}
	}

	/// <summary>
	/// Gets or sets the data size in bits.
	/// </summary>
	public int DataSizeInBits
	{
		get
		{
			return dataSizeInBits;
		}
		set
		{
			dataSizeInBits = value;
		}
	}

	/// <summary>
	/// Gets or sets the binary data.
	/// </summary>
	public List<byte> BinaryData
	{
		get
		{
			return binaryData;
		}
		set
		{
			binaryData = value;
		}
	}

	/// <summary>
	/// Returns a clone of this instance.
	/// </summary>
	/// <returns>A clone of this instance.</returns>
	public AcisSubEntity Clone()
	{
		AcisSubEntity acisSubEntity = new AcisSubEntity();
		acisSubEntity.CopyFrom(this);
		return acisSubEntity;
	}

	/// <summary>
	/// Copies all properties from the provided object.
	/// </summary>
	/// <param name="from">An <see cref="T:QUAVIRA.Cad.Model.Acis.AcisSubEntity" />.</param>
	public void CopyFrom(AcisSubEntity from)
	{
		dwgObjectType = from.dwgObjectType;
		dataSizeInBits = from.dataSizeInBits;
		if (from.binaryData == null)
		{
			binaryData = null;
		}
		else
		{
			// Copies the list, so a clone and its source never share byte storage.
			binaryData = new List<byte>(from.binaryData);
		}
	}

	internal void AppendBinaryData(IList<byte> data)
	{
		if (binaryData == null)
		{
			binaryData = new List<byte>();
		}
		int i = 0;
		// Copies all bytes but the last, which mirrors the one extra trailing byte WriteToDxf
		// appends. Empty input adds nothing.
		for (int count = data.Count - 1; i < count; i++)
		{
			binaryData.Add(data[i]);
		}
	}

	internal void WriteToDxf(DxfWriter writer, int typeGroupCode = 90)
	{
		// With the default typeGroupCode, both values are written under group 90.
		writer.WriteValue(typeGroupCode, dwgObjectType);
		writer.WriteValue(90, dataSizeInBits);
		if (binaryData != null)
		{
			// The output is one byte longer than the data, with a fixed marker byte appended at
			// the end.
			byte[] array = new byte[binaryData.Count + 1];
			binaryData.CopyTo(array);
			array[array.Length - 1] = 204;
			writer.WriteValue(310, array);
		}
	}

	internal void ReadFromDwg(DwgBitReader reader)
	{
		dwgObjectType = reader.ReadBitLong();
		dataSizeInBits = reader.ReadBitLong();
		// Rounds bits up to whole bytes: 13 bits reads 2 bytes. A size of 0 or less leaves
		// binaryData unchanged.
		if (dataSizeInBits > 0)
		{
			binaryData = new List<byte>(reader.ReadBytes((dataSizeInBits + 7) / 8));
		}
	}

	internal void WriteToDwg(DwgBitWriter writer)
	{
		writer.WriteBitLong(dwgObjectType);
		writer.WriteBitLong(dataSizeInBits);
		if (binaryData != null)
		{
			// Writes the whole list regardless of DataSizeInBits, so the two must be kept
			// consistent by the caller.
			writer.WriteBytes(binaryData.ToArray());
		}
	}
}
