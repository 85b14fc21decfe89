using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using QUAVIRA.Cad.Base;
using QUAVIRA.Cad.IO.Dwg;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Objects.Annotations;
using CryptoUtilities;
using Licensing;

namespace QUAVIRA.Cad.IO
{
    /// <summary>
    /// This class is used to write a drawing model to the dwg file format.
    /// </summary>
    public class DwgWriter
    {
        /// <summary>
        /// This constructor can be used when there's no special configuration to set.
        /// </summary>
        /// <param name="stream">The stream to write on.</param>
        /// <param name="model">The model to write.</param>
        public DwgWriter(Stream stream, DxfModel model)
        {
            // Both seekability and write access are required, and this check runs before any field
            // is set.
            if (!stream.CanSeek || !stream.CanWrite)
                throw new ArgumentException(StringLookup.GetString(71628));

            _model = model;
            _stream = stream;
            // The version is read once here and later picks the writer in Write. The range check
            // in Write reads the header again.
            _drawingVersion = model.Header.AcadVersion;

            _encoding = QUAVIRA.Text.Encodings.GetEncoding((int)(model.Header.DrawingCodePage));
        }

        private WriteConfig _writeConfig;
        private DxfModel _model;
        private DxfVersion _drawingVersion;
        private Stream _stream;
        private Encoding _encoding;
        private bool _autoCloseStream = true;

        /// <summary>
        /// This constructor can be used to pass a write configuration.
        /// </summary>
        /// <param name="stream">The stream to write on.</param>
        /// <param name="model">The model to write.</param>
        /// <param name="config">A config object specifying some intrinsics of the written file.</param>
        public DwgWriter(Stream stream, DxfModel model, WriteConfig config)
            : this(stream, model)
        {
            // Config may be null; the static Write overloads pass null by default.
            _writeConfig = config;
        }

        /// <summary>
        /// Tell the writer whether to close the stream after writing.
        /// </summary>
        /// <remarks>
        /// Default behavior is to close the stream after writing.
        /// </remarks>
        public bool AutoCloseStream
        {
            get { return _autoCloseStream; }
            set { _autoCloseStream = value; }
        }

        /// <summary>
        /// Static method for quick write of a dxf model to a file.
        /// </summary>
        /// <param name="filename">The dwg file to create.</param>
        /// <param name="model">The model to write.</param>
        /// <param name="config">An optional write configuration object</param>
        public static void Write(string filename, DxfModel model, WriteConfig config = null)
        {
            DxfMessage[] messages;
            // Validation happens before the file is created, so an invalid model leaves no file
            // behind.
            if (!model.Validate(new ValidationContext(model, FileFormat.Dwg), out messages))
                throw new DxfException(StringLookup.GetString(71573), messages);

            using (var stream = (File.Create(filename)))
            {
                DwgWriter writer = new DwgWriter(stream, model, config);
                // Validation was already done above, so it is skipped here. The using block
                // disposes the file stream even when AutoCloseStream is false.
                writer.Write(false);
            }
        }

        /// <summary>
        /// Static method for quick write of a dxf model to a stream.
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="model">The model to write.</param>
        /// <param name="config">An optional write configuration object</param>
        public static void Write(Stream stream, DxfModel model, WriteConfig config = null)
        {
            DwgWriter writer = new DwgWriter(stream, model, config);
            // This overload validates the model and closes the caller's stream, because
            // AutoCloseStream defaults to true.
            writer.Write();
        }

        /// <summary>
        /// Writes the model to the underlying destination
        /// </summary>
        public void Write()
        {
            Write(true);
        }

        /// <summary>
        /// Writes the model to the underlying destination
        /// performing validation only if asked explicitly.
        /// </summary>
        /// <param name="validate">Whether to validate the given model</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Write(bool validate)
        {
            // The licence is checked first, so an unlicensed call fails before validation or any
            // write.
            LicenseChecker.EnsureLicensed(LicensedFeature.WwCadProfessionalNetCore);

            if (validate)
            {
                DxfMessage[] messages;
                if (!_model.Validate(new ValidationContext(_model, FileFormat.Dwg), out messages))
                    throw new DxfException(StringLookup.GetString(71516), messages);
            }

            // Versions outside Dxf13 through Dxf32 are rejected before anything is written to the
            // stream.
            if (_model.Header.AcadVersion < DxfVersion.Dxf13 || _model.Header.AcadVersion > DxfVersion.Dxf32)
                throw new NotSupportedException(StringLookup.GetString(71473));

            DxfWriter2 vars = new DxfWriter2(_model, FileFormat.Dwg, _writeConfig);

            _model.DwgApiFix(vars);

            // The current annotation scale is held aside and cleared so the writers below see
            // none. It is put back after the switch.
            DxfScale scale = _model.Header.CurrentAnnotationScale;
            _model.Header.CurrentAnnotationScale = null;

            switch (_drawingVersion)
            {
                case DxfVersion.Dxf13:
                    DwgWriterPng.Save(vars, _stream);
                    break;
                case DxfVersion.Dxf14:
                    DwgWriterBmp.Save(vars, _stream);
                    break;
                case DxfVersion.Dxf15:
                    DwgWriterBmpExtended.Save(vars, _stream);
                    break;
                case DxfVersion.Dxf18:
                    new DwgWriter2(vars, _stream).WriteFile();
                    break;
                case DxfVersion.Dxf21:
                    DwgWriter3.Write(vars, _stream);
                    break;
                case DxfVersion.Dxf24:
                    new DwgWriter2(
                        vars,
                        _stream).WriteFile();
                    break;
                // Dxf27 and Dxf32 share the same storage section writer.
                case DxfVersion.Dxf27:
                case DxfVersion.Dxf32:
                    new StorageSectionWriter(
                        vars, _stream).WriteFile();
                    break;
            }

            _model.Header.CurrentAnnotationScale = scale;

            // The stream stays open when AutoCloseStream is false, so the caller must close it.
            if (_autoCloseStream)
                _stream.Close();
        }
    }
}
