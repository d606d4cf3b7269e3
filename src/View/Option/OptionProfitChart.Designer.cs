namespace DalnoTia.Modules.Quote.View.Option
{
    partial class OptionProfitChart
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
            this.SuspendLayout();
            // 
            // OptionProfitChart
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "OptionProfitChart";
            this.Size = new System.Drawing.Size(539, 367);
            this.ResumeLayout(false);
        }
    }
}
