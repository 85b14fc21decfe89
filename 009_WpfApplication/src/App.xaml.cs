/*
 * Picks the drawing to show at startup: the first command-line argument if there is one, otherwise
 * a file chosen in an open-file dialog. MainWindow reads it through FileName.
 */
using System.Windows;

namespace WpfApplication
{
    public partial class App : Application
    {
   
    private static string filename;
    
    public static string FileName { get { return filename; } }
    
    private void Application_Startup(object sender, StartupEventArgs e) {
      filename = null;
      if (e.Args.Length == 0) {
        Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
        dialog.Filter = "AutoCad files (*.DXF, *.DWG)|*.dxf;*.dwg";
        bool? result = dialog.ShowDialog();
        // If the dialog is cancelled, the name stays null, so MainWindow.Init skips loading and
        // the window stays empty.
        if (result == true) {
          filename = dialog.FileName;
        }
      }
      else {
        filename = e.Args[0];
      }
    }
  }

}
