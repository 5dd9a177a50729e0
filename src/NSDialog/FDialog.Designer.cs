namespace NSDialog
{
    partial class FDialog
    {
        //Создает элементы диалога
        private void InitializeComponent()
        {
            this.DlgIcon = new System.Windows.Forms.PictureBox();
            this.Message = new System.Windows.Forms.TextBox();
            this.UserAnswer = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            //
            // DlgIcon
            //
            this.DlgIcon.Location = new System.Drawing.Point(12, 12);
            this.DlgIcon.Name = "DlgIcon";
            this.DlgIcon.Size = new System.Drawing.Size(48, 48);
            this.DlgIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            //
            // Message
            //
            this.Message.Location = new System.Drawing.Point(72, 12);
            this.Message.Multiline = true;
            this.Message.Name = "Message";
            this.Message.ReadOnly = true;
            this.Message.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.Message.Size = new System.Drawing.Size(360, 120);
            //
            // UserAnswer
            //
            this.UserAnswer.Location = new System.Drawing.Point(72, 144);
            this.UserAnswer.Name = "UserAnswer";
            this.UserAnswer.Size = new System.Drawing.Size(360, 60);
            this.UserAnswer.SelectedIndexChanged += new System.EventHandler(this.UserAnswer_SelectedIndexChanged);
            //
            // FDialog
            //
            this.ClientSize = new System.Drawing.Size(444, 216);
            this.Controls.Add(this.DlgIcon);
            this.Controls.Add(this.Message);
            this.Controls.Add(this.UserAnswer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Сообщение";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public System.Windows.Forms.PictureBox DlgIcon;
        public System.Windows.Forms.TextBox Message;
        public System.Windows.Forms.ListBox UserAnswer;
    }
}
