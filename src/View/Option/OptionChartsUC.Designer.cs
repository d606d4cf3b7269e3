namespace DalnoTia.Modules.Quote.View.Option
{
    partial class OptionChartsUC
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tabControlCharts = new TBControls.Common.TabControlEx(false);
            this.tabPageKLine = new System.Windows.Forms.TabPage();
            this.tabPageTargetK = new System.Windows.Forms.TabPage();
            this.tabControlCharts.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlCharts
            // 
            this.tabControlCharts.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabControlCharts.Controls.Add(this.tabPageKLine);
            this.tabControlCharts.Controls.Add(this.tabPageTargetK);
            this.tabControlCharts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlCharts.Location = new System.Drawing.Point(0, 0);
            this.tabControlCharts.Name = "tabControlCharts";
            this.tabControlCharts.SelectedIndex = 0;
            this.tabControlCharts.Size = new System.Drawing.Size(800, 200);
            this.tabControlCharts.TabIndex = 1;
            this.tabControlCharts.SelectedIndexChanged += new System.EventHandler(this.TabControlCharts_SelectedIndexChanged);
            // 
            // tabPageKLine
            // 
            this.tabPageKLine.Location = new System.Drawing.Point(0, 0);
            this.tabPageKLine.Name = "tabPageKLine";
            this.tabPageKLine.Padding = new System.Windows.Forms.Padding(0);
            this.tabPageKLine.Size = new System.Drawing.Size(796, 178);
            this.tabPageKLine.TabIndex = 0;
            this.tabPageKLine.Text = "期权";
            this.tabPageKLine.UseVisualStyleBackColor = true;
            // 
            // tabPageTargetK
            // 
            this.tabPageTargetK.Location = new System.Drawing.Point(0, 0);
            this.tabPageTargetK.Name = "tabPageTargetK";
            this.tabPageTargetK.Padding = new System.Windows.Forms.Padding(0);
            this.tabPageTargetK.Size = new System.Drawing.Size(796, 178);
            this.tabPageTargetK.TabIndex = 1;
            this.tabPageTargetK.Text = "标的";
            this.tabPageTargetK.UseVisualStyleBackColor = true;
            // 
            // OptionChartsUC
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tabControlCharts);
            this.Name = "OptionCharts";
            this.Size = new System.Drawing.Size(800, 200);
            this.BackColor = System.Drawing.Color.FromArgb(77, 77, 77);
            this.tabControlCharts.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private TBControls.Common.TabControlEx tabControlCharts;
        private System.Windows.Forms.TabPage tabPageKLine;
        private System.Windows.Forms.TabPage tabPageTargetK;
    }
}
