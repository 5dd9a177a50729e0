/*
 * Test support shared by the test classes. RunSta runs a body on a background STA thread and
 * rethrows its failure. ShowMain uses it to run the main form against a local Server and take the
 * update label text once shown. Server starts python3 on a free loopback port and waits until it
 * accepts connections.
 */
namespace NSMain.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Windows.Forms;

    static class Helpers
    {
        //Выполняет действие в STA-потоке, как главный поток программы; не дольше двух минут
        public static void RunSta(Action Body)
        {
            Exception Error = null;
            Thread T = new Thread(() =>
            {
                try { Body(); }
                catch (Exception ex) { Error = ex; }
            });
            T.SetApartmentState(ApartmentState.STA);
            // A background thread cannot keep the test process alive if it hangs past the timeout.
            T.IsBackground = true;
            T.Start();
            if (!T.Join(120000)) throw new TimeoutException("Поток формы не завершился");
            // The caught exception is kept as the inner exception, so an assertion failure inside
            // Body fails the calling test.
            if (Error != null) throw new Exception(Error.Message, Error);
        }

        //Создает каталоги программы, показывает главную форму с сервером обновлений S и возвращает итог из ее метки
        public static string ShowMain(Server S)
        {
            string Result = null;
            RunSta(() =>
            {
                NSClassFile.Folders.CreateNeedFolders();
                FMain F = new FMain { Host = "http://127.0.0.1:" + S.Port + "/" };
                // Added after the constructor wired FMain_Shown, so that handler runs first and
                // the label already holds the update result here.
                F.Shown += (s, e) =>
                {
                    Result = F.Controls["labelUpdate"].Text;
                    // Closing ends Application.Run and with it the STA thread.
                    F.Close();
                };
                Application.Run(F);
            });
            return Result;
        }
    }

    //Процесс локального сервера (stubs/) на свободном порту 127.0.0.1 с каталогом Root
    public class Server : IDisposable
    {
        public readonly int Port;
        public readonly string Root;
        private readonly Process P;

        //Arguments: {0} - порт, {1} - каталог; без Root каталог создается во временной папке
        public Server(string Arguments, string Root = null)
        {
            this.Root = Root ?? Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // Binding to port 0 lets the system choose a free port, which is then released for the
            // server to bind.
            TcpListener L = new TcpListener(IPAddress.Loopback, 0);
            L.Start();
            Port = ((IPEndPoint)L.LocalEndpoint).Port;
            L.Stop();
            P = Process.Start(new ProcessStartInfo("/usr/bin/python3", string.Format(Arguments, Port, this.Root)) { UseShellExecute = false });
            // Polls up to 100 times, 100 ms apart, about ten seconds in all.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", Port).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("Сервер не запустился: " + Arguments);
        }

        //HTTP-сервер каталога (python3 -m http.server)
        public static Server Http(string Root = null)
        {
            return new Server("-m http.server {0} --bind 127.0.0.1 --directory \"{1}\"", Root);
        }

        //Останавливает сервер
        public void Dispose()
        {
            P.Kill();
            // Waiting ensures the process has ended before the test goes on.
            P.WaitForExit();
        }
    }
}
