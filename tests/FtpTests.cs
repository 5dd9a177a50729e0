/*
 * Exercises the FTP class against a python3 FTP server started per test, since xUnit creates a new
 * instance of the class for each test. The constructor puts a.txt and b.txt in the server root,
 * and Dispose stops the process. Calls report through Label fields or ref strings, depending on
 * the overload.
 */
namespace NSMain.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using NSClassNet;
    using Xunit;

    public class FtpTests : IDisposable
    {
        /// <summary>
        /// Server fills {0} with a free port and {1} with a new temporary root, and the script also
        /// gets the login and password the tests use.
        /// </summary>
        private readonly Server S = new Server("ftp-server.py {0} \"{1}\" user secret");
        private readonly FTP Ftp = new FTP();
        private readonly string Host;
        private Label Message = new Label();
        private Label Status = new Label();

        //Запускает FTP-сервер с двумя файлами в корне
        public FtpTests()
        {
            // Host is passed without a scheme, as address:port.
            Host = "127.0.0.1:" + S.Port;
            File.WriteAllText(Path.Combine(S.Root, "a.txt"), "first file");
            File.WriteAllText(Path.Combine(S.Root, "b.txt"), "second");
        }

        //Останавливает FTP-сервер
        public void Dispose()
        {
            S.Dispose();
        }

        //Загрузка на сервер в каталог под другим именем, затем загрузка ее с сервера в локальный каталог
        //(TotalSize при загрузке с сервера - ответ GetFileSize)
        [Fact]
        public void UploadThenDownloadKeepContent()
        {
            string Source = Path.GetTempFileName();
            File.WriteAllText(Source, new string('u', 5000));
            Directory.CreateDirectory(Path.Combine(S.Root, "up"));
            string Msg = "";
            string Stat = "";
            long Size = 0;
            Assert.True(Ftp.Upload(Source, "up", "saved.txt", Host, "user", "secret", ref Msg, ref Stat, ref Size));
            Assert.Equal(File.ReadAllBytes(Source), File.ReadAllBytes(Path.Combine(S.Root, "up", "saved.txt")));
            Assert.Equal(new[] { "Готово!", "0", "5000" }, new[] { Msg, Stat, Size.ToString() });

            string Destination = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            long Total = 0;
            long Done = 0;
            // Download returns an empty string on success and writes its progress into the Label
            // fields, unlike Upload's ref strings.
            Assert.Equal("", Ftp.Download("saved.txt", "up", Destination, Host, "user", "secret", ref Message, ref Status, ref Total, ref Done));
            Assert.Equal(File.ReadAllBytes(Source), File.ReadAllBytes(Path.Combine(Destination, "saved.txt")));
            Assert.Equal(new[] { 5000L, 5000L }, new[] { Total, Done });
            Assert.Equal("0", Status.Text);
        }

        //Списки файлов корня: имена и подробные строки; списки пустого корня пусты
        [Fact]
        public void ListsNameBothFiles()
        {
            // Sorted before comparing, so the server's listing order does not matter.
            Assert.Equal(new[] { "a.txt", "b.txt" }, Ftp.GetFileList(Host, "user", "secret", ref Message, ref Status).OrderBy(n => n));
            string[] Details = Ftp.GetFilesDetailList(Host, "user", "secret", ref Message, ref Status);
            Assert.Equal(2, Details.Length);
            // Detail lines carry more fields before the name, so only their endings are checked.
            Assert.Contains(Details, l => l.EndsWith(" a.txt"));
            Assert.Contains(Details, l => l.EndsWith(" b.txt"));

            File.Delete(Path.Combine(S.Root, "a.txt"));
            File.Delete(Path.Combine(S.Root, "b.txt"));
            Assert.Empty(Ftp.GetFilesDetailList(Host, "user", "secret", ref Message, ref Status));
            Helpers.RunSta(() => Assert.Empty(Ftp.GetFileList(Host, "user", "secret", ref Message, ref Status)));
        }

        //Переименование, создание каталога и удаление меняют содержимое сервера
        [Fact]
        public void RenameMakeDirDeleteChangeServer()
        {
            // Names are relative to the login root, which is the server's Root folder, so results
            // are checked on disk.
            Ftp.Rename("a.txt", "renamed.txt", Host, "user", "secret", ref Message, ref Status);
            Assert.False(File.Exists(Path.Combine(S.Root, "a.txt")));
            Assert.True(File.Exists(Path.Combine(S.Root, "renamed.txt")));
            Ftp.MakeDir("made", Host, "user", "secret", ref Message, ref Status);
            Assert.True(Directory.Exists(Path.Combine(S.Root, "made")));
            string Msg = "";
            string Stat = "";
            // Delete is the overload taking ref strings rather than the Label fields.
            Ftp.Delete("b.txt", Host, "user", "secret", ref Msg, ref Stat);
            Assert.False(File.Exists(Path.Combine(S.Root, "b.txt")));
        }

        //Неверный пароль: загрузка не выполняется, статус "1" и ответ сервера в сообщении
        [Fact]
        public void UploadWithWrongPasswordFails()
        {
            string Msg = "";
            string Stat = "";
            long Size = 0;
            // The source is an empty temporary file; 530 is the standard FTP reply for a failed
            // login, which is expected inside the message.
            Assert.False(Ftp.Upload(Path.GetTempFileName(), "", "x.txt", Host, "user", "wrong", ref Msg, ref Stat, ref Size));
            Assert.Equal("1", Stat);
            Assert.Contains("530", Msg);
        }
    }
}
