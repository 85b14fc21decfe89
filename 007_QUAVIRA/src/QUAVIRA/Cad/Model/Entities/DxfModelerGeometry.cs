using System;
using System.Collections.Generic;
using System.IO;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Model.Entities
{
	/// <summary>
	/// Base class of the entities that hold ACIS modeler data.
	/// </summary>
	public abstract partial class DxfModelerGeometry : DxfEntity
	{
		/// <summary>
		/// Gets or sets the acis format integration version.
		/// </summary>
		public short AcisFormatIntegrationVersion
		{
			get => acisFormatIntegrationVersion_;
			set => acisFormatIntegrationVersion_ = value;
		}

		/// <summary>
		/// Gets or sets the center.
		/// </summary>
		public Point3D? Center
		{
			get => center_;
			set => center_ = value;
		}

		/// <summary>
		/// Gets the encrypted sat stream from sab text lines.
		/// </summary>
		public List<string> EncryptedSatStreamFromSabTextLines
		{
			get => encryptedSatStreamFromSabTextLines_;
		}

		/// <summary>
		/// Gets the encrypted sat text lines.
		/// </summary>
		public List<string> EncryptedSatTextLines
		{
			get => encryptedSatTextLines_;
		}

		/// <summary>
		/// Gets or sets the guid.
		/// </summary>
		public Guid Guid
		{
			get => guid_;
			set => guid_ = value;
		}

		/// <summary>
		/// Gets or sets the is empty.
		/// </summary>
		public bool IsEmpty
		{
			get => isEmpty_;
			set => isEmpty_ = value;
		}

		/// <summary>
		/// Gets or sets the is sab.
		/// </summary>
		public bool IsSab
		{
			get => isSab_;
			set => isSab_ = value;
		}

		/// <summary>
		/// Gets the materials.
		/// </summary>
		public List<ModelerGeometryMaterial> Materials
		{
			get => materials_;
		}

		/// <summary>
		/// Gets or sets the sat version.
		/// </summary>
		public int SATVersion
		{
			get => sATVersion_;
			set => sATVersion_ = value;
		}

		/// <summary>
		/// Gets or sets the sab stream.
		/// </summary>
		public MemoryStream SabStream
		{
			get => sabStream_;
			set => sabStream_ = value;
		}

		/// <summary>
		/// Gets or sets the sat text.
		/// </summary>
		public string SatText
		{
			get => satText_;
			set => satText_ = value;
		}

		/// <summary>
		/// Gets the silhouettes.
		/// </summary>
		public List<Silhouette> Silhouettes
		{
			get => silhouettes_;
		}

		/// <summary>
		/// Gets the wires.
		/// </summary>
		public List<Wire> Wires
		{
			get => wires_;
		}

		/// <summary>
		/// Copies the data of <paramref name="from"/> to this one.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfModelerGeometry other = (DxfModelerGeometry)from;
			acisFormatIntegrationVersion_ = other.acisFormatIntegrationVersion_;
			center_ = other.center_;
			guid_ = other.guid_;
			isEmpty_ = other.isEmpty_;
			isSab_ = other.isSab_;
			sATVersion_ = other.sATVersion_;
			sabStream_ = other.sabStream_;
			satText_ = other.satText_;
			encryptedSatStreamFromSabTextLines_.Clear();
			encryptedSatStreamFromSabTextLines_.AddRange( other.encryptedSatStreamFromSabTextLines_ );
			encryptedSatTextLines_.Clear();
			encryptedSatTextLines_.AddRange( other.encryptedSatTextLines_ );
			materials_.Clear();
			materials_.AddRange( other.materials_ );
			silhouettes_.Clear();
			silhouettes_.AddRange( other.silhouettes_ );
			wires_.Clear();
			wires_.AddRange( other.wires_ );
		}

		short acisFormatIntegrationVersion_;
		Point3D? center_;
		readonly List<string> encryptedSatStreamFromSabTextLines_ = new List<string>();
		readonly List<string> encryptedSatTextLines_ = new List<string>();
		Guid guid_;
		bool isEmpty_;
		bool isSab_;
		readonly List<ModelerGeometryMaterial> materials_ = new List<ModelerGeometryMaterial>();
		int sATVersion_;
		MemoryStream sabStream_;
		string satText_;
		readonly List<Silhouette> silhouettes_ = new List<Silhouette>();
		readonly List<Wire> wires_ = new List<Wire>();
	}
}
