/*
 * Shows the Reg dialog modally, then runs ExcelToKmlForm only if isLogin is true afterwards;
 * otherwise the program ends without opening any window.
 */
using System;
using System.Windows.Forms;

namespace LanveNix
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Reg login = new Reg();
            login.ShowDialog();
            if (login.isLogin)
                Application.Run(new ExcelToKmlForm());
        }
    }
}
