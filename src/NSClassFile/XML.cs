/*
 * Keeps auxiliary files in the program directory in line with a list held on a server. ParceXML
 * downloads the list from the Host of the open FMain form into Temp and reads it with XmlReader.
 * Each FILE element becomes an Extrafile whose folder comes from the nearest preceding FOLDER
 * element. Each complete entry is handed to CheckExtraFiles, which confines paths to the program
 * directory and compares the local TTH with the listed one. It then unpacks a matching local
 * archive or downloads the archive or the file, retrying by recursion. Progress and status text
 * return through ref parameters.
 */
namespace NSClassFile
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    class XML
    {
        //Класс структуры дополнительного файла
        public class Extrafile
        {
            /// <summary>
            /// ParceXML fills NAME and FILE from the same NAME attribute. NAME appears in status
            /// messages, while FILE builds the local path and the download URL.
            /// </summary>
            public string NAME = ""; //Наименование дополнительного файла в XML
            /// <summary>
            /// FOLDER is relative to the program directory. It also forms the URL path on the
            /// server.
            /// </summary>
            public string FOLDER = ""; //Каталог в котором должен находится дополнительный файл
            public string FILE = ""; //Наименование дополнительного файла в каталоге
            public string STATUS = ""; //Статус файла. 0 - не готов к обновлению. 1 - готов.
            public string DESCRIPTION = ""; //Описание файла
            public string TTH = ""; //Конрольная сумма Tiger Tree Has файла
            /// <summary>
            /// An empty ZIP_FILE means the plain file is downloaded. Otherwise the archive is
            /// fetched and unpacked into FOLDER.
            /// </summary>
            public string ZIP_FILE = ""; //Сжатый файл, если файл сжан
            public string ZIP_TTH = ""; //Конрольная сумма Tiger Tree Has файла сжатого файла
        }

        //Статический класс для разбора XML-файла со списком дополнительных файлов
        //Например, дополнительный драйвер для печати ШК-этикетки.
        public class ExtraFiles
        {
            //Разбирает XML-файлы, проверяет дополнительные файлы и обновляет их.
            //Возвращает True, если отработал нормально или False, если произошла ошибка
            public static bool ParceXML(ref long CurDL, ref long TotalDL, ref string CurLog, ref int TotalFiles, ref int TotallDLFiles)
            {
                // If no form named FMain is open, f is null. The Host access below then throws,
                // and the catch turns that into a false result.
                NSMain.FMain f = (NSMain.FMain)Application.OpenForms["FMain"];
                try
                {
                    //Текущий в сообщении о текущих дополнительных файлах
                    string Prefix = CurLog;

                    // Parsing through Uri makes a malformed Host throw, which the catch reports.
                    // The same Host is the base for the list and for every file CheckExtraFiles
                    // fetches.
                    string httppath = new Uri(f.Host).ToString();

                    Uri DownloadedFile = new Uri(httppath + "/Update/ExtraFiles4.xml");

                    //Полное имя файла для загрузки
                    //Файл будет временным и будет удален после разбора
                    string FileName = Application.StartupPath + "\\Temp\\ExtraFiles.xml";

                    //Если файл есть, удаляем его
                    if (System.IO.File.Exists(FileName)) System.IO.File.Delete(FileName);


                    // CurLog is both input and output. Its incoming text is kept as Prefix, and
                    // later status lines are written back so the caller can display progress.
                    CurLog = Prefix + " Получение списка...";
                    string CurFolder = "";
                    NSClassNet.HTTP H1 = new NSClassNet.HTTP();
                    // Only the returned flag is checked. A failed fetch ends the method with a
                    // tray balloon and never reaches the parsing below.
                    bool Downloaded = H1.HTTPDownLoadFile(DownloadedFile, FileName, "");

                    if (!Downloaded)
                    {
                        CurLog = "Не удалось загрузить список необходимых файлов.";
                        // The dialog is filled only to supply the balloon text and is not shown.
                        // The tray icon is disposed when the application exits so it does not stay
                        // behind.
                        NSDialog.FDialog F = new NSDialog.FDialog();
                        F.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                        F.Message.AppendText("Не удалось загрузить список необходимых файлов.");
                        F.UserAnswer.Items.Add("- ОК.");
                        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NSMain.FMain));
                        System.Windows.Forms.NotifyIcon notifyStat = new System.Windows.Forms.NotifyIcon();
                        notifyStat.Icon = (System.Drawing.Icon)(resources.GetObject("notifyUpdate.Icon"));
                        notifyStat.Visible = true;
                        notifyStat.BalloonTipText = F.Message.Text;
                        notifyStat.BalloonTipTitle = "PELDATEC - Информационный Комплекс";
                        notifyStat.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Error;
                        notifyStat.ShowBalloonTip(1000);
                        Application.ApplicationExit += (s, e) => notifyStat.Dispose();
                        return false;
                    }



                    CurLog = Prefix + " Проверка списка...";

                    //Разбираем XML файл
                    using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(Application.StartupPath + "\\Temp\\ExtraFiles.xml"))
                    {
                        // Only element nodes are examined. Element and attribute names are
                        // compared upper-cased, so letter case in the list does not matter.
                        while (reader.Read())
                        {
                            switch (reader.NodeType)
                            {
                                case System.Xml.XmlNodeType.Element:
                                    if (reader.Name.ToUpper() == "EXTRAFILES")
                                    {
                                        if (reader.HasAttributes)
                                        {
                                            while (reader.MoveToNextAttribute())
                                            {
                                                if (reader.Name.ToUpper() == "VERS") { }
                                                // A non-numeric COUNTFILES makes int.Parse throw.
                                                // The outer catch reports this as a failed list.
                                                if (reader.Name.ToUpper() == "COUNTFILES") { TotalFiles = int.Parse(reader.Value); }
                                            }
                                        }
                                    }

                                    // A FOLDER element sets the folder for every later FILE
                                    // element until the next FOLDER. FILE elements appearing
                                    // before any FOLDER get an empty folder and are skipped below.
                                    if (reader.Name.ToUpper() == "FOLDER")
                                    {
                                        if (reader.HasAttributes)
                                        {
                                            while (reader.MoveToNextAttribute())
                                            {
                                                if (reader.Name.ToUpper() == "PATH")
                                                {
                                                    //Наименование каталога
                                                    CurFolder = reader.Value;
                                                }
                                            }
                                        }
                                    }


                                    if (reader.Name.ToUpper() == "FILE")
                                    {
                                        if (reader.HasAttributes)
                                        {
                                            Extrafile XMLFile = new Extrafile();
                                            while (reader.MoveToNextAttribute())
                                            {
                                                // The folder is captured only when the NAME
                                                // attribute is read, so a FILE without NAME keeps an
                                                // empty folder and is ignored.
                                                if (reader.Name.ToUpper() == "NAME")
                                                {
                                                    XMLFile.NAME = reader.Value;
                                                    XMLFile.FILE = reader.Value;
                                                    XMLFile.FOLDER = CurFolder;
                                                }
                                                if (reader.Name.ToUpper() == "DESCRIPTION")
                                                {
                                                    XMLFile.DESCRIPTION = reader.Value;
                                                }
                                                if (reader.Name.ToUpper() == "TTH")
                                                {
                                                    XMLFile.TTH = reader.Value;
                                                }
                                                if (reader.Name.ToUpper() == "ZIP_FILE")
                                                {
                                                    XMLFile.ZIP_FILE = reader.Value;
                                                }
                                                if (reader.Name.ToUpper() == "ZIP_TTH")
                                                {
                                                    XMLFile.ZIP_TTH = reader.Value;
                                                }
                                            }


                                            // Entries lacking a file name, folder or TTH are
                                            // skipped without counting. For example, <FILE
                                            // NAME="x.dll"/> with no TTH attribute does nothing.
                                            if ((XMLFile.FILE != "") & (XMLFile.FOLDER != "") & (XMLFile.TTH != ""))
                                            {
                                                CurLog = " Проверка " + XMLFile.NAME + "...";
                                                // The first entry that cannot be brought up to date
                                                // aborts the whole list. Later entries stay
                                                // unchecked and false is returned.
                                                if (!CheckExtraFiles(XMLFile, ref CurDL, ref TotalDL, ref CurLog))
                                                {
                                                    CurLog = " Не удалось загрузить или обновить " + XMLFile.NAME + ". Возможно проблемы с доступностью сервера обновлений или нестабильностью связи с Интернет. Повторите попытку попозже.";
                                                    return false;
                                                }
                                                // TotallDLFiles counts every entry verified or
                                                // updated, not only downloaded ones. DoEvents lets
                                                // the UI repaint between entries.
                                                TotallDLFiles++;
                                                System.Windows.Forms.Application.DoEvents();
                                            }
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the download, the parsing or the checks ends here. The
                    // status line gets the message, and the same balloon path as above shows the
                    // full exception text.
                    CurLog = "Не удалось получить список дополнительных файлов для стабильной работы PELDATEC-ИК: " + ex.Message;
                    NSDialog.FDialog F = new NSDialog.FDialog();
                    F.DlgIcon.ImageLocation = Application.StartupPath + "\\Image\\IconsDialog\\Error.png";
                    F.Message.AppendText("Не удалось получить список дополнительных файлов для стабильной работы PELDATEC-ИК.");
                    F.Message.AppendText("\r\n" + ex.ToString());
                    F.UserAnswer.Items.Add("ОК.");
                    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NSMain.FMain));
                    System.Windows.Forms.NotifyIcon notifyStat = new System.Windows.Forms.NotifyIcon();
                    notifyStat.Icon = (System.Drawing.Icon)(resources.GetObject("notifyUpdate.Icon"));
                    notifyStat.Visible = true;
                    notifyStat.BalloonTipText = F.Message.Text;
                    notifyStat.BalloonTipTitle = "PELDATEC - Информационный Комплекс";
                    notifyStat.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Error;
                    notifyStat.ShowBalloonTip(1000);
                    Application.ApplicationExit += (s, e) => notifyStat.Dispose();
                    return false;
                }
                // Reached only after the whole list was read and every complete entry passed
                // CheckExtraFiles.
                return true;
            }



            //Вариант метода без счетчика сначала
            //Проверяет: есть ли дополнительный файл, если есть, проверяет TTH (контрольную сумму). Если TTH не совпадает загружает файл с обновлением.
            //CurDL - текущая позиция дополнительного файла загрузки
            //TotalDL - общий размер дополнительного файла загрузки
            internal static bool CheckExtraFiles(Extrafile XML_File, ref long CurDL, ref long TotalDL, ref string Log)
            {
                // Starts the retry chain at attempt 1, so at most three passes run before the
                // guard returns false.
                return CheckExtraFiles(XML_File, ref CurDL, ref TotalDL, ref Log, 1);
            }

            //Проверяет, что относительный путь указывает внутрь каталога программы
            private static bool IsInsideStartupPath(string RelativePath)
            {
                try
                {
                    // GetFullPath resolves "." and ".." segments. With the program in C:\App,
                    // "Drivers\x.dll" gives C:\App\Drivers\x.dll and is accepted, while "..\Other"
                    // gives C:\Other and is rejected.
                    string root = System.IO.Path.GetFullPath(Application.StartupPath).TrimEnd('\\');
                    string full = System.IO.Path.GetFullPath(Application.StartupPath + "\\" + RelativePath).TrimEnd('\\');
                    // Requiring the root plus a separator stops a sibling such as C:\AppData from
                    // passing as inside C:\App. The root itself is also accepted, and the
                    // comparison ignores case.
                    return full.Equals(root, StringComparison.OrdinalIgnoreCase) || full.StartsWith(root + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
                }
                catch
                {
                    // A path that GetFullPath cannot process, such as one with invalid characters,
                    // counts as outside.
                    return false;
                }
            }
            //Проверяет: есть ли дополнительный файл, если есть, проверяет TTH (контрольную сумму). Если TTH не совпадает загружает файл с обновлением.
            //CurDL - текущая позиция дополнительного файла загрузки
            //TotalDL - общий размер дополнительного файла загрузки
            //Attempt - счетчик количества попыток проверки. 
            internal static bool CheckExtraFiles(Extrafile XML_File, ref long CurDL, ref long TotalDL, ref string Log, int Attempt)
            {
                //Если попыток больше 3-х, то все ошибка. Возможно проблемы со связью. Возвращаем False
                if (Attempt > 3) return false;

                // Null archive fields are normalised to empty strings, so the later comparisons
                // with "" treat them as absent.
                if (XML_File.ZIP_FILE == null) XML_File.ZIP_FILE = "";
                if (XML_File.ZIP_TTH == null) XML_File.ZIP_TTH = "";

                //Каталог и файлы должны находиться внутри каталога программы
                if (!IsInsideStartupPath(XML_File.FOLDER)) return false;
                // Folder, file and archive names all come from list entries. Each combined path is
                // checked before any directory is created or any file is read, written or deleted.
                if (!IsInsideStartupPath(XML_File.FOLDER + "\\" + XML_File.FILE)) return false;
                if ((XML_File.ZIP_FILE != "") && !IsInsideStartupPath(XML_File.FOLDER + "\\" + XML_File.ZIP_FILE)) return false;

                // The form's Host is used only if a download turns out to be needed.
                NSMain.FMain f = (NSMain.FMain)Application.OpenForms["FMain"];
                string TTH = "";

                //Если каталога на диске нет, то создаем его
                if (!System.IO.Directory.Exists(Application.StartupPath + "\\" + XML_File.FOLDER)) System.IO.Directory.CreateDirectory(Application.StartupPath + "\\" + XML_File.FOLDER);

                //Если файл есть, проверяем TTH
                if (System.IO.File.Exists(Application.StartupPath + "\\" + XML_File.FOLDER + "\\" + XML_File.FILE))
                {
                    // The listed TTH is compared as an exact string, so it must match the text
                    // GetTTH returns character for character.
                    TTH = NSClassFile.TTH.GetTTH(Application.StartupPath + "\\" + XML_File.FOLDER + "\\" + XML_File.FILE, 1);

                    //Если TTH совпадает, то все можно не делать - возвращаем True
                    if (TTH == XML_File.TTH) return true;

                    //Если не совпадает, то загружаем заново
                    if (TTH != XML_File.TTH)
                    {
                        //Если есть обновляемый файл, загружаем его
                        if (XML_File.ZIP_TTH != "")
                        {
                            // An archive already lying in the folder is reused when its own TTH
                            // matches, which avoids downloading it again.
                            if (System.IO.File.Exists(Application.StartupPath + "\\" + XML_File.FOLDER + "\\" + XML_File.ZIP_FILE))
                            {
                                string ZIP_TTH = NSClassFile.TTH.GetTTH(Application.StartupPath + "\\" + XML_File.FOLDER + "\\" + XML_File.ZIP_FILE, 1);
                                //Если контрольная сумма совпадает, значит файл верный разархивируем его
                                if (ZIP_TTH == XML_File.ZIP_TTH)
                                {
                                    Log = "Распаковка " + XML_File.NAME + "...";
                                    // Extraction targets the entry's folder. The unpacked file
                                    // must then reproduce the listed TTH, or execution continues
                                    // to a fresh download below.
                                    if (!NSClassSevenZIP.SevenZip.ExtractFromArchive(Application.StartupPath + "\\" + XML_File.FOLDER + "\\" + XML_File.ZIP_FILE, Application.StartupPath + "\\" + XML_File.FOLDER + "\\", "", true))
                                    {
                                        Log = "Не удалось распаковать " + XML_File.ZIP_FILE + ". Возможно файл занят PELDATEC-ИК или нет свободного места на диске. Попробуйте закрыть PELDATEC-ИК и запустить обновление еще раз.";
                                        return false;
                                    }
                                    // The archive is deleted once unpacked. If the unpacked file
                                    // still mismatches, the code falls through to the download
                                    // below.
                                    System.IO.File.Delete(Application.StartupPath + "\\" + XML_File.FOLDER + "\\" + XML_File.ZIP_FILE);
                                    TTH = NSClassFile.TTH.GetTTH(Application.StartupPath + "\\" + XML_File.FOLDER + "\\" + XML_File.FILE, 1);
                                    if (TTH == XML_File.TTH) return true;
                                }
                                else
                                {
                                    // An archive whose TTH does not match is deleted, and a new
                                    // copy is fetched below.
                                    System.IO.File.Delete(Application.StartupPath + "\\" + XML_File.FOLDER + "\\" + XML_File.ZIP_FILE);
                                }
                            }
                        }
                    }
                    else
                    {
                        //Больше ничего не делаем и просто выходим, так как TTH правильный
                        return true;
                    }
                }

                //Если файла нет или КС не совпадает, то загружаем файл с сервера
                string httppath = new Uri(f.Host).ToString();
                // Reached when the file is missing or still mismatches. With an archive name the
                // archive is fetched; otherwise the file itself is fetched.
                if (XML_File.ZIP_FILE != "")
                {
                    // The server URL mirrors the local layout: Host, then FOLDER, then the name.
                    // For example, folder Drivers and archive a.zip give .../Drivers/a.zip.
                    Uri DownloadedFile = new Uri(httppath + "/" + XML_File.FOLDER + "/" + XML_File.ZIP_FILE);
                    //Полное имя файла для загрузки
                    //Файл будет временным и будет удален после разбора
                    string FileName = Application.StartupPath + "\\" + XML_File.FOLDER + "\\" + XML_File.ZIP_FILE;
                    bool Downloaded = false;
                    // Log is replaced rather than appended, so the caller sees only the current
                    // step.
                    Log = "Загрука " + XML_File.FILE + "\r\n";
                    NSClassNet.HTTP H1 = new NSClassNet.HTTP();
                    // CurDL and TotalDL are passed to the downloader by reference so the caller
                    // can show byte progress for this file.
                    bool s = H1.HTTPDownLoadFile(DownloadedFile, FileName, ref CurDL, ref TotalDL, "", ref Log, ref Downloaded);
                    // Downloaded is passed by reference, and this loop polls it every 300 ms until
                    // it turns true. It pumps window messages with DoEvents meanwhile, and the
                    // method does not continue until then.
                    while (!Downloaded)
                    {
                        System.Threading.Thread.Sleep(300);
                        System.Windows.Forms.Application.DoEvents();
                    }

                    if (!s)
                    {
                        // A failed download reruns the whole check with Attempt + 1. From the
                        // fourth call the guard at the top returns false.
                        return CheckExtraFiles(XML_File, ref CurDL, ref TotalDL, ref Log, Attempt + 1);
                    }
                    else
                    {
                        //Ели TTH ZIP-файла не совпадает, то попробуем загрузить еще раз...
                        TTH = NSClassFile.TTH.GetTTH(Application.StartupPath + "\\" + XML_File.FOLDER + "\\" + XML_File.ZIP_FILE, 1);
                        // Only an archive matching ZIP_TTH is unpacked. A mismatch counts as a
                        // failed attempt and retries.
                        if (TTH == XML_File.ZIP_TTH)
                        {
                            Log = "Распаковка " + XML_File.NAME + "...";
                            if (!NSClassSevenZIP.SevenZip.ExtractFromArchive(Application.StartupPath + "\\" + XML_File.FOLDER + "\\" + XML_File.ZIP_FILE, Application.StartupPath + "\\" + XML_File.FOLDER + "\\", "", true))
                            {
                                Log = "Не удалось распаковать " + XML_File.ZIP_FILE + ". Возможно файл занят PELDATEC-ИК или нет свободного места на диске. Попробуйте закрыть PELDATEC-ИК и запустить обновление еще раз.";
                                return false;
                            }
                            // Success on this path rests on the archive TTH and a successful
                            // extraction. The unpacked file's TTH is not recomputed here.
                            System.IO.File.Delete(Application.StartupPath + "\\" + XML_File.FOLDER + "\\" + XML_File.ZIP_FILE);
                        }
                        else
                        {
                            return CheckExtraFiles(XML_File, ref CurDL, ref TotalDL, ref Log, Attempt + 1);
                        }
                        return true;
                    }
                }
                else
                {
                    // Without an archive, the file is downloaded directly to its final path over
                    // any local copy.
                    Uri DownloadedFile = new Uri(httppath + "/" + XML_File.FOLDER + "/" + XML_File.FILE);
                    //Полное имя файла для загрузки
                    //Файл будет временным и будет удален после разбора
                    string FileName = Application.StartupPath + "\\" + XML_File.FOLDER + "\\" + XML_File.FILE;
                    bool Downloaded = false;
                    Log = "Загрука " + XML_File.FILE + "\r\n";
                    NSClassNet.HTTP H1 = new NSClassNet.HTTP();
                    bool s = H1.HTTPDownLoadFile(DownloadedFile, FileName, ref CurDL, ref TotalDL, "", ref Log, ref Downloaded);
                    while (!Downloaded)
                    {
                        System.Threading.Thread.Sleep(300);
                        System.Windows.Forms.Application.DoEvents();
                    }

                    if (!s)
                    {
                        return CheckExtraFiles(XML_File, ref CurDL, ref TotalDL, ref Log, Attempt + 1);
                    }
                    else
                    {
                        // The fresh file must match the listed TTH, otherwise the check is
                        // retried. Three mismatching downloads yield false.
                        TTH = NSClassFile.TTH.GetTTH(Application.StartupPath + "\\" + XML_File.FOLDER + "\\" + XML_File.FILE, 1);

                        if (TTH != XML_File.TTH)
                        {
                            return CheckExtraFiles(XML_File, ref CurDL, ref TotalDL, ref Log, Attempt + 1);
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
        }
    }
}
