namespace NSMain.Tests
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Windows.Forms;
    using Xunit;

    public class ExtraFilesTests : IDisposable
    {
        //TTH файла из 1024 байт 'a' (rhash --tth)
        private const string TTH1024 = "BR4BVJBMHDFVCFI4WBPSL63W5TWXWVBSC574BLI";
        private readonly Server S = Server.Http();

        //Останавливает сервер обновлений
        public void Dispose()
        {
            S.Dispose();
        }

        //Создает пустой каталог Name в каталоге программы и возвращает его путь
        private static string Folder(string Name)
        {
            string Local = Path.Combine(Application.StartupPath, Name);
            if (Directory.Exists(Local)) Directory.Delete(Local, true);
            return Directory.CreateDirectory(Local).FullName;
        }

        //Выкладывает на сервер список из одного каталога Name с файлами Files и показывает главную форму
        private string Update(string Name, string Files)
        {
            Directory.CreateDirectory(Path.Combine(S.Root, "Update"));
            File.WriteAllText(Path.Combine(S.Root, "Update", "ExtraFiles4.xml"), "<EXTRAFILES COUNTFILES=\"1\"><FOLDER PATH=\"" + Name + "\">" + Files + "</FOLDER></EXTRAFILES>");
            return Helpers.ShowMain(S);
        }

        //TTH совпадает с rhash для пустого файла, одного листа и двух листов
        [Fact]
        public void TTHEqualsRhash()
        {
            string F = Path.GetTempFileName();
            Assert.Equal("LWPNACQDBZRYXW3VHJVCJ64QBZNGHOHHHZWCLNQ", NSClassFile.TTH.GetTTH(F, 1));
            File.WriteAllText(F, new string('a', 1024));
            Assert.Equal(TTH1024, NSClassFile.TTH.GetTTH(F, 1));
            File.WriteAllText(F, new string('a', 1025));
            Assert.Equal("CDYY2OW6F6DTGCH3Q6NMSDLSRV7PNMAL3CED3DA", NSClassFile.TTH.GetTTH(F, 1));
            File.Delete(F);
        }

        //Файл на месте с верным TTH не загружается снова (на сервере его нет)
        [Fact]
        public void UnchangedFileIsNotFetched()
        {
            File.WriteAllText(Path.Combine(Folder("Unchanged"), "a.bin"), new string('a', 1024));
            Assert.Equal("Проверено дополнительных файлов: 1 из 1.", Update("Unchanged", "<FILE NAME=\"a.bin\" TTH=\"" + TTH1024 + "\" />"));
        }

        //Архив с верным TTH, уже лежащий в каталоге, распаковывается и удаляется без загрузки
        [Fact]
        public void PackedFileAlreadyThereIsUnpacked()
        {
            string Local = Folder("Packed");
            using (ZipArchive Zip = new ZipArchive(File.Create(Path.Combine(Local, "a.zip")), ZipArchiveMode.Create))
            using (StreamWriter Entry = new StreamWriter(Zip.CreateEntry("a.bin").Open()))
            {
                Entry.Write(new string('a', 1024));
            }
            File.WriteAllText(Path.Combine(Local, "a.bin"), "old");
            string ZipTTH = NSClassFile.TTH.GetTTH(Path.Combine(Local, "a.zip"), 1);
            Assert.Equal("Проверено дополнительных файлов: 1 из 1.", Update("Packed", "<FILE NAME=\"a.bin\" TTH=\"" + TTH1024 + "\" ZIP_FILE=\"a.zip\" ZIP_TTH=\"" + ZipTTH + "\" />"));
            Assert.Equal(new string('a', 1024), File.ReadAllText(Path.Combine(Local, "a.bin")));
            Assert.False(File.Exists(Path.Combine(Local, "a.zip")));
        }

        //Файла нет на сервере: после попыток обновление завершается ошибкой с именем файла
        [Fact]
        public void FileMissingOnServerFails()
        {
            Folder("Missing");
            Assert.StartsWith(" Не удалось загрузить или обновить a.bin.", Update("Missing", "<FILE NAME=\"a.bin\" TTH=\"" + TTH1024 + "\" />"));
        }

        //Списка нет на сервере: обновление завершается ошибкой загрузки списка
        [Fact]
        public void NoListFails()
        {
            Assert.Equal("Не удалось загрузить список необходимых файлов.", Helpers.ShowMain(S));
        }
    }
}
