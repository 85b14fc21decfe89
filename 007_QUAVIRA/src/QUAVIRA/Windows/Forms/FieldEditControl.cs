using System.Drawing;
using System.Windows.Forms;
using QUAVIRA.Actions;

namespace QUAVIRA.Windows.Forms
{
	/// <summary>
	/// What an interactor draws on a WinForms control while it works.
	/// </summary>
	public interface IInteractorWinFormsDrawable
	{
		/// <summary>
		/// Draws on <paramref name="graphics"/>.
		/// </summary>
		void Draw( Graphics graphics, InteractionContext context );
	}

	/// <summary>
	/// A labelled text box for typing a value while an interactor works.
	/// </summary>
	public class FieldEditControl : UserControl
	{
		/// <summary>
		/// A hidden field with the given label.
		/// </summary>
		public static FieldEditControl Create( string label )
		{
			FieldEditControl control = new FieldEditControl();
			control.label_.Text = label;
			control.Visible = false;
			return control;
		}

		FieldEditControl()
		{
			label_.AutoSize = true;
			label_.Dock = DockStyle.Left;
			textBox_.Dock = DockStyle.Fill;
			Controls.Add( textBox_ );
			Controls.Add( label_ );
			Height = textBox_.PreferredHeight;
		}

		/// <summary>
		/// The text box the value is typed in.
		/// </summary>
		public TextBox TextBox => textBox_;

		readonly Label label_ = new Label();
		readonly TextBox textBox_ = new TextBox();
	}
}
