using System;
using System.Windows.Forms;
using QUAVIRA.Cad.Model;

namespace DxfViewExample
{
    /// <summary>
    /// The viewer's window: a ViewControl showing the model fills it, and the title names the
    /// entity last selected (its type and layer).
    /// </summary>
    public class MainForm : Form
    {
        public MainForm(DxfModel model)
        {
            this.viewControl = new ViewControl();
            this.viewControl.Dock = DockStyle.Fill;
            this.viewControl.Model = model;
            this.viewControl.EntitySelected += ViewControl_EntitySelected;
            this.Controls.Add(this.viewControl);
        }

        private void ViewControl_EntitySelected(object sender, EntityEventArgs e)
        {
            this.Text = e.Entity.EntityType + " on layer " + e.Entity.Layer.Name;
        }

        private ViewControl viewControl;
    }
}
