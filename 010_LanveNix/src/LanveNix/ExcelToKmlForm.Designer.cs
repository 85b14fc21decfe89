using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

namespace LanveNix
{
    /// <summary>
    /// Excel表格内容转成KML点格式文件
    /// </summary>
    public class ExcelToKmlForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button button9;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.CheckBox checkBox3;
        private System.Windows.Forms.CheckBox checkBox4;
        private System.Windows.Forms.Button button10;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.ComboBox comboBox5;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.ComboBox comboBox3;
        private System.Windows.Forms.ComboBox comboBox4;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.ComboBox comboBox6;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.TextBox DimphtTextBox;
        private System.Windows.Forms.CheckBox PublishCoordCheB;
        private System.Windows.Forms.TextBox LatestKmlSavelPath;
        private System.Windows.Forms.Button SelectKMLSaveLocBtn;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Button test_Excel2KmlBtn;
        private System.Windows.Forms.Label label26;
        /// <summary>
        /// 预览界面对象
        /// </summary>
        public ExcelToKmlForm.KmlOptions Options;

        /// <summary>
        /// 路线图定制
        /// </summary>
        public class KmlOptions
        {
            /// <summary>
            /// 标注类型，0 显示 折线
            /// </summary>           
            public int no;
            /// <summary>
            /// 标注名称
            /// </summary>
            public string name;
            /// <summary>
            /// 经度
            /// </summary>
            public string lng;
            /// <summary>
            /// 纬度
            /// </summary>
            public string lat;
            /// <summary>
            /// 高程
            /// </summary>
            public string ele;
            /// <summary>
            /// 里程
            /// </summary>
            public string gx;
            /// <summary>
            /// Kml模型
            /// </summary>
            public string model;
            /// <summary>
            /// 点的折线颜色
            /// </summary>
            public Color linecolor;
            /// <summary>
            /// 名称颜色
            /// </summary>
            public Color namecolor;
            /// <summary>
            /// 每隔多少公里颜色数组
            /// </summary>
            public Color[] gxcolors;
            /// <summary>
            /// 名称中要显示的属性的表头标题位置
            /// </summary>
            public ArrayList titlesIndex;
            /// <summary>
            /// 顺带融合螺旋体主题数据
            /// </summary>
            public DataTable datatable = null;
        }
    }
}
