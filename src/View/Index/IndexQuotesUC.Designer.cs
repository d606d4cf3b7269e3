namespace DalnoTia.Modules.Quote.View.Index
{
    partial class IndexQuotesUC
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private TBControls.Common.TabControlEx tabControlRoot;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlRoot = new TBControls.Common.TabControlEx(false);
            this.SuspendLayout();
            // 
            // tabControlRoot
            // 
            this.tabControlRoot.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabControlRoot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlRoot.Location = new System.Drawing.Point(0, 0);
            this.tabControlRoot.Margin = new System.Windows.Forms.Padding(0);
            this.tabControlRoot.Name = "tabControlRoot";
            this.tabControlRoot.Padding = new System.Drawing.Point(0, 0);
            this.tabControlRoot.SelectedIndex = 0;
            this.tabControlRoot.Size = new System.Drawing.Size(800, 600);
            this.tabControlRoot.ItemSize = new System.Drawing.Size(0, 20);
            this.tabControlRoot.TabIndex = 1;
            // 
            // IndexQuotesUC
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tabControlRoot);
            this.Name = "IndexQuotesUC";
            this.Size = new System.Drawing.Size(800, 600);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
