/*
 * Extends the DWG writer with one extra section that holds the model's document data.
 * RegisterSections first lets the base register its sections. It then serializes the document data
 * into memory through a DwgBinaryStream built with the writer's version and encoding, and passes
 * that memory to WriteSectionPages for the section. Only after that does it add the section to
 * Sections.
 */
namespace QUAVIRA.Cad.IO.Dwg;

using System;
using System.IO;
using QUAVIRA.Cad.IO;
using QUAVIRA.Cad.Model;
using global::QUAVIRA.Cad.Model.DataStorage;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.IO;
using QUAVIRA.Math;

internal class StorageSectionWriter : DwgWriter2 {
    /// <summary>
    /// Each writer has one section info object, and its name comes from StringLookup.
    /// </summary>
    private Dwg2004.Dwg2004SectionInfo dataStorageSection = new Dwg2004.Dwg2004SectionInfo(StringLookup.GetString(91145));

    public StorageSectionWriter(DxfWriter2 context, Stream stream)
        : base(context, stream) {
    }

    protected override void RegisterSections() {
        base.RegisterSections();
        this.WriteDataStorage();
        this.Sections.Add(this.dataStorageSection);
    }

    private void WriteDataStorage() {
        // The whole document data is serialized into memory first, and only then handed to
        // WriteSectionPages.
        MemoryStream memoryStream = new MemoryStream();
        DwgBinaryStream binaryStream = DwgBinaryStream.Create(memoryStream, this.Version, this.Encoding);
        DocumentData dataStorage = this.Model.GetDocumentData();
        DocumentData.DwgModelSerializer serializer = new DocumentData.DwgModelSerializer();
        serializer.Write(dataStorage, binaryStream);
        this.WriteSectionPages(this.dataStorageSection, memoryStream, true);
    }
}
