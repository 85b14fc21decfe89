using System.Collections.Generic;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Collections.Generic;

namespace QUAVIRA.Cad.Model.Tables;

/// <summary>
/// Visitor used to collect attribute definitions in visitor pattern.
/// </summary>
internal class AttributeDefinitionCollector : BasicEntityVisitor
{
  /// <summary>
  /// Collects every attribute definition the visited entities pass to this visitor.
  /// </summary>
  public override void Visit(DxfAttributeDefinition entity)
  {
    // Every visited definition is kept in visit order; duplicates are not filtered.
    attributeDefinitions.Add(entity);
  }

  /// <summary>
  /// Gets the result of the search.
  /// </summary>
  /// <value>
  /// The collection of attribute definitions.
  /// </value>
  public List<DxfAttributeDefinition> Attributes => attributeDefinitions;

  /// <summary>
  /// The collection of attribute definitions.
  /// </summary>
  private readonly List<DxfAttributeDefinition> attributeDefinitions =
    [];
}

/// <summary>
/// Visitor to find an attribute definition with a certain tag.
/// </summary>
internal class AttributeDefinitionFinder : BasicEntityVisitor
{
  /// <summary>
  /// Initializes a new instance of the <see cref="AttributeDefinitionFinder"/> class.
  /// </summary>
  /// <param name="tag">The attribute definition tag.</param>
  public AttributeDefinitionFinder(string tag)
  {
    this.tag = tag;
  }

  /// <summary>
  /// Gets the found attribute definition.
  /// </summary>
  /// <value>
  /// The found attribute definition.
  /// </value>
  public DxfAttributeDefinition Match => result;

  /// <summary>
  /// Visits the specified attribute definition entity.
  /// </summary>
  /// <param name="entity">The attribute definition to visit.</param>
  public override void Visit(DxfAttributeDefinition entity)
  {
    // Comparison is ordinal and case sensitive; a null tag matches only a definition whose tag
    // string is null.
    if (tag == entity.TagString)
      result = entity;
  }

  /// <summary>
  /// Finds the attribute definition of the specified collection of entities
  /// with the specified tag.
  /// </summary>
  /// <param name="tag">The tag.</param>
  /// <param name="entities">The entities.</param>
  /// <returns>
  /// The found attribute definition.
  /// </returns>
  public static DxfAttributeDefinition FindByTag(
    string tag, IEnumerable<DxfEntity> entities)
  {
    AttributeDefinitionFinder visitor = new(tag);
    foreach (DxfEntity entity in entities)
    {
      entity.Accept(visitor);
      // Stop at the first entity that produced a match, so later entities are never visited and
      // the earliest definition with the tag wins.
      if (visitor.Match != null)
        break;
    }
    // Null when no visited entity holds a definition with the tag, including when the sequence is
    // empty.
    return visitor.Match;
  }

  /// <summary>
  /// The attribute definition tag.
  /// </summary>
  private readonly string tag;

  /// <summary>
  /// The result of the search.
  /// </summary>
  private DxfAttributeDefinition result;
}

/// <summary>
/// A collection of <see cref="DxfBlock">block definitions</see>.
/// </summary>
public class DxfBlockCollection : 
  ActiveNonUniqueKeyedCollection<string, DxfBlock> 
{
  /// <summary>
  /// Initializes a new instance of the <see cref="DxfBlockCollection"/> class.
  /// </summary>
  public DxfBlockCollection()
    : base(new CaseInsensitiveStringComparer())
  {
  }

  /// <summary>
  /// The block name is the key, compared ignoring case, and several blocks may share one name.
  /// </summary>
  protected override string GetKeyForItem(DxfBlock block)
  {
    return block.Name;
  }
}
