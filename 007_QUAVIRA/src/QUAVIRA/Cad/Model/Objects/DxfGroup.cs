using System.Collections.Generic;

namespace QUAVIRA.Cad.Model.Objects
{
	/// <summary>
	/// A group: a named selection of entities that are selected together. Groups stand in the
	/// group dictionary of the drawing under their names.
	/// </summary>
	public class DxfGroup : DxfObject, INamedObject
	{
		private string name_;
		private string description_ = string.Empty;
		private bool selectable_ = true;
		private readonly List<DxfHandledObject> members_ = new List<DxfHandledObject>();

		/// <summary>
		/// Initializes a group without a name.
		/// </summary>
		public DxfGroup()
		{
		}

		/// <summary>
		/// Initializes a group with the name.
		/// </summary>
		public DxfGroup( string name )
		{
			name_ = name;
		}

		/// <summary>
		/// Gets or sets the name, the group's key in the group dictionary.
		/// </summary>
		public string Name
		{
			get { return name_; }
			set { name_ = value; }
		}

		/// <summary>
		/// Gets or sets the description (DXF group code 300).
		/// </summary>
		public string Description
		{
			get { return description_; }
			set { description_ = value; }
		}

		/// <summary>
		/// Gets whether the group is unnamed: its name is empty or starts with '*' (DXF group code
		/// 70).
		/// </summary>
		public bool IsAnonymous
		{
			get { return string.IsNullOrEmpty( name_ ) || name_[0] == '*'; }
		}

		/// <summary>
		/// Gets or sets whether selecting a member selects the whole group (DXF group code 71).
		/// </summary>
		public bool Selectable
		{
			get { return selectable_; }
			set { selectable_ = value; }
		}

		/// <summary>
		/// Gets the members.
		/// </summary>
		public IList<DxfHandledObject> Members
		{
			get { return members_; }
		}

		/// <summary>Returns "GROUP".</summary>
		public override string ObjectType
		{
			get { return "GROUP"; }
		}

		/// <summary>Returns "AcDbGroup".</summary>
		public override string AcClass
		{
			get { return "AcDbGroup"; }
		}

		/// <summary>Calls visitor.Visit(this).</summary>
		public override void Accept( IObjectVisitor visitor )
		{
			visitor.Visit( this );
		}

		/// <summary>
		/// Returns the clone of this group in <paramref name="cloneContext"/>, creating it if
		/// needed.
		/// </summary>
		public override IGraphCloneable Clone( CloneContext cloneContext )
		{
			DxfGroup clone = (DxfGroup)cloneContext.GetExistingClone( this );
			if ( clone == null )
			{
				clone = new DxfGroup();
				cloneContext.RegisterClone( this, clone );
				clone.CopyFrom( this, cloneContext );
			}
			return clone;
		}

		/// <summary>
		/// Copies the name, description and members of <paramref name="from"/>; the members are
		/// resolved in the target model, those that can't be are left out.
		/// </summary>
		public override void CopyFrom( DxfHandledObject from, CloneContext cloneContext )
		{
			base.CopyFrom( from, cloneContext );
			DxfGroup group = (DxfGroup)from;
			name_ = group.name_;
			description_ = group.description_;
			selectable_ = group.selectable_;
			members_.Clear();
			foreach ( DxfHandledObject member in group.members_ )
			{
				DxfHandledObject clone = cloneContext.CloneReference( member );
				if ( clone != null )
					members_.Add( clone );
			}
		}

		/// <summary>
		/// Returns the name.
		/// </summary>
		public override string ToString()
		{
			return name_;
		}
	}
}
