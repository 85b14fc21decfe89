/*
 * Tests three model types built in memory: a dictionary taking ownership of added entries and
 * finding them by name regardless of case, extended-data values turned from flat bracket markers
 * into nested lists and kept as one entry per application, and line types classed by their dash
 * pattern.
 */
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Tables;
using Xunit;

namespace QUAVIRA.Tests.Model
{
    public class TablesTests
    {
        [Fact]
        public void ADictionaryOwnsWhatIsAddedAndFindsItIgnoringCase()
        {
            DxfDictionary dictionary = new DxfDictionary();
            DxfXRecord record = new DxfXRecord();
            DxfXRecord owned = new DxfXRecord();
            // This record gets an owner before it is added, so the later NotSame assertion checks
            // that adding keeps an existing owner, while the unowned record takes the dictionary
            // as its owner.
            owned.SetOwnerObjectSoftReference(new DxfDictionary());
            dictionary.Entries.Add("ACAD_Data", record);
            dictionary.Entries.Add("Other", owned);
            Assert.Same(dictionary, record.OwnerObjectSoftReference);
            Assert.NotSame(dictionary, owned.OwnerObjectSoftReference);
            // Lookup ignores case, but GetEntryName returns the key exactly as it was added.
            Assert.Same(record, dictionary.GetValueByName("acad_data"));
            Assert.Equal("ACAD_Data", dictionary.GetEntryName(record));
            // RemoveAll also matches regardless of case and returns how many entries it removed,
            // here the single one.
            Assert.Equal(1, dictionary.Entries.RemoveAll("ACAD_DATA"));
            Assert.Null(dictionary.GetValueByName("ACAD_Data"));
        }

        [Fact]
        public void ExtendedDataBracketsBecomeNestedListsAndOneApplicationHoldsOneEntry()
        {
            // As the DWG reader reads them: "a" { 1 { 2 } } 3
            DxfExtendedData.ValueCollection flat = new DxfExtendedData.ValueCollection();
            flat.Add(new DxfExtendedData.String("a"));
            // Bracket(false) opens a list and Bracket(true) closes one, matching the braces in the
            // comment above.
            flat.Add(new DxfExtendedData.Bracket(false));
            flat.Add(new DxfExtendedData.Int16(1));
            flat.Add(new DxfExtendedData.Bracket(false));
            flat.Add(new DxfExtendedData.Int16(2));
            flat.Add(new DxfExtendedData.Bracket(true));
            flat.Add(new DxfExtendedData.Bracket(true));
            flat.Add(new DxfExtendedData.Int32(3));
            DxfExtendedData.ValueCollection nested = new DxfExtendedData.ValueCollection();
            int position = 0;
            // position starts at the first value and is passed by ref so the call can advance it,
            // and each bracketed run becomes a nested collection: "a", [1, [2]], 3 gives three
            // top-level items.
            flat.MoveBalancedValueSubsetTo(nested, ref position);
            Assert.Equal(3, nested.Count);
            DxfExtendedData.ValueCollection inner = Assert.IsType<DxfExtendedData.ValueCollection>(nested[1]);
            Assert.Equal(2, inner.Count);
            // inner[1] is the deeper list [2], and its only value is the Int16 2.
            Assert.Equal((short)2, ((DxfExtendedData.Int16)((DxfExtendedData.ValueCollection)inner[1])[0]).Value);

            DxfAppId app = new DxfAppId("APP");
            DxfExtendedDataCollection collection = new DxfExtendedDataCollection();
            collection.Add(new DxfExtendedData(app));
            DxfExtendedData second = new DxfExtendedData(app, nested);
            // A second entry for the same application replaces the first one, so the count stays
            // at one and the lookup finds the later entry.
            collection.Add(second);
            Assert.Equal(1, collection.Count);
            Assert.True(collection.TryGetValue(app, out DxfExtendedData found));
            Assert.Same(second, found);
        }

        [Fact]
        public void ALineTypeWithAGapIsNoContinuousLine()
        {
            DxfModel model = new DxfModel();
            // The negative element is the gap that the test name refers to, and the positive one
            // is the dash.
            DxfLineType dashed = new DxfLineType("Dashed", 0.5, -0.25);
            DxfLineType solid = new DxfLineType("Solid", 0.5);
            Assert.True(dashed.HasNonZeroLength(model));
            Assert.False(dashed.ApproximatesContinuousType(model));
            Assert.True(solid.ApproximatesContinuousType(model));
            // A line type named Continuous with no pattern elements reports false here.
            Assert.False(new DxfLineType("Continuous").IsRenderedInModelSpace(model));
        }
    }
}
