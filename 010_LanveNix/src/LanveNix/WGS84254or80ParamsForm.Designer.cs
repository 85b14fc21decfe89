using System.Windows.Forms;

namespace LanveNix
{
    /// <summary>
    /// 参考椎体设置窗口
    /// </summary>
    public class WGS84254or80ParamsForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// 椎体参考参数设置
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox4;
        /// <summary>
        /// Δx
        /// </summary>
        public System.Windows.Forms.TextBox textBox6;
        /// <summary>
        /// Δy
        /// </summary>
        public System.Windows.Forms.TextBox textBox3;
        /// <summary>
        /// Δz
        /// </summary>
        public System.Windows.Forms.TextBox textBox7;
        /// <summary>
        /// λy
        /// </summary>
        public System.Windows.Forms.TextBox textBox5;
        /// <summary>
        /// λx
        /// </summary>
        public System.Windows.Forms.TextBox textBox2;
        /// <summary>
        /// ex=ey=ez=0的广义空间直角坐标系坐标
        /// </summary>
        public System.Windows.Forms.RadioButton radioButton1;
        /// <summary>
        /// λz
        /// </summary>
        public System.Windows.Forms.TextBox textBox4;
        /// <summary>
        /// 直接的坐标转换的七参数空间直角坐标系
        /// </summary>
        public System.Windows.Forms.RadioButton radioButton2;
        /// <summary>
        /// D
        /// </summary>
        public System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.ComboBox coordsParamsSel;
        private System.Windows.Forms.TextBox textBox3_E;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label20;
        /// <summary>
        /// 仿射变换的6参数空间直角坐标系
        /// </summary>
        public System.Windows.Forms.RadioButton radioButton3;
        /// <summary>
        /// 其他未知
        /// </summary>
        public System.Windows.Forms.RadioButton radioButton4;
        private System.Windows.Forms.Button button25;
        private System.Windows.Forms.Button btn54;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.CheckBox checkBox3;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.TextBox textBox23;
        private System.Windows.Forms.RadioButton radioButton5;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox textBox8;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.Button button26;
        private System.Windows.Forms.Panel Panel1;
        private System.Windows.Forms.Panel ThreeParamPanel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label9_86;
        private System.Windows.Forms.TextBox textBox5_d;
        private System.Windows.Forms.Button button27;
        private System.Windows.Forms.Button button28;
        private System.Windows.Forms.Panel Panel2;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label24;
        /// <summary>
        /// 其他参数类型
        /// </summary>
        public System.Windows.Forms.RadioButton radioButton6;

        /// <summary>
        /// 当前参数保存的目录地址
        /// </summary>
        public string coordsParamsFileDir;
        /// <summary>
        /// 具体路径下的名为Name的Params Filedir
        /// </summary>
        public string configFile;
        /// <summary>
        /// 广义空间直角坐标系的分类与参数的类文件
        /// </summary>
        public string coordsParamsFile;
        /// <summary>
        /// 默认的生成的参数
        /// </summary>
        public bool btn54_checked;
        /// <summary>
        /// 参数的名称
        /// </summary>
        public string name;
    }
}
