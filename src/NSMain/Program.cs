namespace NSMain
{
    using System;
    using System.Windows.Forms;

    static class Program
    {
        //Точка входа: создает нужные каталоги и запускает главную форму
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            NSClassFile.Folders.CreateNeedFolders();
            Application.Run(new FMain());
        }
    }
}
