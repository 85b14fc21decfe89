using System.Windows.Forms;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using LanveNix;

namespace LanveNix
{
    /// <summary>
    /// 登录窗口
    /// </summary>
    public class Reg : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// 是否有登录过
        /// </summary>
        public bool isLogin;
    }
}
