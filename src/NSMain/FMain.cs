namespace NSMain
{
    using System;
    using System.Configuration;
    using System.Windows.Forms;

    public partial class FMain : Form
    {
        //Адрес сервера обновлений
        public string Host;

        //Создает главную форму и читает адрес сервера обновлений из настроек
        public FMain()
        {
            InitializeComponent();
            Host = ConfigurationManager.AppSettings["Host"];
        }

        //После показа формы обновляет дополнительные файлы и выводит итог
        private void FMain_Shown(object sender, EventArgs e)
        {
            long CurDL = 0;
            long TotalDL = 0;
            string CurLog = "Дополнительные файлы:";
            int TotalFiles = 0;
            int TotallDLFiles = 0;
            if (NSClassFile.XML.ExtraFiles.ParceXML(ref CurDL, ref TotalDL, ref CurLog, ref TotalFiles, ref TotallDLFiles))
            {
                labelUpdate.Text = "Проверено дополнительных файлов: " + TotallDLFiles + " из " + TotalFiles + ".";
            }
            else
            {
                labelUpdate.Text = CurLog;
            }
        }
    }
}
