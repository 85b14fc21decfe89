using System;
using System.Collections.Generic;
using QUAVIRA.Cad.IO;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities {
    /// <summary>
    /// The columns part of an MText entity.
    /// </summary>
    public class ColumnsData : IGraphCloneable {

        #region Constructors

        /// <summary>
        /// Creates a columns objects with default values.
        /// </summary>
        public ColumnsData() {}

        /// <summary>
        /// Creates a columns objects with the specified values.
        /// </summary>
        /// <param name="columnType">The type of column.</param>
        /// <param name="columnWidth">The width of (the first) columns.</param>
        /// <param name="gutter">The gap between columns.</param>
        public ColumnsData(ColumnType columnType, double columnWidth, double gutter) {
            // ColumnType.None is rejected here; the parameterless constructor covers text without
            // columns.
            if (columnType == ColumnType.None)
                throw new ArgumentException("columnType should be " + ColumnType.None + " in order for this method to be called.", "columnType");
            _columnType = columnType;
            _columnWidth = columnWidth;
            _gutter = gutter;

        }

        /// <summary>
        /// Creates a columns objects with the specified values.
        /// </summary>
        /// <param name="columnType">The type of column.</param>
        /// <param name="columnWidth">The width of (the first) columns.</param>
        /// <param name="gutter">The gap between columns.</param>
        /// <param name="columns">The individual columns (may not be specified).</param>
        public ColumnsData(ColumnType columnType, double columnWidth, double gutter, params ColumnData[] columns) :
            this(columnType, columnWidth, gutter) {
            // The given columns are added in order; calling without any leaves the list empty.
            _columns.AddRange(columns);
        }

        #endregion

        #region Public Instance Properties

        /// <summary>
        /// Gets or sets the gap between columns.
        /// </summary>
        public double Gutter {
            get { return _gutter; }
            set { _gutter = value; }
        }

        /// <summary>
        /// Gets or sets the width of (the first) column.
        /// </summary>
        public double ColumnWidth {
            get { return _columnWidth; }
            set { _columnWidth = value; }
        }

        /// <summary>
        /// Gets or sets the spacing.
        /// </summary>
        internal double Spacing
        {
            // Spacing lives in the field that CopyProperties copies in every clone.
            get { return _columnHeight; }
            set { _columnHeight = value; }
        }

        /// <summary>
        /// Gets the list of columns.
        /// </summary>
        public List<ColumnData> Columns => _columns;

        /// <summary>
        /// Gets or sets the type of column.
        /// </summary>
        public ColumnType ColumnType {
            get { return _columnType; }
            set { _columnType = value; }
        }

        /// <summary>
        /// Gets or sets whether there should automatically determined height.
        /// </summary>
        public bool AutoHeight {
            get { return _autoHeight; }
            set { _autoHeight = value; }
        }

        /// <summary>
        /// Gets or sets whether the flow is vertical instead of horizontal.
        /// </summary>
        public bool FlowReversed {
            get { return _flowReversed; }
            set { _flowReversed = value; }
        }

        #endregion

        #region IGraphCloneable Members

        /// <summary>
        /// Implements deep cloning.
        /// </summary>
        /// <param name="context">The clone context.</param>
        /// <returns>A clone of the object.</returns>
        public IGraphCloneable Clone(CloneContext context) {
            ColumnsData clone = (ColumnsData) context.GetExistingClone(this);
            if (clone == null) {
                clone = new ColumnsData();
                // Registering the clone before copying lets a reference back to this object, met
                // while cloning the columns, resolve to this clone instead of recursing.
                context.RegisterClone(this, clone);
                clone.CopyFrom(context, this);
            }
            return clone;
        }
        
        /// <summary>
        /// Performs a deep copy.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="from"></param>
        public void CopyFrom(CloneContext context, ColumnsData from) {
            CopyProperties(from);
            // Existing columns are dropped first, so the result holds exactly the source's
            // columns.
            _columns.Clear();
            // Columns go through the context so a column already cloned in this graph is reused,
            // not duplicated.
            foreach (ColumnData column in from._columns)
                _columns.Add((ColumnData)context.Clone(column));
        }

        /// <summary>
        /// Copy the defined properties from another ColumnsData instance to this one.
        /// </summary>
        /// <param name="from"></param>
        private void CopyProperties(ColumnsData from) {
            // Only scalar settings are copied here; each caller fills the column list its own way.
            _gutter = from._gutter;
            _columnWidth = from._columnWidth;
            _columnHeight = from._columnHeight;
            _columnType = from._columnType;
            _autoHeight = from._autoHeight;
            _flowReversed = from._flowReversed;
        }

        /// <inheritdoc />
        public ColumnsData CloneShallow() {
            ColumnsData clone = new ColumnsData();
            clone.CopyFromShallow(this);
            return clone;
        }

        /// <inheritdoc />
        public void CopyFromShallow(ColumnsData from) {
            CopyProperties(from);
            _columns.Clear();
            // Even the shallow copy builds its own list and copies each column, so editing the
            // clone's list never changes the source's list.
            foreach (ColumnData column in from._columns)
                _columns.Add(column.CloneShallow());
        }

        #endregion

        #region Private Instance Fields

        /// <summary>
        /// The list is created once and never replaced; Columns hands it out directly, so callers
        /// edit it in place.
        /// </summary>
        private readonly List<ColumnData> _columns = new List<ColumnData>();
        private double _gutter;
        private double _columnWidth;
        private double _columnHeight;
        private ColumnType _columnType;
        private bool _autoHeight;
        private bool _flowReversed;

        #endregion
    }
}
