/*
 * Picks a drawing file from the first command-line argument or, if there is none, from an
 * open-file dialog, and exits with code 0 when the dialog is cancelled. It then reads the file
 * into a model and runs the main form with that model.
 */
using System;
using System.Windows.Forms;
using QUAVIRA.Cad.IO;

namespace DxfViewExample
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string fileName = null;
            // Only args[0] is used, and any further arguments are ignored.
            if (args.Length > 0)
                fileName = args[0];
            else
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "AutoCAD files (*.dxf, *.dwg)|*.dxf;*.dwg";

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        fileName = openFileDialog.FileName;
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Error occurred: " + e.Message);
                        Environment.Exit(1);
                    }
                }
                else
                    Environment.Exit(0);
            }

            // Deal with either a DXF or a DWG file.
            QUAVIRA.Cad.Model.DxfModel model;
            string extension = System.IO.Path.GetExtension(fileName);
            // The comparison ignores case, so ".DWG" is read as DWG, while any other extension, or
            // none at all, falls through to the DXF reader.
            if (string.Compare(extension, ".dwg", true) == 0)
                model = DwgReader.Read(fileName);
            else
                model = DxfReader.Read(fileName);

            // Blocks until the main form closes.
            Application.Run(new MainForm(model));
        }
    }
}
