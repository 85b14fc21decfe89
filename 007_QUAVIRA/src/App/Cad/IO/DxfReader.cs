using System;
using System.IO;
using System.Collections.Generic;
using QUAVIRA;
using QUAVIRA.Cad;
using QUAVIRA.Cad.Model;
using QUAVIRA.Cad.Model.Tables;
using QUAVIRA.Cad.Model.Objects;
using QUAVIRA.Cad.Model.Entities;
using QUAVIRA.Text;
using QUAVIRA.Cad.Base;

namespace QUAVIRA.Cad.IO
{
	/// <summary>
	/// DxfReader reads the content of a DXF file to a <see cref="DxfModel"/>.
	/// <example>
	/// This example shows how to read a DXF file and dump it to the standard output stream.
	/// <code source="..\Examples\CS\ReadAndDump.cs" lang="cs"/>
	/// </example>
	/// </summary>
	/// <remarks><note type="caution">
	/// Multiple <see cref="DxfReader"/> objects can safely read in parallel, but a single
	/// <see cref="DxfReader"/> instance must be only used from a single thread. This is in line with
	/// .NETs rule that classes are multithreading safe in general unless there is strong evidence
	/// otherwise.
	/// </note></remarks>
	public partial class DxfReader: IDisposable
	{
        #region Construction

		/// <summary>
        /// Opens the given <paramref name="stream"/> for reading.
		/// </summary>
		/// <param name="stream">The file to open for reading.</param>
		/// <exception cref="ArgumentNullException">Thrown if <paramref name="stream"/> is <c>null</c>.
		/// </exception>
		/// <exception cref="IOException">Thrown if there was an IO error opening the file.</exception>
        public DxfReader(Stream stream)
            : this(stream, new ReadConfig())
        {
        }

        /// <summary>
        /// Opens the given <paramref name="stream"/> for reading.
        /// </summary>
        /// <param name="stream">The file to open for reading.</param>
        /// <param name="config">Read configuration.</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="stream"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="IOException">Thrown if there was an IO error opening the file.</exception>
        public DxfReader(Stream stream, ReadConfig config)
        {
            // The stream is the caller's; this reader does not open it. Length must be readable
            // here, so the stream has to support seeking.
            this.stream = stream;
            // A null config falls back to defaults, so config is never null after this
            // constructor.
            this.config = config ?? new ReadConfig();
            // The length is read once. streamLength is readonly, so only a constructor can set it.
            this.streamLength = stream.Length;
            // Binary-header detection runs last, after stream, config and length are all assigned.
            DetectBinaryHeader(stream);
        }

		/// <summary>
        /// Opens the given <paramref name="stream"/> for reading, using the default code page <paramref name="defaultCodePage"/>.
		/// </summary>
        /// <remarks><paramref name="defaultCodePage"/> is used when no explicit encoding is specified in the
        /// file. This encoding is (re)assigned on $DWGCODEPAGE in the file, if present.</remarks>
		/// <param name="stream">The file to open for reading.</param>
		/// <param name="defaultCodePage">Default code page to use for parsing $DWGCODEPAGE var and if that
		/// variable is not defined.</param>
		/// <exception cref="ArgumentNullException">Thrown if <paramref name="stream"/> is <c>null</c>.
		/// </exception>
		/// <exception cref="IOException">Thrown if there was an IO error opening the file.</exception>
        [Obsolete("This constructor is replaced by DxfReader(Stream, ReadConfig")]
        public DxfReader(Stream stream, int defaultCodePage)
		{
			this.stream = stream;
            this.streamLength = stream.Length;
            // Starts from default settings and changes only the code page, so every other setting
            // matches the config-based constructors.
            config = new ReadConfig();
            config.DefaultCodePage = defaultCodePage;
            DetectBinaryHeader(stream);
		}

        /// <summary>
		/// Opens the given <paramref name="filename"/> for reading.
		/// </summary>
		/// <param name="filename">The file to open for reading.</param>
		/// <exception cref="ArgumentNullException">Thrown if <paramref name="filename"/> is <c>null</c>.
		/// </exception>
		/// <exception cref="FileNotFoundException">Thrown if no file with the given name could be found.</exception>
		/// <exception cref="IOException">Thrown if there was an IO error opening the file.</exception>
        public DxfReader(string filename)
            : this(filename, new ReadConfig())
        {
        }

		/// <summary>
		/// Opens the given <paramref name="filename"/> for reading, using the default code page <paramref name="defaultCodePage"/>.
		/// </summary>
        /// <remarks><paramref name="defaultCodePage"/> is used when no explicit encoding is specified in the
        /// file. This encoding is (re)assigned on $DWGCODEPAGE in the file, if present.</remarks>
		/// <param name="filename">The file to open for reading.</param>
		/// <param name="defaultCodePage">Default code page to use for parsing $DWGCODEPAGE var and if that
		/// variable is not defined.</param>
		/// <exception cref="ArgumentNullException">Thrown if <paramref name="filename"/> is <c>null</c>.
		/// </exception>
		/// <exception cref="FileNotFoundException">Thrown if no file with the given name could be found.</exception>
		/// <exception cref="IOException">Thrown if there was an IO error opening the file.</exception>
        [Obsolete("This constructor is replaced by DxfReader(string, ReadConfig")]
        public DxfReader(string filename, int defaultCodePage)
		{
			this.fileName = filename;
			// Unlike the Stream constructors, the reader opens this stream itself from the file
			// name.
			stream = DxfUtil.OpenFileRead(filename);
            streamLength = stream.Length;
            config = new ReadConfig();
            config.DefaultCodePage = defaultCodePage;
			DetectBinaryHeader(stream);
		}

        /// <summary>
        /// Opens the given <paramref name="filename"/> for reading.
        /// </summary>
        /// <param name="filename">The file to open for reading.</param>
        /// <param name="config">Read configuration.</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="filename"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="FileNotFoundException">Thrown if no file with the given name could be found.</exception>
        /// <exception cref="IOException">Thrown if there was an IO error opening the file.</exception>
        public DxfReader(string filename, ReadConfig config)
        {
            this.fileName = filename;
            // A null config is replaced by defaults, as in the Stream constructor.
            this.config = config ?? new ReadConfig();
            this.stream = DxfUtil.OpenFileRead(filename);
            this.streamLength = stream.Length;
            DetectBinaryHeader(stream);
        }

        #endregion

        #region Events

        /// <summary>
        /// Event is raised before the header variables are read.
        /// </summary>
        public event EventHandler<ReadEventArgs> BeforeRead
        {
            // Combining a null handler returns the other delegate unchanged, so subscribing null
            // has no effect.
            add { beforeRead += value; }
            remove { beforeRead -= value; }
        }

        /// <summary>
        /// Event is raised now and then to report progress.
        /// </summary>
        public event ProgressEventHandler Progress
        {
            add { progressHandler += value; }
            remove { progressHandler -= value; }
        }

		#endregion

        /// <summary>
        /// This is pi / 180. For example, 90 degrees * DegreesToRadians = 1.5707963267948966
        /// radians.
        /// </summary>
        internal const double DegreesToRadians = 0.017453292519943295;

        /// <summary>
        /// Maps each header variable name to the handler that applies its value; built on first
        /// use (see <see cref="HeaderVariables"/>).
        /// </summary>
        private static Dictionary<string, GroupCodeAction> groupCodeActions => HeaderVariables.groupCodeActions;

        private HandleReader context;
        private DxfFileReader documentBuilder;
        private ReadConfig config;
        private Stream stream;
        private string fileName;
        private int startOffset;
        /// <summary>
        /// This is only set in constructors that take a stream or file name. The model and context
        /// constructor leaves it at 0.
        /// </summary>
        private readonly long streamLength;
        private int pendingCount;
        private bool isBinary;
        private bool hasVersionFlag;
        private GroupValue previousToken;
        private GroupValue tagReader;
        private DxfModel model;
        private EventHandler<ReadEventArgs> beforeRead;
        private ProgressEventHandler progressHandler;

        private bool keepGoing = true;
        private readonly DxfMessageCollection messages = new DxfMessageCollection();
        private readonly List<string> pendingNames = new List<string>();
        private readonly List<DxfEntity> paperSpaceEntities = new List<DxfEntity>();
        /// <summary>
        /// Each pair holds an entity and the layer name read for it. The lists below pair other
        /// objects with the name or handle read for them in the same way.
        /// </summary>
        private readonly List<Pair<DxfEntity, string>> layerNames = new List<Pair<DxfEntity, string>>();
        private readonly List<Pair<DxfEntity, string>> lineTypeNames = new List<Pair<DxfEntity, string>>();
        private readonly List<Pair<DxfRasterImage, ulong>> rasterImageHandles = new List<Pair<DxfRasterImage, ulong>>();
        private readonly List<Pair<DxfMLineStyle.Element, string>> mlineElementNames = new List<Pair<DxfMLineStyle.Element, string>>();
        private readonly List<Pair<DxfView, ulong>> pendingViews = new List<Pair<DxfView, ulong>>();
        private readonly List<Pair<DxfVPort, ulong>> pendingVPorts = new List<Pair<DxfVPort, ulong>>();
        private readonly Dictionary<string, UnsupportedObject> unsupportedObjects = new Dictionary<string, UnsupportedObject>();
        private readonly List<Pair<DxfDimension, string>> dimensionStyleNames = new List<Pair<DxfDimension, string>>();
        private readonly List<Pair<DxfMLine, ulong>> mLineStyleHandles = new List<Pair<DxfMLine, ulong>>();
        private readonly List<Pair<DxfLeader, ulong>> leaderHandleReferences = new List<Pair<DxfLeader, ulong>>();
        private readonly List<Pair<DxfViewport, ulong>> pendingViewportHandles = new List<Pair<DxfViewport, ulong>>();

        /// <summary>
        /// This is readonly, but a constructor can still overwrite it. The private constructor
        /// replaces 2000 with -1.
        /// </summary>
        private readonly int chunkSize = 2000;

		private bool isLoading = true;

		/// <summary>
		/// Constructs the <see cref="DxfReader"/> for an existing model and read context.
		/// </summary>
		/// <param name="model">Model to add the parsed data to.</param>
		/// <param name="context">Read context to get the data from.</param>
		private DxfReader(DxfModel model, HandleReader context)
		{
			// Field initializers run before a constructor body, so this -1 replaces the 2000 set
			// above.
			chunkSize = -1;
            this.model = model;
			this.context = context;
            config = new ReadConfig();
            // messages is already set by its field initializer at this point. The parser and this
            // reader therefore share one message collection.
            documentBuilder = new DxfFileReader(model, messages, config);
		}
	}
}
