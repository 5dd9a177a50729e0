/*
 * Appends one tab-separated line to a per-form, per-day file under Logs: the current time, the
 * user id and the comment. It first waits while the file cannot be opened. The catch-all swallows
 * every error, so logging failures never reach the caller.
 */
namespace NSClassFile
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    class Log
    {

        //Заносит в Log-файл
        public static void SaveLog(string UserID, string Comment, string UserForm)
        {
            try
            {
                //Создаем каталог Logs, если его нет
                if (!Directory.Exists(Application.StartupPath + "\\Logs\\")) Directory.CreateDirectory(Application.StartupPath + "\\Logs\\");
                //Определяем полный путь к файлу задания
                int k = 0;
                // One file per form per day, named Log_<form>_<yyyy-MM-dd>.log, so entries from
                // different forms do not mix.
                string FileNameLogRouter = Application.StartupPath + "\\Logs\\Log_" + UserForm + "_" + DateTime.Today.ToString("yyyy-MM-dd") + ".log";
                if (!System.IO.File.Exists(FileNameLogRouter)) { System.IO.File.CreateText(FileNameLogRouter).Dispose(); }
                // The wait is bounded at 10 tries with a random pause of 100 to 999 ms each. After
                // that the append is attempted anyway.
                if (System.IO.File.Exists(FileNameLogRouter))
                    while (File.CheckedOpenFile(FileNameLogRouter) != "" & System.IO.File.Exists(FileNameLogRouter) & k < 10)
                    {
                        k++;
                        Thread.Sleep(new Random().Next(100, 1000));
                    }
                System.IO.File.AppendAllText(FileNameLogRouter, DateTime.Now.ToString() + "\t" + UserID + "\t" + Comment + "\t\r\n");
            }
            catch
            {
            }
        }
    }
}
