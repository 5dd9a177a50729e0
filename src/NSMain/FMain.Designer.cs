namespace NSMain
{
    partial class FMain
    {
        private System.ComponentModel.IContainer components = null;

        //Освобождает ресурсы формы
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //Создает элементы формы
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FMain));
            this.notifyUpdate = new System.Windows.Forms.NotifyIcon(this.components);
            this.labelUpdate = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // notifyUpdate
            //
            this.notifyUpdate.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyUpdate.Icon")));
            //
            // labelUpdate
            //
            this.labelUpdate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelUpdate.Name = "labelUpdate";
            this.labelUpdate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // FMain
            //
            this.ClientSize = new System.Drawing.Size(480, 120);
            this.Controls.Add(this.labelUpdate);
            this.Name = "FMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Информационный комплекс";
            this.Shown += new System.EventHandler(this.FMain_Shown);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.NotifyIcon notifyUpdate;
        private System.Windows.Forms.Label labelUpdate;
    }
}
