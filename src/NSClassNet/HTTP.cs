using System;
using System.IO;
using System.Net;

namespace NSClassNet
{
    public class HTTP
    {
        //Загружает файл с HTTP-сервера без счетчика загрузки
        //Proxy - адрес прокси-сервера, пустая строка - без прокси
        public bool HTTPDownLoadFile(Uri Source, string FileName, string Proxy)
        {
            long CurDL = 0;
            long TotalDL = 0;
            string Log = "";
            bool Downloaded = false;
            return HTTPDownLoadFile(Source, FileName, ref CurDL, ref TotalDL, Proxy, ref Log, ref Downloaded);
        }

        //Загружает файл с HTTP-сервера
        //CurDL - сколько байт уже записано, TotalDL - размер загружаемого файла
        //Log - причина ошибки, Downloaded - True, когда загрузка закончена (успешно или нет)
        public bool HTTPDownLoadFile(Uri Source, string FileName, ref long CurDL, ref long TotalDL, string Proxy, ref string Log, ref bool Downloaded)
        {
            CurDL = 0;
            try
            {
                HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(Source);
                Request.Proxy = (Proxy == "") ? null : new WebProxy(Proxy);
                using (WebResponse Response = Request.GetResponse())
                using (Stream ResponseStream = Response.GetResponseStream())
                using (FileStream WriteStream = new FileStream(FileName, FileMode.Create))
                {
                    TotalDL = Response.ContentLength;
                    byte[] Buffer = new byte[8192];
                    int ReadCount;
                    while ((ReadCount = ResponseStream.Read(Buffer, 0, Buffer.Length)) > 0)
                    {
                        WriteStream.Write(Buffer, 0, ReadCount);
                        CurDL += ReadCount;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Log = ex.Message;
                return false;
            }
            finally
            {
                Downloaded = true;
            }
        }
    }
}
