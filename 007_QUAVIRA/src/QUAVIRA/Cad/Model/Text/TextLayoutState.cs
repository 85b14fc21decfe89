using QUAVIRA.Math;
using QUAVIRA.Cad.Model.Entities;

namespace QUAVIRA.Cad.Model.Text
{
	/// <summary>Context for layouting and drawing</summary>
	internal class TextLayoutState
	{
		/// <summary>What is to be done (measuring/layouting or drawing)</summary>
		public BoundsMode Phase
		{
			get
			{
				return phase;
			}

			set
			{
				phase = value;
			}
		}

		/// <summary>Bounds of all text layouted so far</summary>
		public Bounds2D CurrentBounds
		{
			get
			{
				return currentBounds;
			}
		}

		/// <summary>Bounds of first line layouted</summary>
		public Bounds2D FirstBounds
		{
			get
			{
				return firstBounds;
			}

			set
			{
				firstBounds = value;
			}
		}

		/// <summary>Pending offset at the first line layouted</summary>
		public double FirstOffset
		{
			get
			{
				return firstOffset;
			}

			set
			{
				firstOffset = value;
			}
		}

		/// <summary>Bounds of last line layouted</summary>
		public Bounds2D LastBounds
		{
			get
			{
				return lastBounds;
			}

			set
			{
				lastBounds = value;
			}
		}

		/// <summary>Pending offset at the last line layouted</summary>
		public double LastOffset
		{
			get
			{
				return lastOffset;
			}

			set
			{
				lastOffset = value;
			}
		}

		/// <summary>How much white-space needs to be 'eaten' from an object
		/// with just white space for even spacing</summary>
		public double PendingOffset
		{
			get
			{
				return pendingOffset;
			}

			set
			{
				pendingOffset = value;
			}
		}

		/// <summary>Copy state from another context</summary>
		/// <param name="o">Other context</param>
		public void CopyFrom(TextLayoutState o)
		{
			phase = o.phase;
			// currentBounds is deep-copied so this state can grow its bounds without changing the
			// source, while first and last bounds are shared by reference.
			currentBounds.CopyFrom(o.currentBounds);
			// Only the reference is copied; a later in-place change to these bounds is seen by
			// both contexts.
			firstBounds = o.firstBounds;
			firstOffset = o.firstOffset;
			lastBounds = o.lastBounds;
			lastOffset = o.lastOffset;
			pendingOffset = o.pendingOffset;
		}

		/// <summary>
		/// First and last bounds stay null until a paragraph records its first line, and that null
		/// is the signal to set them.
		/// </summary>
		BoundsMode phase;
		Bounds2D currentBounds = new Bounds2D();
		Bounds2D firstBounds;
		double firstOffset;
		Bounds2D lastBounds;
		double lastOffset;
		double pendingOffset;
	}
}
