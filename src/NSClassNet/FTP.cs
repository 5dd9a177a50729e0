using System.Text;
using System.Net;
using System.IO;
using System;

namespace NSClassNet
{
    public class FTP
    {
        //Загружает файл на FTP-сервер
        public bool Upload(string SourceFileName, string DestinationFolder, string SaveAsFileName, string ftpServerIP, string ftpUserID, string ftpPassword, ref string Message, ref string Status, ref long UploadSize)
        {
            // UploadSize is reset before anything can fail. After an error it therefore holds only
            // the bytes written before the failure.
            UploadSize = 0;
            //Приступаем к загрузке файла, который мы передали в процедуру
            try
            {
                //Выбираем файл для загрузки
                //FileInfo описывает свойства файла или папки. Имеет много полезных свойств, которые могут помочь при работе с файлами и папками.
                FileInfo fileInf = new FileInfo(SourceFileName);
                //Создаем путь для последующей загрузки файла
                Uri uri = new Uri("ftp://" + ftpServerIP + "/" + DestinationFolder + "/" + SaveAsFileName);
                //Подключение к ftp с указанием пути
                System.Net.FtpWebRequest reqFTP;
                // KeepAlive false closes the control connection after this single STOR. Binary
                // mode sends the bytes unchanged, and ContentLength announces the size measured at
                // the start.
                reqFTP = (FtpWebRequest)System.Net.FtpWebRequest.Create(uri);
                //ICredentials - имя пользователя и пароль для ftp
                reqFTP.Credentials = new System.Net.NetworkCredential(ftpUserID, ftpPassword);
                //KeepAlive - Закрывать соединение ftp после выполнения?
                reqFTP.KeepAlive = false;
                //Метод - STOR т.е. помещение файла в папку на ftp
                reqFTP.Method = System.Net.WebRequestMethods.Ftp.UploadFile;
                //Тип - двоичный
                reqFTP.UseBinary = true;
                //ContentLength - длина в байтах
                reqFTP.ContentLength = fileInf.Length;
                //Размер буфера (равен 2048 байт)
                int buffLength = 2048;
                // The file goes out in 2048-byte chunks. A 5000-byte file is sent as 2048, 2048
                // and 904 bytes, after which Read returns 0 and the loop ends.
                byte[] buff = new byte[buffLength];
                int contentLen;
                // Открываем файл на чтение
                FileStream fs = fileInf.OpenRead();
                // Поток запроса в ftp
                Stream strm = reqFTP.GetRequestStream();
                // Считывание содержимого файла в поток
                //Читаем из fs в buff длинной buffLength:
                contentLen = fs.Read(buff, 0, buffLength);
                //Пока длина не равна 0, проделываем над ней действия
                //Действия значит закачку
                while (contentLen != 0)
                {
                    strm.Write(buff, 0, contentLen);
                    UploadSize += contentLen;
                    contentLen = fs.Read(buff, 0, buffLength);
                    // Clamps the counter to the length measured at the start, so progress never
                    // exceeds 100 percent if the file grows while being read.
                    if (UploadSize > fileInf.Length) UploadSize = fileInf.Length;
                }

                // Закрыть потоки
                strm.Close();
                fs.Close();
                fs.Dispose();
                // Success values are set only after the request stream is closed, which completes
                // the upload.
                Status = "0";
                Message = "Готово!";
                return true;
            }
            catch (Exception ex)
            {
                Status = "1";
                Message = ex.Message;
                return false;
            }
        }
        //Загружает файл с FTP-сервера
        public string Download(string FileName, string Source, string Destination, string ftpServerIP, string ftpUserID, string ftpPassword, ref System.Windows.Forms.Label Message, ref System.Windows.Forms.Label Status, ref long TotalSize, ref long DownloadSize)
        {
            // The remote source is Source/FileName on the server. The local target is
            // Destination\FileName.
            Uri uri = new Uri("ftp://" + ftpServerIP + "/" + Source + "/" + FileName);
            FileStream writeStream = null;
            try
            {
                // A failed SIZE query does not stop the download: GetFileSize returns 0 and writes
                // "1" and its error into the same labels. The success path below overwrites them.
                TotalSize = this.GetFileSize(Source + "\\" + FileName, ftpServerIP, ftpUserID, ftpPassword, ref Message, ref Status);

                FtpWebRequest requestFileDownload;
                // FileMode.Create truncates any existing local file of that name before the
                // transfer begins.
                writeStream = new FileStream(Destination + "\\" + FileName, FileMode.Create);
                requestFileDownload = (FtpWebRequest)FtpWebRequest.Create(uri);
                requestFileDownload.Method = WebRequestMethods.Ftp.DownloadFile;
                // Passive mode with no proxy, the same settings GetFileSize uses.
                requestFileDownload.KeepAlive = true;
                requestFileDownload.Proxy = null;
                requestFileDownload.UseBinary = true;
                requestFileDownload.UsePassive = true;
                requestFileDownload.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                FtpWebResponse response = (FtpWebResponse)requestFileDownload.GetResponse();
                Stream responseStream = response.GetResponseStream();

                DownloadSize = 0;
                //Buffer used for transfering bytes from source stream to destination byte
                int bufferSize = 2048;
                int readCount;
                byte[] buffer = new byte[bufferSize];
                //Start downloading
                readCount = responseStream.Read(buffer, 0, bufferSize);
                // DownloadSize grows by each chunk read, so a caller holding the ref value can
                // compare it with TotalSize.
                while (readCount > 0)
                {
                    writeStream.Write(buffer, 0, readCount);
                    DownloadSize += readCount;
                    readCount = responseStream.Read(buffer, 0, bufferSize);
                }
                // TotalSize is replaced by the bytes actually received. After success both
                // counters are equal, even if the SIZE query failed.
                TotalSize = DownloadSize;

                responseStream.Close();
                writeStream.Close();
                response.Close();
                responseStream.Dispose();
                writeStream.Dispose();
                Status.Text = "0";
                Message.Text = "Готово!";
                return "";
            }
            catch (Exception ex)
            {
                // writeStream is closed first because its open handle would block File.Delete. If
                // the delete still fails, the partial file stays.
                writeStream?.Close();
                if (File.Exists(Destination + "\\" + FileName))
                {
                    try
                    {
                        File.Delete(Destination + "\\" + FileName);
                    }
                    catch
                    {
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                Status.Text = "1";
                Message.Text = ex.Message;
                // An empty string means success. Otherwise the exception message is both returned
                // and shown in Message.
                return ex.Message;
            }
        }
        //Получает список файлов на FTP-сервере
        public string[] GetFileList(string ftpServerIP, string ftpUserID, string ftpPassword, ref System.Windows.Forms.Label Message, ref System.Windows.Forms.Label Status)
        {
            StringBuilder result = new StringBuilder();
            try
            {
                var reqFTP = (FtpWebRequest)WebRequest.Create(new Uri("ftp://" + ftpServerIP + "/"));
                reqFTP.UseBinary = true;
                reqFTP.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                reqFTP.Method = WebRequestMethods.Ftp.ListDirectory;
                // ListDirectory sends NLST for the server root, so only names come back, one per
                // line.
                WebResponse response = reqFTP.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream());
                // Lines are joined with \n, the last \n is removed, then the text is split. For
                // example, "a" and "b" give "a\nb\n", then "a\nb", then ["a","b"]. An empty
                // listing returns an empty array.
                string line = reader.ReadLine();
                while (line != null)
                {
                    result.Append(line);
                    result.Append("\n");
                    line = reader.ReadLine();
                }
                if (result.Length > 0) result.Remove(result.ToString().LastIndexOf('\n'), 1);
                reader.Close();
                response.Close();
                Status.Text = "0";
                Message.Text = "Готово!";
                return result.Length > 0 ? result.ToString().Split('\n') : new string[0];
            }
            catch (Exception ex)
            {
                // Of the methods here, only this one also shows a message box on failure. The null
                // return tells the caller the listing failed.
                System.Windows.Forms.MessageBox.Show(ex.Message);
                Status.Text = "1";
                Message.Text = ex.Message;
                return null;
            }
        }
        //Удаляет файл с FTP-сервера
        public void Delete(string fileName, string ftpServerIP, string ftpUserID, string ftpPassword, ref string Message, ref string Status)
        {
            try
            {
                FtpWebRequest reqFTP;
                // fileName is taken relative to the server root.
                reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri("ftp://" + ftpServerIP + "/" + fileName));
                reqFTP.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                reqFTP.KeepAlive = false;
                reqFTP.Method = WebRequestMethods.Ftp.DeleteFile;
                FtpWebResponse response = (FtpWebResponse)reqFTP.GetResponse();
                Stream datastream = response.GetResponseStream();
                StreamReader sr = new StreamReader(datastream);
                // The response is read to its end and closed to finish the DELE exchange.
                sr.ReadToEnd();
                sr.Close();
                datastream.Close();
                response.Close();
                Status = "0";
                Message = "Готово!";
            }
            catch (Exception ex)
            {
                Status = "1";
                Message = ex.Message;
            }
        }
        //Получает размер файла на FTP-сервере
        public long GetFileSize(string filename, string ftpServerIP, string ftpUserID, string ftpPassword, ref System.Windows.Forms.Label Message, ref System.Windows.Forms.Label Status)
        {
            // filename is appended as given. Download passes Source and FileName joined with a
            // backslash.
            Uri uri = new Uri("ftp://" + ftpServerIP + "/" + filename);
            FtpWebRequest requestFileSize;
            long fileSize = 0;
            try
            {
                requestFileSize = (FtpWebRequest)FtpWebRequest.Create(uri);
                requestFileSize.Method = WebRequestMethods.Ftp.GetFileSize;
                requestFileSize.KeepAlive = true;
                requestFileSize.Proxy = null;
                requestFileSize.UseBinary = true;
                requestFileSize.UsePassive = true;
                requestFileSize.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                // For a GetFileSize request, FtpWebResponse.ContentLength holds the remote file
                // size. On any error fileSize stays 0.
                FtpWebResponse response = (FtpWebResponse)requestFileSize.GetResponse();
                Stream responseStream = response.GetResponseStream();

                //Size of the file which we are downloading.
                fileSize = response.ContentLength;
                responseStream.Close();
                response.Close();
                Status.Text = "0";
                Message.Text = "Готово!";
            }
            catch (Exception ex)
            {
                Status.Text = "1";
                Message.Text = ex.Message;
            }
            return fileSize;
        }
        //Переименовает файл на FTP-сервере
        public void Rename(string currentFilename, string newFilename, string ftpServerIP, string ftpUserID, string ftpPassword, ref System.Windows.Forms.Label Message, ref System.Windows.Forms.Label Status)
        {
            try
            {
                var reqFTP = (FtpWebRequest)WebRequest.Create(new Uri("ftp://" + ftpServerIP + "/" + currentFilename));
                reqFTP.Method = WebRequestMethods.Ftp.Rename;
                // The request URI names the current file, and RenameTo carries the new name.
                reqFTP.RenameTo = newFilename;
                reqFTP.UseBinary = true;
                reqFTP.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                var response = (FtpWebResponse)reqFTP.GetResponse();
                Stream ftpStream = response.GetResponseStream();
                ftpStream.Close();
                response.Close();
                Status.Text = "0";
                Message.Text = "Готово!";
            }
            catch (Exception ex)
            {
                Status.Text = "1";
                Message.Text = ex.Message;
            }
        }
        //Создает папку на FTP-сервере
        public void MakeDir(string dirName, string ftpServerIP, string ftpUserID, string ftpPassword, ref System.Windows.Forms.Label Message, ref System.Windows.Forms.Label Status)
        {
            try
            {
                // The new folder path to point the FTP site URI
                var reqFTP = (FtpWebRequest)WebRequest.Create(new Uri("ftp://" + ftpServerIP + "/" + dirName));
                // WebRequestMethods.Ftp.MakeDirectory is a string constant: "MKD"
                reqFTP.Method = WebRequestMethods.Ftp.MakeDirectory;
                reqFTP.UseBinary = true;
                reqFTP.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                var response = (FtpWebResponse)reqFTP.GetResponse();
                // As in the other calls, the response stream is opened and closed only to finish
                // the request.
                Stream ftpStream = response.GetResponseStream();
                ftpStream.Close();
                response.Close();
                Status.Text = "0";
                Message.Text = "Готово!";
            }
            catch (Exception ex)
            {
                Status.Text = "1";
                Message.Text = ex.Message;
            }
        }
        //Получает список файлов и папок на FTP-сервере. Получает дополнительную информацию о файле. Дата, размер и т.д.
        public string[] GetFilesDetailList(string ftpServerIP, string ftpUserID, string ftpPassword, ref System.Windows.Forms.Label Message, ref System.Windows.Forms.Label Status)
        {
            try
            {
                StringBuilder result = new StringBuilder();
                // ListDirectoryDetails sends LIST for the server root. The server-formatted lines
                // are returned unparsed.
                FtpWebRequest reqFTP = (FtpWebRequest)FtpWebRequest.Create(new Uri("ftp://" + ftpServerIP + "/"));
                reqFTP.Credentials = new NetworkCredential(ftpUserID, ftpPassword);
                reqFTP.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                WebResponse response = reqFTP.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream());
                string line = reader.ReadLine();
                while (line != null)
                {
                    result.Append(line);
                    result.Append("\n");
                    line = reader.ReadLine();
                }
                // Uses the same trailing-newline trim as GetFileList. Unlike that method, a
                // failure here returns null without a message box.
                if (result.Length > 0) result.Remove(result.ToString().LastIndexOf("\n"), 1);
                reader.Close();
                response.Close();
                Status.Text = "0";
                Message.Text = "Готово!";
                return result.Length > 0 ? result.ToString().Split('\n') : new string[0];
            }
            catch (Exception ex)
            {
                Status.Text = "1";
                Message.Text = ex.Message;
                return null;
            }
        }
    }
}
