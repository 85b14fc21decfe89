/*
 * Maps a reference held by an object being cloned from CloneContext.SourceModel onto an equivalent
 * object in CloneContext.TargetModel. Most resolvers follow one path: null in gives null, and a
 * same-model clone returns the input. Otherwise they reuse an earlier clone recorded in the
 * context, then look for a match by name in the target. If nothing matches,
 * context.ReferenceResolutionType decides: clone the source and, unless CloneExact is set,
 * register the clone in the target; fall back to a target default or null; or throw DxfException.
 * Blocks add forced cloning and clash renaming, and dictionary-held objects are matched by their
 * dictionary entry key.
 */
#pragma warning disable 1591

namespace QUAVIRA.Cad.Model
{
	internal static class CloneResolver
	{
		/// <summary>
		/// Returns the block the target should reference. With forceClone set, the same-model
		/// shortcut and the search of the target by name are both skipped, so only an earlier clone
		/// from this context can stop a new copy. onNameClash, when given, gets a chance to act on
		/// a clone whose name is already taken before the clone is handed to the target model.
		/// </summary>
		internal static global::QUAVIRA.Cad.Model.Tables.DxfBlock ResolveBlock(CloneContext context, global::QUAVIRA.Cad.Model.Tables.DxfBlock block, bool forceClone, System.Action<global::QUAVIRA.Cad.Model.Tables.DxfBlock, System.Collections.Generic.IList<DxfMessage>> onNameClash = null)
		{
			if (block == null)
			{
				return null;
			}
			// Within one model the block is shared rather than copied, unless the caller forces a
			// copy.
			if (!forceClone && context.SourceModel == context.TargetModel)
			{
				return block;
			}
			// A block already cloned in this context is reused, so repeated references to one
			// source block resolve to one target block.
			global::QUAVIRA.Cad.Model.Tables.DxfBlock result = (global::QUAVIRA.Cad.Model.Tables.DxfBlock) context.GetExistingClone(block);
			string name = block.Name;
			// The target is only searched by name for a non-forced clone of a block whose IsAnonymous
			// flag is clear; when IsAnonymous is set or the clone is forced, only an earlier clone from
			// this context is reused.
			if (result == null && !block.IsAnonymous && !forceClone)
			{
				context.TargetModel.Blocks.TryGetValue(name, out result);
				// With RenameClashingBlocks set, a same-named target block is not reused. A fresh
				// unique name is made and the match is dropped, so the code below clones the
				// source under the new name. For example, a source "Door" meeting a target "Door"
				// becomes a clone named "Door1", or the next free name.
				if (result != null && context.RenameClashingBlocks && context.SourceModel != context.TargetModel)
				{
					name = MakeUniqueBlockName(context.TargetModel.Blocks, name, context.TargetModel.Header.ExtendedNames);
					result = null;
				}
			}
			if (result == null)
			{
				switch (context.ReferenceResolutionType)
				{
				// IgnoreMissing leaves result null, so the caller gets no block.
				case ReferenceResolutionType.IgnoreMissing:
					break;
				case ReferenceResolutionType.CloneMissing:
					global::QUAVIRA.Cad.Model.Tables.DxfBlock clone = (global::QUAVIRA.Cad.Model.Tables.DxfBlock) block.Clone(context);
					// The clone takes the resolved name, which differs from the source name only
					// after a clash rename above.
					clone.Name = name;
					// With CloneExact set, the clone is returned without being added to the target
					// model, and no clash callback runs.
					if (!context.CloneExact)
					{
						if (onNameClash != null)
						{
							// The clash check looks in the anonymous-block set when the clone's
							// IsAnonymous flag is set and in the named blocks otherwise; the callback
							// runs before the clone is added to the target model.
							if (clone.IsAnonymous)
							{
								// Anonymous and named blocks are checked in separate target
								// collections, so a clash is reported only against blocks of the
								// same kind.
								if (context.TargetModel.AnonymousBlocks.Contains(name))
								{
									onNameClash(clone, context.Messages);
								}
							}
							else if (context.TargetModel.Blocks.Contains(name))
							{
								onNameClash(clone, context.Messages);
							}
						}
						global::QUAVIRA.Cad.Model.Tables.DxfBlock existingBlock;
						// Hands the clone to the target model's InitBlockEndEntity; the block it
						// reports through existingBlock is not used here.
						context.TargetModel.InitBlockEndEntity(clone, null, false, out existingBlock);
					}
					result = clone;
					break;
				case ReferenceResolutionType.FailOnMissing:
					// The message is built from the resolved name, which is the renamed one if a
					// clash rename happened.
					throw new global::QUAVIRA.Cad.Base.DxfException(string.Format(StringLookup.GetString(1943), (object) name));
				}
			}
			return result;
		}

		/// <summary>
		/// Builds a block name not present in blocks, comparing case-insensitively. A trailing run
		/// of decimal digits is treated as a counter to continue. Any other name gets a hexadecimal
		/// counter starting at 1. The result never exceeds 31 characters, or 255 when longNames is
		/// set.
		/// </summary>
		internal static string MakeUniqueBlockName(global::QUAVIRA.Cad.Model.Tables.DxfBlockCollection blocks, string name, bool longNames)
		{
			// The case-insensitive comparer means "DOOR1" counts as taken when "door1" exists.
			System.Collections.Generic.SortedSet<string> existingNames = new System.Collections.Generic.SortedSet<string>(new global::QUAVIRA.Cad.Base.CaseInsensitiveStringComparer());
			foreach (string key in blocks.Keys)
			{
				existingNames.Add(key);
			}
			int maxLength;
			if (longNames)
			{
				maxLength = 255;
			}
			else
			{
				maxLength = 31;
			}
			string candidate = name;
			int radix = 10;
			uint counter = 1U;
			string prefix;
			// Trailing digits are split off. "Door12" scans back to index 3, steps forward to 4,
			// and gives prefix "Door" and counter 12. The first candidate tried is therefore
			// "Door12" itself, and then "Door13".
			if (char.IsDigit(candidate[candidate.Length - 1]))
			{
				int index = candidate.Length - 2;
				while (index >= 0 && char.IsDigit(candidate[index]))
				{
					index--;
				}
				index++;
				try
				{
					counter = System.Convert.ToUInt32(candidate.Substring(index));
					prefix = candidate.Substring(0, index);
				}
				catch (System.OverflowException)
				{
					counter = 1U;
					prefix = candidate + StringLookup.GetString(1868);
				}
			}
			else
			{
				// Names without a trailing digit count in hexadecimal: "Door" yields "Door1"
				// through "Door9", then "Doora", because Convert.ToString with base 16 writes
				// lowercase digits.
				radix = 16;
				prefix = candidate;
			}
			do
			{
				string suffix = System.Convert.ToString((long) counter, radix);
				candidate = prefix + suffix;
				// Overlong candidates are cut from the prefix end so the suffix survives. With 31
				// allowed characters and suffix "1a", the prefix keeps its first 29 characters.
				// The shortened prefix stays in use for later tries.
				if (candidate.Length > maxLength)
				{
					prefix = prefix.Substring(0, maxLength - suffix.Length);
					candidate = prefix + suffix;
				}
				counter++;
			}
			while (existingNames.Contains(candidate));
			return candidate;
		}

		/// <summary>
		/// Resolves a layer. An unmatched layer falls back to the target's ZeroLayer under
		/// IgnoreMissing rather than to null.
		/// </summary>
		internal static global::QUAVIRA.Cad.Model.Tables.DxfLayer ResolveLayer(CloneContext context, global::QUAVIRA.Cad.Model.Tables.DxfLayer layer)
		{
			if (layer == null)
			{
				return null;
			}
			// A nameless layer is rejected before the same-model shortcut, so it throws even when
			// no cloning takes place.
			if (layer.Name == null)
			{
				throw new System.Exception(StringLookup.GetString(1848));
			}
			if (context.SourceModel == context.TargetModel)
			{
				return layer;
			}
			// An earlier clone takes priority; only without one is the target searched by name
			// through GetLayerWithName.
			global::QUAVIRA.Cad.Model.Tables.DxfLayer result = (global::QUAVIRA.Cad.Model.Tables.DxfLayer) context.GetExistingClone(layer) ?? context.TargetModel.GetLayerWithName(layer.Name);
			if (result == null)
			{
				switch (context.ReferenceResolutionType)
				{
				case ReferenceResolutionType.CloneMissing:
					global::QUAVIRA.Cad.Model.Tables.DxfLayer clone = (global::QUAVIRA.Cad.Model.Tables.DxfLayer) layer.Clone(context);
					if (!context.CloneExact)
					{
						context.TargetModel.Layers.Add(clone);
					}
					result = clone;
					break;
				case ReferenceResolutionType.IgnoreMissing:
					result = context.TargetModel.ZeroLayer;
					break;
				case ReferenceResolutionType.FailOnMissing:
					throw new global::QUAVIRA.Cad.Base.DxfException(string.Format(StringLookup.GetString(1819), (object) layer.Name));
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves a text style. Under IgnoreMissing an unmatched style becomes the target's
		/// DefaultTextStyle, so the result is not null there.
		/// </summary>
		internal static global::QUAVIRA.Cad.Model.Tables.DxfTextStyle ResolveTextStyle(CloneContext context, global::QUAVIRA.Cad.Model.Tables.DxfTextStyle textStyle)
		{
			if (textStyle == null)
			{
				return null;
			}
			// Like the other named tables, a null name throws a plain Exception rather than a
			// DxfException.
			if (textStyle.Name == null)
			{
				throw new System.Exception(StringLookup.GetString(14557));
			}
			if (context.SourceModel == context.TargetModel)
			{
				return textStyle;
			}
			global::QUAVIRA.Cad.Model.Tables.DxfTextStyle result = (global::QUAVIRA.Cad.Model.Tables.DxfTextStyle) context.GetExistingClone(textStyle);
			if (result == null)
			{
				// The name lookup runs only when this context has not already cloned the style.
				context.TargetModel.TextStyles.TryGetValue(textStyle.Name, out result);
			}
			if (result == null)
			{
				switch (context.ReferenceResolutionType)
				{
				case ReferenceResolutionType.CloneMissing:
					global::QUAVIRA.Cad.Model.Tables.DxfTextStyle clone = (global::QUAVIRA.Cad.Model.Tables.DxfTextStyle) textStyle.Clone(context);
					if (!context.CloneExact)
					{
						context.TargetModel.TextStyles.Add(clone);
					}
					result = clone;
					break;
				case ReferenceResolutionType.IgnoreMissing:
					result = context.TargetModel.DefaultTextStyle;
					break;
				case ReferenceResolutionType.FailOnMissing:
					throw new global::QUAVIRA.Cad.Base.DxfException(string.Format(StringLookup.GetString(14514), (object) textStyle.Name));
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves a line type. An unmatched line type falls back to the target's
		/// ContinuousLineType under IgnoreMissing.
		/// </summary>
		internal static global::QUAVIRA.Cad.Model.Tables.DxfLineType ResolveLineType(CloneContext context, global::QUAVIRA.Cad.Model.Tables.DxfLineType lineType)
		{
			if (lineType == null)
			{
				return null;
			}
			if (lineType.Name == null)
			{
				throw new System.Exception(StringLookup.GetString(14443));
			}
			if (context.SourceModel == context.TargetModel)
			{
				return lineType;
			}
			global::QUAVIRA.Cad.Model.Tables.DxfLineType result = (global::QUAVIRA.Cad.Model.Tables.DxfLineType) context.GetExistingClone(lineType);
			if (result == null)
			{
				// The target is searched through GetLineTypeWithName rather than through the
				// LineTypes collection directly.
				result = context.TargetModel.GetLineTypeWithName(lineType.Name);
			}
			if (result == null)
			{
				switch (context.ReferenceResolutionType)
				{
				case ReferenceResolutionType.CloneMissing:
					global::QUAVIRA.Cad.Model.Tables.DxfLineType clone = (global::QUAVIRA.Cad.Model.Tables.DxfLineType) lineType.Clone(context);
					if (!context.CloneExact)
					{
						context.TargetModel.LineTypes.Add(clone);
					}
					result = clone;
					break;
				case ReferenceResolutionType.IgnoreMissing:
					result = context.TargetModel.ContinuousLineType;
					break;
				case ReferenceResolutionType.FailOnMissing:
					throw new global::QUAVIRA.Cad.Base.DxfException(string.Format(StringLookup.GetString(14395), (object) lineType.Name));
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves a UCS. Only a named UCS is matched or registered in the target.
		/// </summary>
		internal static global::QUAVIRA.Cad.Model.Tables.DxfUcs ResolveUcs(CloneContext context, global::QUAVIRA.Cad.Model.Tables.DxfUcs ucs)
		{
			if (ucs == null)
			{
				return null;
			}
			if (context.SourceModel == context.TargetModel)
			{
				return ucs;
			}
			global::QUAVIRA.Cad.Model.Tables.DxfUcs result;
			// A named UCS goes through reuse, name lookup and the resolution type. IgnoreMissing
			// yields null there.
			if (ucs.Name != null)
			{
				result = (global::QUAVIRA.Cad.Model.Tables.DxfUcs) context.GetExistingClone(ucs);
				if (result == null)
				{
					result = context.TargetModel.GetUcsWithName(ucs.Name);
				}
				if (result == null)
				{
					switch (context.ReferenceResolutionType)
					{
					case ReferenceResolutionType.IgnoreMissing:
						break;
					case ReferenceResolutionType.CloneMissing:
						global::QUAVIRA.Cad.Model.Tables.DxfUcs clone = (global::QUAVIRA.Cad.Model.Tables.DxfUcs) ucs.Clone(context);
						if (!context.CloneExact)
						{
							context.TargetModel.UcsCollection.Add(clone);
						}
						result = clone;
						break;
					case ReferenceResolutionType.FailOnMissing:
						throw new global::QUAVIRA.Cad.Base.DxfException(string.Format(StringLookup.GetString(14828), (object) ucs.Name));
					}
				}
			}
			else
			{
				// An unnamed UCS is cloned on every call, whatever the resolution type. It is not
				// looked up, reused from this context, or added to the target's UcsCollection.
				result = (global::QUAVIRA.Cad.Model.Tables.DxfUcs) ucs.Clone(context);
			}
			return result;
		}

		/// <summary>
		/// Resolves an application id by name in the target AppIds table. IgnoreMissing yields null
		/// when nothing matches.
		/// </summary>
		internal static global::QUAVIRA.Cad.Model.Tables.DxfAppId ResolveAppId(CloneContext context, global::QUAVIRA.Cad.Model.Tables.DxfAppId appId)
		{
			if (appId == null)
			{
				return null;
			}
			if (appId.Name == null)
			{
				throw new System.Exception(StringLookup.GetString(14760));
			}
			if (context.SourceModel == context.TargetModel)
			{
				return appId;
			}
			global::QUAVIRA.Cad.Model.Tables.DxfAppId result = (global::QUAVIRA.Cad.Model.Tables.DxfAppId) context.GetExistingClone(appId);
			if (result == null)
			{
				context.TargetModel.AppIds.TryGetValue(appId.Name, out result);
			}
			if (result == null)
			{
				switch (context.ReferenceResolutionType)
				{
				case ReferenceResolutionType.IgnoreMissing:
					break;
				case ReferenceResolutionType.CloneMissing:
					global::QUAVIRA.Cad.Model.Tables.DxfAppId clone = (global::QUAVIRA.Cad.Model.Tables.DxfAppId) appId.Clone(context);
					if (!context.CloneExact)
					{
						context.TargetModel.AppIds.Add(clone);
					}
					result = clone;
					break;
				case ReferenceResolutionType.FailOnMissing:
					throw new global::QUAVIRA.Cad.Base.DxfException(string.Format(StringLookup.GetString(14696), (object) appId.Name));
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves a table style by name in the target TableStyles collection. IgnoreMissing
		/// yields null when nothing matches.
		/// </summary>
		internal static QUAVIRA.Cad.Model.Objects.DxfTableStyle ResolveTableStyle(CloneContext context, QUAVIRA.Cad.Model.Objects.DxfTableStyle tableStyle)
		{
			if (tableStyle == null)
			{
				return null;
			}
			if (tableStyle.Name == null)
			{
				throw new System.Exception(StringLookup.GetString(15019));
			}
			if (context.SourceModel == context.TargetModel)
			{
				return tableStyle;
			}
			QUAVIRA.Cad.Model.Objects.DxfTableStyle result = (QUAVIRA.Cad.Model.Objects.DxfTableStyle) context.GetExistingClone(tableStyle);
			if (result == null)
			{
				context.TargetModel.TableStyles.TryGetValue(tableStyle.Name, out result);
			}
			if (result == null)
			{
				switch (context.ReferenceResolutionType)
				{
				case ReferenceResolutionType.IgnoreMissing:
					break;
				case ReferenceResolutionType.CloneMissing:
					QUAVIRA.Cad.Model.Objects.DxfTableStyle clone = (QUAVIRA.Cad.Model.Objects.DxfTableStyle) tableStyle.Clone(context);
					if (!context.CloneExact)
					{
						context.TargetModel.TableStyles.Add(clone);
					}
					result = clone;
					break;
				case ReferenceResolutionType.FailOnMissing:
					throw new global::QUAVIRA.Cad.Base.DxfException(string.Format(StringLookup.GetString(16140), (object) tableStyle.Name));
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves a dimension style by name in the target DimensionStyles table. IgnoreMissing
		/// yields null when nothing matches.
		/// </summary>
		internal static global::QUAVIRA.Cad.Model.Tables.DxfDimensionStyle ResolveDimensionStyle(CloneContext context, global::QUAVIRA.Cad.Model.Tables.DxfDimensionStyle dimensionStyle)
		{
			if (dimensionStyle == null)
			{
				return null;
			}
			if (dimensionStyle.Name == null)
			{
				throw new System.Exception(StringLookup.GetString(12463));
			}
			if (context.SourceModel == context.TargetModel)
			{
				return dimensionStyle;
			}
			global::QUAVIRA.Cad.Model.Tables.DxfDimensionStyle result = (global::QUAVIRA.Cad.Model.Tables.DxfDimensionStyle) context.GetExistingClone(dimensionStyle);
			if (result == null)
			{
				context.TargetModel.DimensionStyles.TryGetValue(dimensionStyle.Name, out result);
			}
			if (result == null)
			{
				switch (context.ReferenceResolutionType)
				{
				case ReferenceResolutionType.IgnoreMissing:
					break;
				case ReferenceResolutionType.CloneMissing:
					global::QUAVIRA.Cad.Model.Tables.DxfDimensionStyle clone = (global::QUAVIRA.Cad.Model.Tables.DxfDimensionStyle) dimensionStyle.Clone(context);
					if (!context.CloneExact)
					{
						context.TargetModel.DimensionStyles.Add(clone);
					}
					result = clone;
					break;
				case ReferenceResolutionType.FailOnMissing:
					throw new global::QUAVIRA.Cad.Base.DxfException(string.Format(StringLookup.GetString(12403), (object) dimensionStyle.Name));
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves a view by name in the target Views table. IgnoreMissing yields null when
		/// nothing matches.
		/// </summary>
		internal static global::QUAVIRA.Cad.Model.Tables.DxfView ResolveView(CloneContext context, global::QUAVIRA.Cad.Model.Tables.DxfView view)
		{
			if (view == null)
			{
				return null;
			}
			if (view.Name == null)
			{
				throw new System.Exception(StringLookup.GetString(12320));
			}
			if (context.SourceModel == context.TargetModel)
			{
				return view;
			}
			global::QUAVIRA.Cad.Model.Tables.DxfView result = (global::QUAVIRA.Cad.Model.Tables.DxfView) context.GetExistingClone(view);
			if (result == null)
			{
				context.TargetModel.Views.TryGetValue(view.Name, out result);
			}
			if (result == null)
			{
				switch (context.ReferenceResolutionType)
				{
				case ReferenceResolutionType.IgnoreMissing:
					break;
				case ReferenceResolutionType.CloneMissing:
					global::QUAVIRA.Cad.Model.Tables.DxfView clone = (global::QUAVIRA.Cad.Model.Tables.DxfView) view.Clone(context);
					if (!context.CloneExact)
					{
						context.TargetModel.Views.Add(clone);
					}
					result = clone;
					break;
				case ReferenceResolutionType.FailOnMissing:
					throw new global::QUAVIRA.Cad.Base.DxfException(string.Format(StringLookup.GetString(12293), (object) view.Name));
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves a vport by name in the target VPorts table. IgnoreMissing yields null when
		/// nothing matches.
		/// </summary>
		internal static global::QUAVIRA.Cad.Model.Tables.DxfVPort ResolveVPort(CloneContext context, global::QUAVIRA.Cad.Model.Tables.DxfVPort vport)
		{
			if (vport == null)
			{
				return null;
			}
			if (vport.Name == null)
			{
				throw new System.Exception(StringLookup.GetString(12761));
			}
			if (context.SourceModel == context.TargetModel)
			{
				return vport;
			}
			global::QUAVIRA.Cad.Model.Tables.DxfVPort result = (global::QUAVIRA.Cad.Model.Tables.DxfVPort) context.GetExistingClone(vport);
			if (result == null)
			{
				context.TargetModel.VPorts.TryGetValue(vport.Name, out result);
			}
			if (result == null)
			{
				switch (context.ReferenceResolutionType)
				{
				case ReferenceResolutionType.IgnoreMissing:
					break;
				case ReferenceResolutionType.CloneMissing:
					global::QUAVIRA.Cad.Model.Tables.DxfVPort clone = (global::QUAVIRA.Cad.Model.Tables.DxfVPort) vport.Clone(context);
					if (!context.CloneExact)
					{
						context.TargetModel.VPorts.Add(clone);
					}
					result = clone;
					break;
				case ReferenceResolutionType.FailOnMissing:
					throw new global::QUAVIRA.Cad.Base.DxfException(string.Format(StringLookup.GetString(12692), (object) vport.Name));
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves a viewport entity header. Unlike the other resolvers it has no same-model
		/// shortcut, so even within one model it goes through GetExistingClone and a search of
		/// ViewportEntityHeaders by name.
		/// </summary>
		internal static global::QUAVIRA.Cad.Model.Tables.DxfViewportEntityHeader ResolveViewportEntityHeader(CloneContext context, global::QUAVIRA.Cad.Model.Tables.DxfViewportEntityHeader header)
		{
			if (header == null)
			{
				return null;
			}
			if (header.Name == null)
			{
				throw new System.Exception(StringLookup.GetString(12601));
			}
			global::QUAVIRA.Cad.Model.Tables.DxfViewportEntityHeader result = (global::QUAVIRA.Cad.Model.Tables.DxfViewportEntityHeader) context.GetExistingClone(header);
			if (result == null)
			{
				context.TargetModel.ViewportEntityHeaders.TryGetByName(header.Name, out result);
			}
			if (result == null)
			{
				switch (context.ReferenceResolutionType)
				{
				case ReferenceResolutionType.IgnoreMissing:
					break;
				case ReferenceResolutionType.CloneMissing:
					global::QUAVIRA.Cad.Model.Tables.DxfViewportEntityHeader clone = (global::QUAVIRA.Cad.Model.Tables.DxfViewportEntityHeader) header.Clone(context);
					if (!context.CloneExact)
					{
						context.TargetModel.ViewportEntityHeaders.Add(clone);
					}
					result = clone;
					break;
				case ReferenceResolutionType.FailOnMissing:
					throw new global::QUAVIRA.Cad.Base.DxfException(string.Format(StringLookup.GetString(13672), (object) header.Name));
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves a class registration. A target class matches only when both ApplicationName and
		/// CPlusPlusClassName are equal, and the first such class in the target list wins.
		/// </summary>
		internal static DxfClass ResolveClass(CloneContext context, DxfClass dxfClass)
		{
			// The matcher carries the source class into the predicate passed to FirstOrDefault.
			CloneResolver.ClassMatcher matcher = new CloneResolver.ClassMatcher();
			matcher.SourceClass = dxfClass;
			if (matcher.SourceClass == null)
			{
				return null;
			}
			// CPlusPlusClassName is required, since matching relies on it. A null ApplicationName
			// is allowed and matches a target class whose ApplicationName is also null.
			if (matcher.SourceClass.CPlusPlusClassName == null)
			{
				throw new System.Exception(StringLookup.GetString(13589));
			}
			if (context.SourceModel == context.TargetModel)
			{
				return matcher.SourceClass;
			}
			DxfClass result = (DxfClass) context.GetExistingClone(matcher.SourceClass);
			if (result == null)
			{
				result = System.Linq.Enumerable.FirstOrDefault(context.TargetModel.Classes, new System.Func<DxfClass, bool>(matcher.MatchesClass));
			}
			if (result == null)
			{
				switch (context.ReferenceResolutionType)
				{
				case ReferenceResolutionType.IgnoreMissing:
					break;
				case ReferenceResolutionType.CloneMissing:
					result = (DxfClass) matcher.SourceClass.Clone(context);
					if (!context.CloneExact)
					{
						context.TargetModel.Classes.Add(result);
					}
					break;
				case ReferenceResolutionType.FailOnMissing:
					// The failure message carries both parts of the class identity.
					throw new global::QUAVIRA.Cad.Base.DxfException(string.Format(StringLookup.GetString(13578), (object) matcher.SourceClass.ApplicationName, (object) matcher.SourceClass.CPlusPlusClassName));
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves a color object. Only colors whose Color.Name is non-empty are matched, by color
		/// book name and color name together.
		/// </summary>
		internal static QUAVIRA.Cad.Model.Objects.DxfColor ResolveColor(CloneContext context, QUAVIRA.Cad.Model.Objects.DxfColor color)
		{
			if (color == null)
			{
				return null;
			}
			if (context.SourceModel == context.TargetModel)
			{
				return color;
			}
			QUAVIRA.Cad.Model.Objects.DxfColor result = null;
			// A color with a null or empty name is not cloned or looked up. Across models it
			// resolves to null under every resolution type.
			if (!string.IsNullOrEmpty(color.Color.Name))
			{
				result = (QUAVIRA.Cad.Model.Objects.DxfColor) context.GetExistingClone(color);
				if (result == null)
				{
					result = context.TargetModel.Colors.GetColor(color.Color.ColorBookName, color.Color.Name);
				}
				if (result == null)
				{
					switch (context.ReferenceResolutionType)
					{
					case ReferenceResolutionType.IgnoreMissing:
						break;
					case ReferenceResolutionType.CloneMissing:
						QUAVIRA.Cad.Model.Objects.DxfColor clone = (QUAVIRA.Cad.Model.Objects.DxfColor) color.Clone(context);
						if (!context.CloneExact)
						{
							context.TargetModel.Colors.Add(clone);
						}
						result = clone;
						break;
					case ReferenceResolutionType.FailOnMissing:
						throw new global::QUAVIRA.Cad.Base.DxfException(string.Format(StringLookup.GetString(14007), (object) color.Color.ColorBookName, (object) color.Color.Name));
					}
				}
			}
			return result;
		}

		internal static QUAVIRA.Cad.Model.Objects.DxfMaterial ResolveMaterial(CloneContext context, QUAVIRA.Cad.Model.Objects.DxfMaterial material)
		{
			// Materials are looked up as named objects in the root-dictionary entry whose name
			// comes from this lookup string.
			return CloneResolver.ResolveNamedObject<QUAVIRA.Cad.Model.Objects.DxfMaterial>(context, material, StringLookup.GetString(13938));
		}

		internal static QUAVIRA.Cad.Model.Objects.DxfMLeaderStyle ResolveMLeaderStyle(CloneContext context, QUAVIRA.Cad.Model.Objects.DxfMLeaderStyle mleaderStyle)
		{
			// Multileader styles use the same named-object path, under their own dictionary name.
			return CloneResolver.ResolveNamedObject<QUAVIRA.Cad.Model.Objects.DxfMLeaderStyle>(context, mleaderStyle, StringLookup.GetString(13924));
		}

		internal static QUAVIRA.Cad.Model.Objects.DxfPlaceHolder ResolvePlaceHolder(CloneContext context, QUAVIRA.Cad.Model.Objects.DxfPlaceHolder placeHolder)
		{
			// Placeholders go through ResolveObject, which keys only on their entry name in the
			// source dictionary, not on an object name.
			return CloneResolver.ResolveObject<QUAVIRA.Cad.Model.Objects.DxfPlaceHolder>(context, placeHolder, StringLookup.GetString(13906));
		}

		internal static QUAVIRA.Cad.Model.Objects.Annotations.DxfScale ResolveScale(CloneContext context, QUAVIRA.Cad.Model.Objects.Annotations.DxfScale scale)
		{
			// Scales use the named-object path, under their own dictionary name.
			return CloneResolver.ResolveNamedObject<QUAVIRA.Cad.Model.Objects.Annotations.DxfScale>(context, scale, StringLookup.GetString(13903));
		}

		/// <summary>
		/// Resolves an object that lives as an entry of a named dictionary under the root
		/// dictionary, such as a material or a scale. A source with a null or empty Name resolves
		/// to null across models under every resolution type.
		/// </summary>
		internal static T0 ResolveNamedObject<T0>(CloneContext context, T0 source, string dictionaryName) where T0 : QUAVIRA.Cad.Model.Objects.DxfObject, INamedObject
		{
			if (source == null)
			{
				return default(T0);
			}
			if (context.SourceModel == context.TargetModel)
			{
				return source;
			}
			T0 result = default(T0);
			T0 clone;
			if (!string.IsNullOrEmpty(source.Name))
			{
				result = (T0) context.GetExistingClone(source);
				string entryName = null;
				if (result == null)
				{
					// With no such dictionary in the target, nothing can match. The source
					// dictionary is not consulted then, so entryName stays null.
					QUAVIRA.Cad.Model.Objects.DxfDictionary targetDictionary = (QUAVIRA.Cad.Model.Objects.DxfDictionary) context.TargetModel.DictionaryRoot.GetValueByName(dictionaryName);
					if (targetDictionary == null)
					{
						result = default(T0);
					}
					else
					{
						string lookupName = source.Name;
						QUAVIRA.Cad.Model.Objects.DxfDictionary sourceDictionary = (QUAVIRA.Cad.Model.Objects.DxfDictionary) context.SourceModel.DictionaryRoot.GetValueByName(dictionaryName);
						if (sourceDictionary != null)
						{
							// The key the source dictionary files this object under is preferred
							// over the object's Name, which may differ. For example, a scale named
							// "1:2" filed under "A0" is looked up in the target as "A0".
							entryName = sourceDictionary.GetEntryName(source);
							if (!string.IsNullOrEmpty(entryName))
							{
								lookupName = entryName;
							}
						}
						result = (T0) targetDictionary.GetValueByName(lookupName);
					}
				}
				if (result == null)
				{
					switch (context.ReferenceResolutionType)
					{
					case ReferenceResolutionType.IgnoreMissing:
						break;
					case ReferenceResolutionType.CloneMissing:
						clone = (T0) source.Clone(context);
						if (!context.CloneExact)
						{
							// The clone is filed under the source entry key when one was found,
							// otherwise under its own Name. GetOrAddDictionary supplies an empty
							// dictionary when the target lacks one.
							CloneResolver.GetOrAddDictionary(context, context.TargetModel.DictionaryRoot, dictionaryName).Entries.Add(entryName == null ? clone.Name : entryName, clone);
						}
						result = clone;
						break;
					case ReferenceResolutionType.FailOnMissing:
						throw new global::QUAVIRA.Cad.Base.DxfException(StringLookup.GetString(13872) + StringLookup.GetString(13840) + StringLookup.GetString(13854) + ((INamedObject) source).Name + StringLookup.GetString(13831));
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves an unnamed dictionary-held object purely by its entry key in the source
		/// dictionary. Nothing is found if either model lacks the dictionary.
		/// </summary>
		internal static T0 ResolveObject<T0>(CloneContext context, T0 source, string dictionaryName) where T0 : QUAVIRA.Cad.Model.Objects.DxfObject
		{
			if (source == null)
			{
				return default(T0);
			}
			if (context.SourceModel == context.TargetModel)
			{
				return source;
			}
			T0 result = default(T0);
			result = (T0) context.GetExistingClone(source);
			string entryName = null;
			if (result == null)
			{
				QUAVIRA.Cad.Model.Objects.DxfDictionary sourceDictionary = (QUAVIRA.Cad.Model.Objects.DxfDictionary) context.SourceModel.DictionaryRoot.GetValueByName(dictionaryName);
				if (sourceDictionary == null)
				{
					result = default(T0);
				}
				else
				{
					// The source entry key is read before the target dictionary is checked, so it
					// is available to CloneMissing below even when the target has no such
					// dictionary.
					entryName = sourceDictionary.GetEntryName(source);
					QUAVIRA.Cad.Model.Objects.DxfDictionary targetDictionary = (QUAVIRA.Cad.Model.Objects.DxfDictionary) context.TargetModel.DictionaryRoot.GetValueByName(dictionaryName);
					if (targetDictionary == null)
					{
						result = default(T0);
					}
					else
					{
						result = (T0) targetDictionary.GetValueByName(entryName);
					}
				}
			}
			if (result == null)
			{
				switch (context.ReferenceResolutionType)
				{
				case ReferenceResolutionType.IgnoreMissing:
					break;
				case ReferenceResolutionType.CloneMissing:
					T0 clone = (T0) source.Clone(context);
					if (!context.CloneExact)
					{
						// The clone is added under the same entry key it had in the source
						// dictionary, keeping the entry name stable across models.
						CloneResolver.GetOrAddDictionary(context, context.TargetModel.DictionaryRoot, dictionaryName).Entries.Add(entryName, clone);
					}
					result = clone;
					break;
				case ReferenceResolutionType.FailOnMissing:
					throw new global::QUAVIRA.Cad.Base.DxfException(StringLookup.GetString(13829) + StringLookup.GetString(14309) + StringLookup.GetString(14307) + entryName + StringLookup.GetString(14316));
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the entry called name under root, creating and adding an empty DxfDictionary
		/// when there is none. Later calls then find the one just added.
		/// </summary>
		internal static QUAVIRA.Cad.Model.Objects.DxfDictionary GetOrAddDictionary(CloneContext context, QUAVIRA.Cad.Model.Objects.DxfDictionary root, string name)
		{
			QUAVIRA.Cad.Model.Objects.DxfDictionary dictionary = (QUAVIRA.Cad.Model.Objects.DxfDictionary) root.GetValueByName(name);
			if (dictionary == null)
			{
				dictionary = new QUAVIRA.Cad.Model.Objects.DxfDictionary();
				root.Entries.Add(name, dictionary);
			}
			return dictionary;
		}

		/// <summary>
		/// Holds the source class for a class search by value. MatchesClass compares with string
		/// equality, so case differences make two classes distinct.
		/// </summary>
		private sealed class ClassMatcher
		{
			public DxfClass SourceClass;

			public ClassMatcher()
			{
			}

			internal bool MatchesClass(DxfClass candidate)
			{
				return candidate.ApplicationName == this.SourceClass.ApplicationName && candidate.CPlusPlusClassName == this.SourceClass.CPlusPlusClassName;
			}
		}
	}
}
