/*
 * Turns a DXF group-code stream into a DxfModel. The static Read overloads wrap a reader instance,
 * and Read(DxfModel) sets up the encoding, the tokenizer and a DxfFileReader builder before
 * looping over sections, choosing a section reader from the token after each matching zero group.
 * All readers share one cursor: tagReader is the current group and previousToken the one before
 * it, and only AdvanceToken and its variants move it. Table readers create records, register
 * builders with documentBuilder and record handles. These handles are linked later: view and VPort
 * UCS handles at the end of the tables section, and everything else in ResolveReferences.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

using QUAVIRA.Cad.Base;

using QUAVIRA.Cad.Model;
using QUAVIRA.Math;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Cad.IO.Builders;
using CryptoUtilities;
using Licensing;


namespace QUAVIRA.Cad.IO {
	/// <summary>
	/// Reader for AutoCAD DXF files.
	/// </summary>
	public partial class DxfReader : IDisposable {
		/// <summary>
		/// Read an AutoCAD DXF file into an AutoCAD model.
		/// </summary>
		/// <param name="stream">The stream to read from (will be
		/// read from the beginning and not closed).</param>
		/// <param name="defaultCodePage">The code page to use to
		/// read the file if it can't be determined otherwise (if zero the
		/// current system code page is used by default).</param>
		/// <param name="progressEventHandler">A delegate that will receive
		/// periodic progress updates (can be null).</param>
		/// <param name="messageReturn">Returns meta-messages about the
		/// reading of the DXF file.</param>
		/// <returns>Returns the DXF model that was in the stream.</returns>
		public static DxfModel Read(Stream stream, int defaultCodePage,
											ProgressEventHandler progressEventHandler,out DxfMessageCollection messageReturn) {
			// The using block disposes the reader even when Read throws. In that case the
			// exception leaves this method and no model is returned.
			DxfModel model = null;
			using (DxfReader reader = new DxfReader(stream, defaultCodePage)) {
				if (progressEventHandler != null) {
					// The handler is subscribed before reading starts, so it gets every periodic
					// update and the final OnProgress(1f) raised from the finally block of
					// Read(DxfModel).
					reader.Progress += progressEventHandler;
				}

				// Read() creates a fresh model, fills it and stores it, which is why Model is
				// valid afterwards.
				reader.Read();

				model = reader.Model;
				// Messages are taken after reading, so they hold everything reported during the
				// whole read.
				messageReturn = reader.Messages;
			}
			return model;
		}
		/// <summary>
		/// Read an AutoCAD DXF file into an AutoCAD model.
		/// </summary>
		/// <param name="stream">The stream to read from (will be
		/// read from the beginning and not closed).</param>
		/// <param name="progressEventHandler">A delegate that will receive
		/// periodic progress updates (can be null).</param>
		/// <param name="messageReturn">Returns meta-messages about the
		/// reading of the DXF file.</param>
		/// <returns>Returns the DXF model that was in the stream.</returns>
		public static DxfModel Read(Stream stream,
											ProgressEventHandler progressEventHandler, out DxfMessageCollection messageReturn) {
			DxfModel model = null;
			// This does the same as the overload above, but the reader is built without an
			// explicit code page.
			using (DxfReader reader = new DxfReader(stream)) {
				if (progressEventHandler != null) {
					reader.Progress += progressEventHandler;
				}

				reader.Read();

				model = reader.Model;
				messageReturn = reader.Messages;
			}
			return model;
		}

		/// <summary>
		/// Read the DXF file into <paramref name="dxfModel"/>.
		/// </summary>
		/// <param name="dxfModel">DXF model.</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Read(DxfModel dxfModel) {
			// The license check runs before the model is touched, so a failure here leaves
			// dxfModel unchanged.
			LicenseChecker.EnsureLicensed(LicensedFeature.WwCadBasicNetCore);

			model = dxfModel;
			// The header is cleared so that values from whatever the model held before cannot mix
			// with this file's header variables.
			model.Header.Clear();
			OnBeforeRead(new ReadEventArgs(model));
			// A new builder is made for each read and shares the messages and config. It collects
			// the object builders and pending handle references that ResolveReferences later works
			// through.
			documentBuilder = new DxfFileReader(dxfModel, messages, config);
			// The encoding must be known before the tokenizer is created, because the tokenizer
			// decodes every string group with it.
			Encoding encoding = DetectEncoding();
			CreateTokenReader(encoding);
			bool foundHeader = false;
			// This primes the cursor, so CurrentToken holds the first group before the loop starts
			// searching for section starts.
			AdvanceToken();
			// Override the current culture for the duration of the read, to use US/English. The
			// DXF format assumes English characters and punctuation in general. It is set right
			// before the try, so the finally restores it whatever fails.
			CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			try {
				// BeginResolve is paired with EndResolve in the finally block, so the pair stays
				// balanced even when a section reader throws.
				dxfModel.BeginResolve();
				// Each pass skips ahead to the next group equal to ZeroCodeValue01, and the token
				// after it selects the section. A name that matches none of the branches falls
				// through, and the loop searches again. The loop ends when SkipUntilTokenOrEnd
				// reports the end of input.
				while (SkipUntilTokenOrEnd(CommonGroupValues.ZeroCodeValue01)) {
					AdvanceToken();

					if (CurrentToken == CommonGroupValues.TwoCodeValue01) {
						ReadHeader();
					} else if (CurrentToken == CommonGroupValues.TwoCodeValue02) {
						ReadClassesSection();
					} else if (CurrentToken == CommonGroupValues.TwoCodeValue03) {
						ReadTablesSection();
					} else if (CurrentToken == CommonGroupValues.TwoCodeValue04) {
						// foundHeader makes ApplyHeaderHandling run once, before the first blocks
						// or entities section, whichever comes first. It uses Header.Handling as
						// it stands at that moment, so only a header section that was already read
						// counts.
						if (!foundHeader) {
							ApplyHeaderHandling(dxfModel);
							foundHeader = true;
						}
						ReadBlockEntitiesSection();
					} else if (CurrentToken == CommonGroupValues.TwoCodeValue05) {
						if (!foundHeader) {
							ApplyHeaderHandling(dxfModel);
							foundHeader = true;
						}
						ReadEntitiesSection();
					} else if (CurrentToken == CommonGroupValues.TwoCodeValue06) {
						ReadNextObject();
					} else if (CurrentToken == CommonGroupValues.TwoCodeValue07) {
						ReadDataStorage();
					}
				}
				// Reference resolution runs only when every section was read without an exception.
				ResolveReferences();
			} catch (Exception e) {
				// Any failure is recorded as an error message carrying context.Location and added
				// to messages. It is then rethrown as a new Exception with that message text and
				// the original as its inner exception.
				DxfMessage dxfMessage = new DxfMessage(DxfStatus.DxfReadError, Severity.Error);
				dxfMessage.Parameters.Add(StringLookup.GetString(70362), context.Location);
				messages.Add(dxfMessage);
				throw new Exception(dxfMessage.ToString(), e);
			} finally {
				// The finally block runs on success and on failure, in this order: end resolving,
				// restore the caller's culture, close the tokenizer context, then report
				// completion.
				dxfModel.EndResolve();
				Thread.CurrentThread.CurrentCulture = currentCulture;
				context.Close(keepGoing);
				OnProgress(1f);
			}
		}

		/// <summary>
		/// When the header's Handling flag is false, both elevation and transform are marked
		/// tainted. When it is true, both are cleared. For example, Handling = false gives
		/// SetTaintedElevation(true) and SetTaintedTransform(true).
		/// </summary>
		private static void ApplyHeaderHandling(DxfModel dxfModel) {
			dxfModel.SetTaintedElevation(!dxfModel.Header.Handling);
			dxfModel.SetTaintedTransform(!dxfModel.Header.Handling);
		}

		/// <summary>
		/// Read from <see cref="Stream"/> and create a new <see cref="DxfModel"/>
		/// instance that delivered.
		/// </summary>
		/// <returns>The new model.</returns>
		public DxfModel Read() {
			// The model starts as AutoCAD2000, and the file name is set before Read(model).
			// Read(model) clears only the header, so the file name survives.
			model = new DxfModel(DxfVersion.AutoCAD2000, false);
			model.Filename = this.fileName;
			Read(model);
			// The freshly read model is marked untainted, so the values set while parsing do not
			// count as edits.
			model.SetTainted(false);
			return model;
		}

		/// <summary>
		/// Gets the <see cref="QUAVIRA.Cad.Model.DxfModel"/> that got
		/// constructed reading the DXF file.
		/// </summary>
		public DxfModel Model {
			get { return model; }
		}

		internal DxfFileReader Builder {
			get { return documentBuilder; }
		}

		internal DxfVersion DxfVersion {
			// This reads the model header, so it reflects only the header variables parsed so far.
			get { return model.Header.AcadVersion; }
		}

		internal HandleReader Tokenizer {
			get { return context; }
		}

		/// <summary>
		/// The token read before the current one.
		/// </summary>
		internal GroupValue PreviousToken {
			get { return previousToken; }
		}

		/// <summary>
		/// The current token.
		/// </summary>
		internal GroupValue CurrentToken {
			get { return tagReader; }
		}

		/// <summary>
		/// Continue reading to the next tag.
		/// </summary>
		internal void AdvanceToken() {
			// The old current token becomes previousToken before advancing. ExpectGroupCode relies
			// on this to check the group that was just passed.
			previousToken = tagReader;
			do {
				// Groups with code 999 are skipped here, so no reader ever sees them as
				// CurrentToken.
				tagReader = context.ReadGroup(this);
			} while (tagReader.GroupCode == 999);
			CheckEndAndReport();
		}

		/// <summary>
		/// This advances exactly like AdvanceToken, then demands the given group code and throws
		/// DxfException on a mismatch. The typed readers below unbox the result, so the tokenizer
		/// must have produced the matching CLR type for that code.
		/// </summary>
		internal object ReadValue(short dxfCode) {
			previousToken = tagReader;
			do {
				tagReader = context.ReadGroup(this);
			} while (tagReader.GroupCode == 999);
			CheckEndAndReport();
			RequireGroupCode(dxfCode);
			return tagReader.Value;
		}

		internal bool ReadBool(short dxfCode) {
			return (bool)ReadValue(dxfCode);
		}

		internal byte ReadByte(short dxfCode) {
			return (byte)ReadValue(dxfCode);
		}

		internal short ReadShort(short dxfCode) {
			return (short)ReadValue(dxfCode);
		}

		internal ushort ReadUShort(short dxfCode) {
			// The boxed value is a short and must be unboxed as short first. The cast to ushort
			// then reinterprets the bits, so -1 becomes 65535. ReadUInt and ReadULong follow the
			// same pattern with int and long.
			return (ushort)(short)ReadValue(dxfCode);
		}

		internal int ReadInt(short dxfCode) {
			return (int)ReadValue(dxfCode);
		}

		internal uint ReadUInt(short dxfCode) {
			return (uint)(int)ReadValue(dxfCode);
		}

		internal long ReadLong(short dxfCode) {
			return (long)ReadValue(dxfCode);
		}

		internal ulong ReadULong(short dxfCode) {
			return (ulong)(long)ReadValue(dxfCode);
		}

		internal string ReadString(short dxfCode) {
			return (string)ReadValue(dxfCode);
		}

		internal double ReadDouble(short dxfCode) {
			return (double)ReadValue(dxfCode);
		}

		internal Point2D ReadPoint2D(short dxfCode) {
			// The coordinates are read from consecutive groups whose codes step by 10. For dxfCode
			// 10 this expects 10 then 20, with nothing but 999 groups between them.
			return new Point2D(ReadDouble(dxfCode), ReadDouble((short)(dxfCode + 10)));
		}

		internal Point3D ReadPoint3D(short dxfCode) {
			// Same pattern with a third group at dxfCode+20, for example 10, 20, 30.
			return new Point3D(ReadDouble(dxfCode), ReadDouble((short)(dxfCode + 10)),
									 ReadDouble((short)(dxfCode + 20)));
		}

		internal Vector3D ReadVector3D(short dxfCode) {
			return new Vector3D(ReadDouble(dxfCode), ReadDouble((short)(dxfCode + 10)),
										ReadDouble((short)(dxfCode + 20)));
		}

		internal Matrix4D ReadMatrix4D(short dxfCode) {
			// This reads sixteen consecutive groups, all with the same code, and passes them to
			// the constructor in read order.
			return new Matrix4D(ReadDouble(dxfCode), ReadDouble(dxfCode), ReadDouble(dxfCode),
										ReadDouble(dxfCode), ReadDouble(dxfCode), ReadDouble(dxfCode),
										ReadDouble(dxfCode), ReadDouble(dxfCode), ReadDouble(dxfCode),
										ReadDouble(dxfCode), ReadDouble(dxfCode), ReadDouble(dxfCode),
										ReadDouble(dxfCode), ReadDouble(dxfCode), ReadDouble(dxfCode),
										ReadDouble(dxfCode));
		}

		internal void AdvanceTokenRaw() {
			previousToken = tagReader;
			do {
				// This uses ReadGroupRaw instead of ReadGroup. The previousToken, 999-skip and
				// end-check bookkeeping is identical.
				tagReader = context.ReadGroupRaw(this);
			} while (tagReader.GroupCode == 999);
			CheckEndAndReport();
		}

		internal void AdvanceTokenWithFlag(int expectedLength) {
			previousToken = tagReader;
			do {
				// expectedLength is passed through to the tokenizer. Everything else matches
				// AdvanceToken.
				tagReader = context.ReadGroup(this, expectedLength);
			} while (tagReader.GroupCode == 999);
			CheckEndAndReport();
		}

		private void CheckEndAndReport() {
			// Reaching the sentinel through any advance method throws, so running out of input in
			// the middle of a section stops the read.
			if (tagReader == GroupValue.Sentinel) {
				throw new DxfException(StringLookup.GetString(70337));
			}
			// Progress is reported once every chunkSize groups as the stream position over its
			// length. For example, chunkSize 1000 at position 500000 of 2000000 reports 0.25 and
			// restarts the count.
			++pendingCount;
			if (pendingCount == chunkSize) {
				pendingCount = 0;
				OnProgress((float)stream.Position / (float)streamLength);
			}
		}

		internal void ExpectGroupCode(short value) {
			// This checks previousToken, the group just left behind. RequireGroupCode checks the
			// current one.
			if (previousToken.GroupCode != value) {
				throw new DxfException($"{StringLookup.GetString(70329)}{previousToken.GroupCode}{StringLookup.GetString(70313)}{value}{StringLookup.GetString(70276)}");
			}
		}

		internal void RequireGroupCode(short value) {
			if (tagReader.GroupCode != value) {
				throw new DxfException($"{StringLookup.GetString(70274)}{tagReader.GroupCode}{StringLookup.GetString(70259)}{value}{StringLookup.GetString(70254)}");
			}
		}

		internal void AddBuilder(HandledObjectBuilder builder) {
			// This adds straight to the EntityBuilders list. RegisterBuilder goes through
			// AddEntityBuilder instead.
			documentBuilder.EntityBuilders.Add(builder);
		}

		internal void RegisterBuilder(HandledObjectBuilder builder) {
			documentBuilder.AddEntityBuilder(builder);
		}

		internal void ReadObjectHandle(Action<DxfObjectReference> reference) {
			// This uses the current token's value as the handle without advancing. The callback is
			// queued with the builder for reference resolution.
			documentBuilder.AddReferenceResolution((ulong)tagReader.Value, reference);
		}

		internal ulong ReadHandle(short dxfCode) {
			return (ulong)ReadValue(dxfCode);
		}

		internal void ReadHandleWithAction(short dxfCode, Action<DxfObjectReference> reference) {
			// The group is always consumed and checked, even when reference is null. Only the
			// registration is skipped.
			ulong handle = (ulong)ReadValue(dxfCode);
			if (reference != null) {
				documentBuilder.AddReferenceResolution(handle, reference);
			}
		}

		internal void ExpectString(string s) {
			// This passes only when the current group has code 100 and exactly the value s.
			// Otherwise it throws a plain Exception.
			if (tagReader.GroupCode != 100 || (string)tagReader.Value != s) {
				throw new Exception(StringLookup.GetString(70252) + s + StringLookup.GetString(70226) + tagReader.ToString() + StringLookup.GetString(70216));
			}
		}

		internal bool TryMatchString(string s) {
			// && binds tighter than ||, so this returns true for any code-0 group, or for a
			// code-100 group whose value differs from s. A code-100 group equal to s, or any other
			// code, returns false unless the token is the sentinel.
			if (tagReader.GroupCode == 0 || tagReader.GroupCode == 100 && (string)tagReader.Value != s) {
				return true;
			}
			return tagReader == GroupValue.Sentinel;
		}

		internal bool AtValueOrEnd() {
			// This is true on any code-0 group, any code-100 group, or the end sentinel.
			return tagReader.GroupCode == 0 || tagReader.GroupCode == 100 || tagReader == GroupValue.Sentinel;
		}

		internal static DxfEntity ReadEntity(DxfModel dxfModel, HandleReader handleReader,
															   GroupValue firstTag) {
			// A separate reader is built over the given tokenizer and primed with one advance. It
			// reads entities starting from firstTag and returns only the first one, or null if
			// none was produced.
			DxfReader dxfReader = new DxfReader(dxfModel, handleReader);
			dxfReader.AdvanceToken();
			List<DxfEntity> list = new List<DxfEntity>();
			dxfReader.ReadEntities(list, firstTag);
			if (list.Count > 0) {
				return list[0];
			}
			return null;
		}

		/// <summary>
		/// Read the header section of the DXF file.
		/// </summary>
		private void ReadHeader() {

			// The first advance steps past the token that named the section. The loop then runs
			// until a code-0 group ends the header.
			AdvanceToken();
			while (CurrentToken.GroupCode != 0) {
				// The current token must be the variable name. All groups after it, up to the next
				// code-9 or code-0 group, are collected as that variable's values.
				string variableName = (string)CurrentToken.Value;
				var list = new List<GroupValue>();
				// Skip to first value.
				AdvanceToken();
				do {
					list.Add(CurrentToken);
					AdvanceToken();
				} while (CurrentToken.GroupCode != 9 && CurrentToken.GroupCode != 0);
				object values;
				// A variable with one value passes the raw value to its known handler but is
				// stored as the whole list when no handler exists. With several values, for
				// example three groups with codes 10, 20 and 30, the handler gets the list itself.
				// SetSource receives the same object in every case.
				if (list.Count == 1) {
					GroupCodeAction handler;
					if (groupCodeActions.TryGetValue(variableName, out handler)) {
						values = list[0].Value;
						handler(model.Header, documentBuilder, values);
					} else {
						values = list;
						model.Header.SetCustomVariable(variableName, list);
					}
				} else {
					values = list;
					GroupCodeAction handler;
					if (groupCodeActions.TryGetValue(variableName, out handler)) {
						handler(model.Header, documentBuilder, values);
					} else {
						model.Header.SetCustomVariable(variableName, list);
					}
				}
				documentBuilder.SetSource(variableName, values);
			}
		}

		/// <summary>
		/// Read the classes section.
		/// </summary>
		private void ReadClassesSection() {
			// This scans until the sentinel or ZeroCodeValue02. ReadClass stops on the next code-0
			// group without consuming it, so this loop examines that group again.
			while (CurrentToken != GroupValue.Sentinel && CurrentToken != CommonGroupValues.ZeroCodeValue02) {
				if (CurrentToken == CommonGroupValues.ZeroCodeValue03) {
					ReadClass();
				} else {
					AdvanceToken();
				}
			}
		}

		/// <summary>
		/// Read a DXF class definition.
		/// </summary>
		private void ReadClass() {
			// The fields fill from whichever groups appear, in any order. Unknown codes and code
			// 91 are passed over by the shared advance at the end of the loop.
			var dxfClass = new DxfClass();
			AdvanceToken();
			while (CurrentToken.GroupCode != 0) {
				switch (CurrentToken.GroupCode) {
				case 1:
					dxfClass.DxfName = (string)CurrentToken.Value;
					break;
				case 2:
					dxfClass.CPlusPlusClassName = (string)CurrentToken.Value;
					break;
				case 3:
					dxfClass.ApplicationName = (string)CurrentToken.Value;
					break;
				case 90:
					// The boxed int is unboxed, truncated to 16 bits, then turned into the flags
					// enum.
					dxfClass.ProxyFlags = (ProxyFlags)(ushort)(int)CurrentToken.Value;
					break;
				case 280:
					dxfClass.WasAZombie = ByteToBool((byte)CurrentToken.Value);
					break;
				case 281:
					bool isAnEntity = ByteToBool((byte)CurrentToken.Value);
					// The entity flag chooses the class id: true gives 498, false gives 499.
					dxfClass.ItemClassId = isAnEntity ? (short)498 : (short)499;
					break;
				case 91:
					// Apparently, this is the number of instances of this class of object
					// that were present in the database, so we can ignore this value.
					break;
				}
				AdvanceToken();
			}
			model.Classes.AddClass(dxfClass);
		}

		/// <summary>
		/// Read the Tables section.
		/// </summary>
		private void ReadTablesSection() {
			// A ZeroCodeValue04 group starts a table whose name must be the following code-2
			// group. Names matching no looked-up string are skipped group by group.
			while (CurrentToken != GroupValue.Sentinel && CurrentToken != CommonGroupValues.ZeroCodeValue02) {
				if (CurrentToken == CommonGroupValues.ZeroCodeValue04) {
					AdvanceToken();
					if (CurrentToken.GroupCode == 2) {
						string typeName = (string)CurrentToken.Value;
						if (typeName == StringLookup.GetString(70198)) {
							ReadLayers();
						} else if (typeName == StringLookup.GetString(70202)) {
							ReadTextStyles();
						} else if (typeName == StringLookup.GetString(70192)) {
							ReadLineTypes();
						} else if (typeName == StringLookup.GetString(70164)) {
							ReadViews();
						} else if (typeName == StringLookup.GetString(70184)) {
							ReadUcsTable();
						} else if (typeName == StringLookup.GetString(70190)) {
							ReadAppIds();
						} else if (typeName == StringLookup.GetString(70175)) {
							ReadDimensionStyles();
						} else if (typeName == StringLookup.GetString(70180)) {
							ReadVPorts();
						} else if (typeName == StringLookup.GetString(70150)) {
							ReadBlocks();
						}
					}
				}
				// A table reader returns with the first code-0 group that is not one of its
				// records still current. This advance steps past it.
				AdvanceToken();
			}
			// UCS links are set only after every table is read, so a view or VPort can name a UCS
			// table that comes later. A view with both 345 and 346 has two pairs, and the later
			// pair is assigned last.
			foreach (Pair<DxfView, ulong> pair in pendingViews) {
				ulong handle = pair.Second;
				DxfUcs ucs = FindHandledObject2<DxfUcs>(handle);
				pair.First.Ucs = ucs;
			}
			foreach (Pair<DxfVPort, ulong> pair in pendingVPorts) {
				ulong handle = pair.Second;
				DxfUcs ucs = FindHandledObject2<DxfUcs>(handle);
				pair.First.Ucs = ucs;
			}
		}

		/// <summary>
		/// Read the table of layers (can be sequence of tables).
		/// </summary>
		private void ReadLayers() {
			// The table object is read first. Then each record replaces any earlier layer with the
			// same name, so the last definition of a name wins.
			model.LayerTableObject = ReadHandledObject2();
			while (CurrentToken == CommonGroupValues.ZeroCodeValue05) {
				var layer = new DxfLayer();
				layer.InitializeFromDxf(this);
				DxfLayer existing;
				if (model.Layers.TryGetValue(layer.Name, out existing)) {
					model.Layers.Remove(existing);
				}
				model.Layers.Add(layer);
			}
		}

		/// <summary>
		/// Read the table of text styles (can be sequence of tables).
		/// </summary>
		private void ReadTextStyles() {
			// Unlike layers, a text style whose name already exists is dropped and the first
			// definition wins. Styles with a null or empty name are always added.
			model.TextStyleTableObject = ReadHandledObject2();

			// Next 0 marks a new text style.
			while (CurrentToken == CommonGroupValues.ZeroCodeValue07) {
				var style = new DxfTextStyle();
				ReadTextStyleProperties(style);
				bool skipped = false;
				if (!string.IsNullOrEmpty(style.Name)) {
					DxfTextStyle existing = model.GetTextStyleWithName(style.Name);
					if (existing != null) {
						skipped = true;
						// The dropped style is unregistered from the builder so that it is not
						// resolved as an object.
						documentBuilder.UnregisterObject(style);
						if (style.Handle != 0uL && existing.Handle != 0uL) {
							// The dropped style's handle is mapped to the kept style's entry, so
							// references to either handle resolve to the kept style. This happens
							// only when both handles are non-zero.
							documentBuilder.HandleMap.Add(style.Handle, documentBuilder.FindObjectEntryByHandle(existing.Handle));
						}
						DxfMessage message = new DxfMessage(DxfStatus.SkippedDuplicateTableRecord, Severity.Information, StringLookup.GetString(70153), style.Name);
						message.Parameters.Add(StringLookup.GetString(70654), StringLookup.GetString(70628));
						messages.Add(message);
					}
				}
				if (!skipped) {
					model.TextStyles.Add(style);
				}
			}
		}

		/// <summary>
		/// Read a DXF text style.
		/// </summary>
		private void ReadTextStyleProperties(DxfTextStyle style) {
			// The builder is registered before any group is read, so common groups handled by
			// TryReadCommonGroup land in it.
			var styleBuilder = new HandledObjectBuilder(style);
			documentBuilder.EntityBuilders.Add(styleBuilder);
			AdvanceToken();
			while (CurrentToken.GroupCode != 0) {
				switch (CurrentToken.GroupCode) {
				case 2:
					style.SetName((string)CurrentToken.Value);
					break;
				case 70:
					// The boxed short is reinterpreted as 16 unsigned bits, then turned into the
					// flags enum.
					style.Flags = (TextStyleFlags)(ushort)(short)CurrentToken.Value;
					break;
				case 40:
					style.FixedHeight = (double)CurrentToken.Value;
					break;
				case 41:
					style.WidthFactor = (double)CurrentToken.Value;
					break;
				case 50:
					// Convert to radians.
					style.ObliqueAngle = (double)CurrentToken.Value * DegreesToRadians;
					break;
				case 71:
					style.TextGenerationFlags = (TextGenerationFlags)CurrentToken.Value;
					break;
				case 42:
					style.LastHeightUsed = (double)CurrentToken.Value;
					break;
				case 3:
					string fontFilename = (string)CurrentToken.Value;
					style.FontFilename = fontFilename;
					break;
				case 4:
					style.ShxBigFontFilename = (string)CurrentToken.Value;
					break;
				default:
					if (style.TryReadCommonGroup(this, styleBuilder)) {
						// When a common-group reader accepts the group, it has already advanced,
						// so the loop skips its own AdvanceToken.
						continue;
					}
					break;
				}
				AdvanceToken();
			}
		}

		/// <summary>
		/// Read a table of line types.
		/// </summary>
		private void ReadLineTypes() {
			// This works like the layers table: a later line type with the same name replaces the
			// earlier one.
			model.LineTypeTableObject = ReadHandledObject2();
			while (CurrentToken == CommonGroupValues.ZeroCodeValue06) {
				var lineType = new DxfLineType();
				ReadLineTypeProperties(lineType);
				DxfLineType dxfLineType = model.GetLineTypeWithName(lineType.Name);
				if (dxfLineType != null) {
					model.LineTypes.Remove(dxfLineType);
				}
				model.LineTypes.Add(lineType);
			}
		}

		/// <summary>
		/// Read a single line type definition.
		/// </summary>
		private void ReadLineTypeProperties(DxfLineType lineType) {
			// Each code-49 group starts a new element and sets its length. Later element groups
			// apply to the newest element. For example, 49, 74, 75, 49 yields two elements, and
			// the 74 and 75 values belong to the first.
			var lineTypeBuilder = new LineTypeBuilder(lineType);
			documentBuilder.EntityBuilders.Add(lineTypeBuilder);
			AdvanceToken();
			// Since the element start tag has the value 49.
			DxfLineType.Element currentElement = null;
			LineTypeElementBuilder lineTypeElementBuilder = null;
			while (CurrentToken.GroupCode != 0) {
				switch (CurrentToken.GroupCode) {
				case 2:
					lineType.SetName((string)CurrentToken.Value);
					break;
				case 3:
					lineType.Description = (string)CurrentToken.Value;
					break;
				case 49:
					// New element.
					StartLineTypeElement(lineType, lineTypeBuilder, ref currentElement, ref lineTypeElementBuilder);
					currentElement.Length = (double)CurrentToken.Value;
					break;
				case 70:
					lineType.StandardFlags = (StandardFlags)(short)CurrentToken.Value;
					break;
				case 74:
					// A type group with no element yet is ignored without a message, unlike codes
					// 46, 50, 44 and 45.
					if (currentElement == null) {
						break;
					}
					DxfLineType.ElementType elementType = (DxfLineType.ElementType)(short)CurrentToken.Value;
					currentElement.ElementType = elementType;
					break;
				case 75:
					currentElement.ShapeNumber = (short)CurrentToken.Value;
					break;
				case 340:
					// The text style handle goes on the newest element's builder for later
					// resolution.
					lineTypeElementBuilder.TextStyleHandle = (ulong)CurrentToken.Value;
					break;
				case 46:
					if (currentElement == null) {
						ReportLineTypeError(lineType, StringLookup.GetString(70634));
						break;
					}
					currentElement.Scale = (double)CurrentToken.Value;
					break;
				case 50:
					if (currentElement == null) {
						ReportLineTypeError(lineType, StringLookup.GetString(70612));
						break;
					}
					// Convert angle to radians.
					currentElement.Rotation = (double)CurrentToken.Value * DegreesToRadians;
					break;
				case 44:
					if (currentElement == null) {
						ReportLineTypeError(lineType, StringLookup.GetString(70619));
						break;
					}
					{
						double startPoint = (double)CurrentToken.Value;
						// Code 44 sets only the X of the offset and keeps Y. Code 45 sets only Y
						// and keeps X, so either order builds the full offset.
						currentElement.Offset = new Vector2D(startPoint, currentElement.Offset.Y);
					}
					break;
				case 45:
					if (currentElement == null) {
						ReportLineTypeError(lineType, StringLookup.GetString(70619));
						break;
					}
					{
						double startPoint = (double)CurrentToken.Value;
						currentElement.Offset = new Vector2D(currentElement.Offset.X, startPoint);
					}
					break;
				case 9:
					// A text group with no element yet starts one, so text can appear before any
					// length group.
					if (currentElement == null) {
						StartLineTypeElement(lineType, lineTypeBuilder, ref currentElement, ref lineTypeElementBuilder);
					}
					currentElement.Text = (string)CurrentToken.Value;
					break;
				case 40:
					// Codes 40 and 73 are consumed here, so they never reach TryReadCommonGroup.
					break;
				case 73:
					break;
				default:
					if (lineType.TryReadCommonGroup(this, lineTypeBuilder)) {
						continue;
					}
					break;
				}
				AdvanceToken();
			}
		}

		private void ReportLineTypeError(DxfLineType lineType, string propertyName) {
			// The message is informational only. The caller skips the group and reading continues.
			messages.Add(new DxfMessage(DxfStatus.InvalidLineType_UnexpectedElementPropertyDefinition,
				Severity.Information, StringLookup.GetString(70596), lineType, StringLookup.GetString(70605), propertyName, StringLookup.GetString(70576), context.Location));
		}

		private void StartLineTypeElement(DxfLineType lineType, LineTypeBuilder lineTypeBuilder, ref DxfLineType.Element element,
													   ref LineTypeElementBuilder lineTypeElementBuilder) {
			// The element is appended to the line type at once. The ref parameters point the
			// caller's current element and element builder at the new pair.
			element = new DxfLineType.Element();
			lineType.Elements.Add(element);
			lineTypeElementBuilder = new LineTypeElementBuilder(lineType, element);
			lineTypeBuilder.AddElement(lineTypeElementBuilder);
		}

		/// <summary>
		/// Read UCS table.
		/// </summary>
		private void ReadUcsTable() {
			// As with layers, a later UCS with the same name replaces the earlier one.
			model.UcsTableObject = ReadHandledObject2();
			while (CurrentToken == CommonGroupValues.ZeroCodeValue09) {
				var ucs = new DxfUcs();
				ReadUcsProperties(ucs);
				DxfUcs existing = model.GetUcsWithName(ucs.Name);
				if (existing != null) {
					model.UcsCollection.Remove(existing);
				}
				model.UcsCollection.Add(ucs);
			}
		}

		/// <summary>
		/// Read UCS.
		/// </summary>
		private void ReadUcsProperties(DxfUcs ucs) {
			var ucsBuilder = new HandledObjectBuilder(ucs);
			documentBuilder.EntityBuilders.Add(ucsBuilder);
			AdvanceToken();
			Point3D location;
			Vector3D direction;
			// Code 71 chooses which relative origin codes 13, 23 and 33 update. If those groups
			// come before 71, they update the entry for OrthographicType.None.
			OrthographicType orthographicType = OrthographicType.None;
			while (CurrentToken.GroupCode != 0) {
				switch (CurrentToken.GroupCode) {
				case 2:
					ucs.Name = (string)CurrentToken.Value;
					break;
				case 10:
					// Each coordinate group reads the current value, changes one component and
					// writes it back, so the other components keep their values.
					location = ucs.Origin;
					location.X = (double)CurrentToken.Value;
					ucs.Origin = location;
					break;
				case 20:
					location = ucs.Origin;
					location.Y = (double)CurrentToken.Value;
					ucs.Origin = location;
					break;
				case 30:
					location = ucs.Origin;
					location.Z = (double)CurrentToken.Value;
					ucs.Origin = location;
					break;
				case 11:
					direction = ucs.XAxis;
					direction.X = (double)CurrentToken.Value;
					ucs.XAxis = direction;
					break;
				case 21:
					direction = ucs.XAxis;
					direction.Y = (double)CurrentToken.Value;
					ucs.XAxis = direction;
					break;
				case 31:
					direction = ucs.XAxis;
					direction.Z = (double)CurrentToken.Value;
					ucs.XAxis = direction;
					break;
				case 12:
					direction = ucs.YAxis;
					direction.X = (double)CurrentToken.Value;
					ucs.YAxis = direction;
					break;
				case 22:
					direction = ucs.YAxis;
					direction.Y = (double)CurrentToken.Value;
					ucs.YAxis = direction;
					break;
				case 32:
					direction = ucs.YAxis;
					direction.Z = (double)CurrentToken.Value;
					ucs.YAxis = direction;
					break;
				case 70:
					ucs.StandardFlags = (StandardFlags)(short)CurrentToken.Value;
					break;
				case 146:
					ucs.Elevation = (double)CurrentToken.Value;
					break;
				case 71:
					orthographicType = (OrthographicType)(ushort)(short)CurrentToken.Value;
					break;
				case 13:
					direction = ucs.GetRelativeOrigin(orthographicType);
					direction.X = (double)CurrentToken.Value;
					ucs.SetRelativeOrigin(orthographicType, direction);
					break;
				case 23:
					direction = ucs.GetRelativeOrigin(orthographicType);
					direction.Y = (double)CurrentToken.Value;
					ucs.SetRelativeOrigin(orthographicType, direction);
					break;

				case 33:
					direction = ucs.GetRelativeOrigin(orthographicType);
					direction.Z = (double)CurrentToken.Value;
					ucs.SetRelativeOrigin(orthographicType, direction);
					break;
				case 79:
					// Code 79 is consumed here and not stored.
					break;
				default:
					if (ucs.TryReadCommonGroup(this, ucsBuilder)) {
						continue;
					}
					break;
				}
				AdvanceToken();
			}
		}

		/// <summary>
		/// Read View table.
		/// </summary>
		private void ReadViews() {
			model.ViewTableObject = ReadHandledObject2();
			while (CurrentToken == CommonGroupValues.ZeroCodeValue10) {
				var view = new DxfView();
				ReadViewProperties(view);
				DxfView existing = model.GetViewWithName(view.Name);
				if (existing != null) {
					model.Views.Remove(existing);
				}
				model.Views.Add(view);
			}
		}

		/// <summary>
		/// Read a view.
		/// </summary>
		private void ReadViewProperties(DxfView view) {
			// The context holds the view plus the callbacks for visual style and sun. Each handle
			// group is queued with the builder for later resolution.
			VisualStyleContext readViewState = new VisualStyleContext();
			readViewState.View = view;
			var viewBuilder = new HandledObjectBuilder(readViewState.View);
			documentBuilder.EntityBuilders.Add(viewBuilder);
			AdvanceToken();
			while (CurrentToken.GroupCode != 0) {
				Point2D center;
				Point3D point;
				Vector3D vector;
				Size2D size;
				Color ambientColor;
				ulong ucsHandle;
				switch (CurrentToken.GroupCode) {
				case 2:
					readViewState.View.SetName((string)CurrentToken.Value);
					break;
				case 70:
					readViewState.View.Flags = (ViewFlags)(short)(ushort)(short)CurrentToken.Value;
					break;
				case 10:
					center = readViewState.View.Center;
					center.X = (double)CurrentToken.Value;
					readViewState.View.Center = center;
					break;
				case 20:
					center = readViewState.View.Center;
					center.Y = (double)CurrentToken.Value;
					readViewState.View.Center = center;
					break;
				case 11:
					vector = readViewState.View.Direction;
					vector.X = (double)CurrentToken.Value;
					readViewState.View.Direction = vector;
					break;
				case 21:
					vector = readViewState.View.Direction;
					vector.Y = (double)CurrentToken.Value;
					readViewState.View.Direction = vector;
					break;
				case 31:
					vector = readViewState.View.Direction;
					vector.Z = (double)CurrentToken.Value;
					readViewState.View.Direction = vector;
					break;
				case 12:
					point = readViewState.View.Target;
					point.X = (double)CurrentToken.Value;
					readViewState.View.Target = point;
					break;
				case 22:
					point = readViewState.View.Target;
					point.Y = (double)CurrentToken.Value;
					readViewState.View.Target = point;
					break;
				case 32:
					point = readViewState.View.Target;
					point.Z = (double)CurrentToken.Value;
					readViewState.View.Target = point;
					break;
				case 40:
					size = readViewState.View.Size;
					// Code 40 sets Size.Y and code 41 sets Size.X.
					size.Y = (double)CurrentToken.Value;
					readViewState.View.Size = size;
					break;
				case 41:
					size = readViewState.View.Size;
					size.X = (double)CurrentToken.Value;
					readViewState.View.Size = size;
					break;
				case 42:
					readViewState.View.LensLength = (double)CurrentToken.Value;
					break;
				case 43:
					readViewState.View.FrontClippingPlane = (double)CurrentToken.Value;
					break;
				case 44:
					readViewState.View.BackClippingPlane = (double)CurrentToken.Value;
					break;
				case 50:
					// Convert to radians.
					readViewState.View.TwistAngle = (double)CurrentToken.Value * DegreesToRadians;
					break;
				case 71:
					readViewState.View.ViewMode = (ViewMode)(short)CurrentToken.Value;
					break;
				case 72:
					// Strangely enough, UCS per view is controlled by a 16-bit integer, with 1 for true and 0 for
					// false.
					readViewState.View.UcsPerView = (short)CurrentToken.Value == 1;
					break;
				case 281:
					readViewState.View.RenderMode = (RenderMode)(byte)CurrentToken.Value;
					break;
				case 110:
					// Codes 110 to 132 and 146 write into the view's own Ucs object.
					point = readViewState.View.Ucs.Origin;
					point.X = (double)CurrentToken.Value;
					readViewState.View.Ucs.Origin = point;
					break;
				case 120:
					point = readViewState.View.Ucs.Origin;
					point.Y = (double)CurrentToken.Value;
					readViewState.View.Ucs.Origin = point;
					break;
				case 130:
					point = readViewState.View.Ucs.Origin;
					point.Z = (double)CurrentToken.Value;
					readViewState.View.Ucs.Origin = point;
					break;
				case 111:
					vector = readViewState.View.Ucs.XAxis;
					vector.X = (double)CurrentToken.Value;
					readViewState.View.Ucs.XAxis = vector;
					break;
				case 121:
					vector = readViewState.View.Ucs.XAxis;
					vector.Y = (double)CurrentToken.Value;
					readViewState.View.Ucs.XAxis = vector;
					break;
				case 131:
					vector = readViewState.View.Ucs.XAxis;
					vector.Z = (double)CurrentToken.Value;
					readViewState.View.Ucs.XAxis = vector;
					break;
				case 112:
					vector = readViewState.View.Ucs.YAxis;
					vector.X = (double)CurrentToken.Value;
					readViewState.View.Ucs.YAxis = vector;
					break;
				case 122:
					vector = readViewState.View.Ucs.YAxis;
					vector.Y = (double)CurrentToken.Value;
					readViewState.View.Ucs.YAxis = vector;
					break;
				case 132:
					vector = readViewState.View.Ucs.YAxis;
					vector.Z = (double)CurrentToken.Value;
					readViewState.View.Ucs.YAxis = vector;
					break;
				case 79:
					readViewState.View.UcsOrthographicType = (OrthographicType)(ushort)(short)CurrentToken.Value;
					break;
				case 146:
					readViewState.View.Ucs.Elevation = (double)CurrentToken.Value;
					break;
				case 345:
				case 346:
					ucsHandle = (ulong)CurrentToken.Value;
					// UCS handles are only recorded here. ReadTablesSection links them once all
					// tables are read.
					pendingViews.Add(new Pair<DxfView, ulong>(readViewState.View, ucsHandle));
					break;
				case 292:
					readViewState.View.UseDefaultLighting = (bool)CurrentToken.Value;
					break;
				case 282:
					readViewState.View.DefaultLightingType = (DefaultLightingType)(byte)CurrentToken.Value;
					break;
				case 141:
					readViewState.View.Brightness = (double)CurrentToken.Value;
					break;
				case 142:
					readViewState.View.Contrast = (double)CurrentToken.Value;
					break;
				case 63:
					// Code 63 builds a new color from the index. Codes 421 and 431 modify the
					// current color, so an index group that comes after them replaces what they
					// set.
					readViewState.View.AmbientColor = Color.CreateFromColorIndex((short)CurrentToken.Value);
					break;
				case 421:
					ambientColor = readViewState.View.AmbientColor;
					readViewState.View.AmbientColor = ambientColor.SetRgb((int)CurrentToken.Value);
					break;
				case 431:
					ambientColor = readViewState.View.AmbientColor;
					readViewState.View.AmbientColor = ambientColor.SetColorName((string)CurrentToken.Value);
					break;
				case 348:
					documentBuilder.AddReferenceResolution((ulong)CurrentToken.Value,
						  readViewState.ReferenceLoaded ?? (readViewState.ReferenceLoaded = readViewState.ApplyVisualStyle));
					break;
				case 361:
					documentBuilder.AddReferenceResolution((ulong)CurrentToken.Value,
						 readViewState.ReferenceResolved ?? (readViewState.ReferenceResolved = readViewState.AssignSun));
					break;
				default:
					if (readViewState.View.TryReadCommonGroup(this, viewBuilder)) {
						continue;
					}
					break;
				}
				AdvanceToken();
			}
		}

		/// <summary>
		/// Read VPort table.
		/// </summary>
		private void ReadVPorts() {
			model.VPortTableObject = ReadHandledObject2();
			// Each VPort record is added as it is read. No name lookup or removal happens here.
			while (CurrentToken == CommonGroupValues.ZeroCodeValue11) {
				var vPort = new DxfVPort();
				ReadVPort(vPort);
				model.VPorts.Add(vPort);
			}
		}
	}
}
