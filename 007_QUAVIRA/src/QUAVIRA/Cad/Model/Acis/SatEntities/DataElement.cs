using System.Collections.Generic;
using QUAVIRA.Cad.Model.Acis.SatEntities.Attributes;

namespace QUAVIRA.Cad.Model.Acis.SatEntities;

/// <summary>
/// Base class of <see cref="UnknownDataElement{T}"/>.
/// </summary>
public class UnknownDataElementBase
{
	#region internal UnknownDataElementBase(BinarySatReader.DataType type)

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="type"></param>
	internal UnknownDataElementBase(BinarySatReader.DataType type)
	{
		dataType = type;
	}

	#endregion

	#region internal BinarySatReader.DataType dataType;

	/// <summary>
	/// Type of data element.
	/// </summary>
	internal BinarySatReader.DataType dataType;

	#endregion
}

/// <summary>
/// Data element that could not be interpreted.
/// </summary>
public class UnknownDataElement<T> :
	UnknownDataElementBase
{
	#region internal UnknownDataElement(BinarySatReader.DataType type, T value)

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="type"></param>
	/// <param name="value"></param>
	internal UnknownDataElement(BinarySatReader.DataType type, T value) :
		base(type)
	{
		this.value = value;
	}

	#endregion

	#region public T value;

	/// <summary>
	/// The content of this data element.
	/// </summary>
	public T value;

	#endregion
}

/// <summary>
/// Represents an entity whose type could not be recognized.
/// </summary>
public class UnknownSatEntity : SatGraphicalEntity
{
	#region public UnknownSatEntity(string entityType, SatEntity basicEntity)

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="entityType"></param>
	/// <param name="basicEntity"></param>
	public UnknownSatEntity(string entityType, SatEntity basicEntity)
	{
		this.entityType = entityType;
		this.basicEntity = basicEntity;
		basicEntity.MarkVisited();
	}

	#endregion

	#region public override string GetTag(int version)

	/// <summary>
	/// Returns <see cref="EntityType"/> value.
	/// </summary>
	/// <returns><see cref="EntityType"/>.</returns>
	public override string GetTag(int version)
	{
		return entityType;
	}

	#endregion

	#region internal override void ReadFields(SatReaderBase input)

	/// <summary>
	/// Read this entity from <paramref name="input"/> stream.
	/// </summary>
	/// <param name="input">
	/// An <see cref="SatReaderBase"/> from which the attribute of this entity can be read.
	/// </param>
	internal override void ReadFields(SatReaderBase input)
	{
		// The wrapped entity reads the common fields. Everything after them is kept as raw
		// elements so the record can be written back unchanged.
		basicEntity.ReadFields(input);
		elements = new List<UnknownDataElementBase>();
		// The returned flag is not interpreted here. It is stored only to pass back to
		// WriteUnknownData.
		dataFlag = input.ReadUnknownData(ref elements);
		foreach (
			var
				element in
				elements
		)
			if (element.dataType == BinarySatReader.DataType.Pointer)
			{
				int
					pointerIndex = ((UnknownDataElement<int>) element).value;
				// -1 is a null pointer. It still adds a flag, so resolvedPointers holds one flag
				// per pointer element, in element order.
				if (pointerIndex != -1)
				{
					// A pointer value is replaced by the target's Index rather than kept as the
					// index read from the file.
					SatEntity?
						targetEntity =
							input[(pointerIndex)];
					if (targetEntity == null)
					{
						// The target is not available yet, so the callback rewrites the pointer
						// later. Several elements may hold the same index, so the callback changes
						// only the first still-unresolved pointer with a matching value. For
						// example, with pointers [7, 7] both pending, the first callback marks
						// pointer 0 and the second marks pointer 1.
						input.RegisterEntity(pointerIndex,
							entity =>
							{
								// pointerNr counts only pointer elements, so it indexes
								// resolvedPointers and not elements.
								int pointerNr = 0;
								foreach
								(
									var
										element2 in
										elements
								)
									if (element2.dataType == BinarySatReader.DataType.Pointer)
									{
										int
											elementIndex = ((UnknownDataElement<int>) element2).value;
										if (elementIndex == pointerIndex && !resolvedPointers[pointerNr])
										{
											resolvedPointers[pointerNr] = true;
											((UnknownDataElement<int>) element2).value = entity.Index;
										}

										pointerNr++;
									}
							}
						);
						// The pending flag is added here, in the same element order that the
						// callback walks.
						resolvedPointers.Add(false);
					}
					else
					{
						((UnknownDataElement<int>) element).value = targetEntity.Index;
						resolvedPointers.Add(true);
					}
				}
				else
					resolvedPointers.Add(true);
			}
	}

	#endregion

	#region internal override void WriteFields(SatWriterBase output)

	/// <summary>
	/// Emit the content of this object to <paramref name="output"/> stream.
	/// </summary>
	/// <param name="output">
	/// An <see cref="SatWriterBase"/> to which the content of this object must be written.
	/// </param>
	internal override void WriteFields(SatWriterBase output)
	{
		// Written in the same order as read: the wrapped entity's fields first, then the raw
		// elements with the flag read alongside them.
		basicEntity.WriteFields(output);
		output.WriteUnknownData(elements, dataFlag);
	}

	#endregion

	#region public override int Index

	/// <summary>
	/// Index of this entity in list of entities.
	/// <br />
	/// Just delegated to <see cref="BasicEntity"/>.
	/// </summary>
	public override int Index
	{
		// Index lives on the wrapped entity, so the index used to resolve pointers and the entity
		// list stay the same value.
		get => basicEntity.Index;
		set => basicEntity.Index = value;
	}

	#endregion

	#region public override SatAttribute Attribute

	/// <summary>
	/// The optional <see cref="SatAttribute">Attribute</see> of this entity.
	/// <br />
	/// Just delegated to <see cref="BasicEntity"/>.
	/// </summary>
	public override SatAttribute Attribute
	{
		get => basicEntity.Attribute;
		set => basicEntity.Attribute = value;
	}

	#endregion

	#region public override int SomeValue

	/// <summary>
	/// Unknown value - always 0 on input.
	/// <br />
	/// Just delegated to <see cref="BasicEntity"/>.
	/// </summary>
	public override int SomeValue => basicEntity.SomeValue;

	#endregion

	#region public string EntityType

	/// <summary>
	/// The type of entity.
	/// </summary>
	public string EntityType => entityType;

	#endregion

	#region public SatEntity BasicEntity

	/// <summary>
	/// The basic entity.
	/// </summary>
	public SatEntity BasicEntity => basicEntity;

	#endregion

	#region private List<UnknownDataElementBase> elements;

	/// <summary>
	/// The data elements of this entity that could not be interpreted.
	/// </summary>
	private List<UnknownDataElementBase> elements;

	#endregion

	#region private bool dataFlag;

	/// <summary>
	/// Flag returned when reading the data elements, passed back when writing them.
	/// </summary>
	private bool dataFlag;

	#endregion

	#region private readonly string entityType;

	/// <summary>
	/// The type of entity.
	/// </summary>
	private readonly string entityType;

	#endregion

	#region private readonly SatEntity basicEntity;

	/// <summary>
	/// The basic entity.
	/// </summary>
	private readonly SatEntity basicEntity;

	#endregion

	#region private List<bool> resolvedPointers;

	/// <summary>
	/// For <see cref="BinarySatReader.DataType.Pointer"/> elements: whether the pointer has been resolved.
	/// </summary>
	private List<bool> resolvedPointers = new List<bool>();

	#endregion
}
