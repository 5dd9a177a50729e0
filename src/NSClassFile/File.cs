/*
 * Static helpers for local files: loading an image into memory, checking whether a file can be
 * opened, cutting a path down to its file name, adding a trailing backslash and reading a file
 * size. The methods share no state. Log.SaveLog polls CheckedOpenFile until its log file can be
 * opened.
 */
namespace NSClassFile
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Windows.Forms;
    using NSDialog;
    class File
    {
        //Выполняет загрузку картинки из файла
        public static Image LoadImage(string Filename)
        {
            // If the file cannot be opened, the outer catch shows an error dialog naming the file
            // and returns null. Errors raised inside, such as undecodable image data, return null
            // without a dialog.
            try
            {
                using (FileStream fs = new FileStream(Filename, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        if (System.IO.File.Exists(Filename))
                        {
                            // Image.FromStream needs its stream for the whole life of the image.
                            // The image is therefore built over an in-memory copy, not over the
                            // file stream that is closed on the next statement.
                            MemoryStream ms = new MemoryStream(); fs.CopyTo(ms);
                            Image img = Image.FromStream(ms); fs.Close();
                            return img;
                        }

                        return null;
                    }
                    catch
                    {
                        fs.Close();
                        return null;
                    }
                }
            }
            catch (Exception Err)
            {
                FDialog F = new FDialog();
                F.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                F.Message.AppendText("Не удалось загрузить картинку: " + Filename);
                F.Message.AppendText("\r\n " + Err.Message);
                F.UserAnswer.Items.Add("- ОК.");
                F.ShowDialog();
                return null;
            }
        }

        //Выполняет проверку доступности файла на запись
        //Возвращает пустую строку, если путь доступен или альтернативное сообщение об ошибке
        public static string CheckedOpenFile(string Filename)
        {
            try
            {
                if (!System.IO.File.Exists(Filename))
                    return "Файл не существует!";
                // Opening with FileShare.Read fails while another handle has the file open for
                // writing. A busy file therefore returns the exception message, and a successful
                // probe is closed at once.
                using (FileStream fs = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                fs?.Close();
                return "";
            }
            catch (Exception Err)
            {
                return Err.Message;
            }
        }

        //Возвращает имя файла без пути к нему
        public static string GetFilename(string Source)
        {
            // Each pass drops the text up to and including the first backslash. "C:\Data\a.txt"
            // becomes "Data\a.txt", then "a.txt". A name with no backslash comes back unchanged.
            while (Source.IndexOf("\\") != -1)
            {
                Source = Source.Substring(Source.IndexOf("\\") + 1, Source.Length - 1 - Source.IndexOf("\\"));
            }
            return Source;
        }

        //Добавляет разделитель каталога в конец пути, если его там нет
        public static string CheckPath(string Destination)
        {
            // An empty path stays empty instead of becoming a lone backslash. "C:\Temp" becomes
            // "C:\Temp\".
            if (Destination == "") return "";
            if (Destination.Substring(Destination.Length - 1, 1) != "\\") Destination = Destination + "\\";
            return Destination;
        }

        //Возвращает размер локального файла
        public static long GetFileSize(string Destination)
        {
            FileInfo fileInf = new FileInfo(Destination);
            // A missing file yields 0, the same value as an empty file.
            if (fileInf.Exists)
            {
                return fileInf.Length;
            }
            return 0;
        }
    }
}
