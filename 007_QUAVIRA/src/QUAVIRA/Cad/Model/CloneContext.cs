using System.Collections.Generic;
using QUAVIRA.Cad.Base;

namespace QUAVIRA.Cad.Model
{
	/// <summary>
	/// Keeps the clones made in one cloning operation, so that an object reached twice in the
	/// graph is copied once and references between cloned objects point at the copies. It also
	/// says how references to objects that are not cloned are resolved in the target model.
	/// </summary>
	public class CloneContext
	{
		private readonly DxfModel sourceModel_;
		private readonly DxfModel targetModel_;
		private readonly ReferenceResolutionType referenceResolutionType_;
		private readonly Dictionary<IGraphCloneable, IGraphCloneable> clones_ =
			new Dictionary<IGraphCloneable, IGraphCloneable>( ReferenceComparer.Instance );
		private bool cloneExact_;
		private bool renameClashingBlocks_;
		private readonly List<DxfMessage> messages_ = new List<DxfMessage>();

		/// <summary>
		/// Sets up a context for cloning from the source model into the target model.
		/// </summary>
		public CloneContext( DxfModel sourceModel, DxfModel targetModel, ReferenceResolutionType referenceResolutionType )
		{
			sourceModel_ = sourceModel;
			targetModel_ = targetModel;
			referenceResolutionType_ = referenceResolutionType;
		}

		/// <summary>
		/// The model the cloned objects come from.
		/// </summary>
		public DxfModel SourceModel
		{
			get { return sourceModel_; }
		}

		/// <summary>
		/// The model the clones are meant for.
		/// </summary>
		public DxfModel TargetModel
		{
			get { return targetModel_; }
		}

		/// <summary>
		/// What happens to a referenced object that the target model lacks.
		/// </summary>
		public ReferenceResolutionType ReferenceResolutionType
		{
			get { return referenceResolutionType_; }
		}

		/// <summary>
		/// When true, clones keep the handles of their originals and are not added to the target
		/// model's tables.
		/// </summary>
		public bool CloneExact
		{
			get { return cloneExact_; }
			set { cloneExact_ = value; }
		}

		/// <summary>
		/// When true, a cloned block whose name the target model already uses gets a new name.
		/// </summary>
		public bool RenameClashingBlocks
		{
			get { return renameClashingBlocks_; }
			set { renameClashingBlocks_ = value; }
		}

		/// <summary>
		/// The messages of the cloning, such as the names of blocks that clash.
		/// </summary>
		public IList<DxfMessage> Messages
		{
			get { return messages_; }
		}

		/// <summary>
		/// The second pass of a cloning: the clones that resolve references (<see cref="ICloneBuilder"/>)
		/// point them at the copies, now that every copy is known.
		/// </summary>
		public void ResolveReferences()
		{
			foreach ( IGraphCloneable clone in new List<IGraphCloneable>( clones_.Values ) )
			{
				ICloneBuilder builder = clone as ICloneBuilder;
				if ( builder != null )
				{
					builder.ResolveReferences( this );
				}
			}
		}

		/// <summary>
		/// The clone already made of the given object in this context, or null.
		/// </summary>
		public IGraphCloneable GetExistingClone( IGraphCloneable original )
		{
			IGraphCloneable clone;
			if ( original != null && clones_.TryGetValue( original, out clone ) )
			{
				return clone;
			}
			return null;
		}

		/// <summary>
		/// Registers the clone of an object; done before the clone's content is copied, so that
		/// references back to the object met on the way resolve to the clone.
		/// </summary>
		public void RegisterClone( IGraphCloneable original, IGraphCloneable clone )
		{
			clones_[original] = clone;
		}

		/// <summary>
		/// Clones the given object once in this context; null gives null.
		/// </summary>
		public IGraphCloneable Clone( IGraphCloneable original )
		{
			if ( original == null )
			{
				return null;
			}
			IGraphCloneable clone = GetExistingClone( original );
			return clone ?? original.Clone( this );
		}

		/// <summary>
		/// Resolves a pointer to an object: its clone when it is cloned in this context, the
		/// object itself when the clone stays in its model, else as the resolution type says.
		/// </summary>
		public DxfHandledObject CloneReference( DxfHandledObject original )
		{
			if ( original == null )
			{
				return null;
			}
			DxfHandledObject clone = (DxfHandledObject)GetExistingClone( original );
			if ( clone != null )
			{
				return clone;
			}
			if ( sourceModel_ == targetModel_ )
			{
				return original;
			}
			switch ( referenceResolutionType_ )
			{
				case ReferenceResolutionType.CloneMissing:
					return (DxfHandledObject)original.Clone( this );
				case ReferenceResolutionType.FailOnMissing:
					throw new DxfException( "No clone of " + original + " in the target model." );
				default:
					return null;
			}
		}

		/// <summary>
		/// Compares keys by identity, so that objects with their own Equals stay apart.
		/// </summary>
		private sealed class ReferenceComparer : IEqualityComparer<IGraphCloneable>
		{
			public static readonly ReferenceComparer Instance = new ReferenceComparer();

			public bool Equals( IGraphCloneable x, IGraphCloneable y )
			{
				return ReferenceEquals( x, y );
			}

			public int GetHashCode( IGraphCloneable obj )
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode( obj );
			}
		}
	}
}
