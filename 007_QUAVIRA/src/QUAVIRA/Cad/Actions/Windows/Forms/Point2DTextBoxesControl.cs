using System;
using System.ComponentModel;
using System.Windows.Forms;
using QUAVIRA.Actions;
using QUAVIRA.Math;

namespace QUAVIRA.Cad.Actions.Windows.Forms
{
/// <summary>
/// Editor control for a 2D point.
/// </summary>
public class Point2DTextBoxesControl : UserControl
{
private Label label1;

private TextBox textBoxX;

private Label label2;

private TextBox textBoxY;

private Point2D point;

private DialogResult dialogResult;

private IContainer components;

/// <summary>
/// Occurs when point has changed.
/// </summary>
public event EventHandler PointChanged;

/// <summary>
/// Occurs when control is closed.
/// </summary>
public event EventHandler Closed;

/// <summary>
/// Gets the point.
/// </summary>
public Point2D Point => point;

/// <summary>
/// Gets the dialog result.
/// </summary>
public DialogResult DialogResult => dialogResult;

/// <summary>
/// Initializes a new instance of the <see cref="T:QUAVIRA.Cad.Actions.Windows.Forms.Point2DTextBoxesControl" /> class.
/// </summary>
public Point2DTextBoxesControl()
{
InitializeComponent();
}

/// <summary>
/// Sets <see cref="P:QUAVIRA.Cad.Actions.Windows.Forms.Point2DTextBoxesControl.Point" />.
/// </summary>
/// <param name="value">Value to set.</param>
/// <param name="context">The interaction context.</param>
public void SetPoint(Point2D value, InteractionContext context)
{
// Setting the box texts below fires their TextChanged handlers, so this call itself raises
// PointChanged once per box whose text parses.
point = value;
textBoxX.Text = point.X.ToString(context.LengthFormatString);
textBoxX.SelectAll();
textBoxY.Text = point.Y.ToString(context.LengthFormatString);
textBoxY.SelectAll();
// Focus goes to X last, so typing starts in X with its text selected and replaces it.
textBoxX.Focus();
}

/// <summary>Raises the <see cref="E:QUAVIRA.Cad.Actions.Windows.Forms.Point2DTextBoxesControl.PointChanged" /> event.</summary>
/// <param name="e">Event arguments.</param>
protected virtual void OnPointChanged(EventArgs e)
{
EventHandler pointChanged = PointChanged;
if (pointChanged != null)
{
pointChanged(this, e);
}
}

/// <summary>Raises the <see cref="E:QUAVIRA.Cad.Actions.Windows.Forms.Point2DTextBoxesControl.Closed" /> event.</summary>
/// <param name="e">Event arguments.</param>
protected virtual void OnClosed(EventArgs e)
{
EventHandler closed = Closed;
if (closed != null)
{
closed(this, e);
}
}

private void textBoxX_TextChanged(object sender, EventArgs e)
{
// Text that does not parse with the current culture leaves the point unchanged and raises no
// event, so partial input such as "-" is tolerated.
if (double.TryParse(textBoxX.Text, out var result))
{
point.X = result;
OnPointChanged(EventArgs.Empty);
}
}

private void textBoxY_TextChanged(object sender, EventArgs e)
{
if (double.TryParse(textBoxY.Text, out var result))
{
point.Y = result;
OnPointChanged(EventArgs.Empty);
}
}

/// <summary>
/// Both text boxes share this handler. DialogResult is set before Closed is raised, so listeners
/// can read it in their handler.
/// </summary>
private void textBoxX_KeyPress(object sender, KeyPressEventArgs e)
{
if (e.KeyChar == '\r')
{
dialogResult = DialogResult.OK;
OnClosed(EventArgs.Empty);
}
else if (e.KeyChar == '\x001b')
{
dialogResult = DialogResult.Cancel;
OnClosed(EventArgs.Empty);
}
}

/// <summary>
/// Clean up any resources being used.
/// </summary>
/// <param name="disposing">
/// true if managed resources should be
/// disposed; otherwise, false.
/// </param>
protected override void Dispose(bool disposing)
{
if (disposing && components != null)
{
components.Dispose();
}
base.Dispose(disposing);
}

private void InitializeComponent()
{
label1 = new Label();
textBoxX = new TextBox();
label2 = new Label();
textBoxY = new TextBox();
SuspendLayout();
label1.AutoSize = true;
label1.Location = new global::System.Drawing.Point(3, 6);
label1.Name = StringLookup.GetString(90835);
label1.Size = new global::System.Drawing.Size(14, 13);
label1.TabIndex = 0;
label1.Text = StringLookup.GetString(90844);
textBoxX.Location = new global::System.Drawing.Point(23, 3);
textBoxX.Name = StringLookup.GetString(90842);
textBoxX.Size = new global::System.Drawing.Size(100, 20);
textBoxX.TabIndex = 1;
textBoxX.TextChanged += new EventHandler(textBoxX_TextChanged);
textBoxX.KeyPress += new KeyPressEventHandler(textBoxX_KeyPress);
label2.AutoSize = true;
label2.Location = new global::System.Drawing.Point(129, 6);
label2.Name = StringLookup.GetString(90817);
label2.Size = new global::System.Drawing.Size(14, 13);
label2.TabIndex = 2;
label2.Text = StringLookup.GetString(90826);
textBoxY.Location = new global::System.Drawing.Point(149, 3);
textBoxY.Name = StringLookup.GetString(90824);
textBoxY.Size = new global::System.Drawing.Size(100, 20);
textBoxY.TabIndex = 3;
textBoxY.TextChanged += new EventHandler(textBoxY_TextChanged);
textBoxY.KeyPress += new KeyPressEventHandler(textBoxX_KeyPress);
AutoScaleDimensions = new global::System.Drawing.SizeF(6f, 13f);
AutoScaleMode = AutoScaleMode.Font;
Controls.Add(textBoxY);
Controls.Add(label2);
Controls.Add(textBoxX);
Controls.Add(label1);
Name = StringLookup.GetString(90815);
Size = new global::System.Drawing.Size(255, 26);
ResumeLayout(false);
PerformLayout();
}
}
}
