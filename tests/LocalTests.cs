/*
 * Tests of program helpers that need no update server: the daily log, file and path helpers, image
 * loading with its error dialog, desktop shortcuts and WAV playback. Files go under the temporary
 * folder or the program's folder.
 */
namespace NSMain.Tests
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Xunit;

    public class LocalTests
    {
        //Две записи журнала - две строки с временем, пользователем и комментарием в Logs под каталогом программы
        [Fact]
        public void SaveLogAppendsLines()
        {
            // A unique form name gives a fresh log file, so exactly the two new lines are found.
            string Form = "Test" + Guid.NewGuid().ToString("N");
            NSClassFile.Log.SaveLog("user1", "first", Form);
            NSClassFile.Log.SaveLog("user2", "second", Form);
            string[] Lines = File.ReadAllLines(Path.Combine(Application.StartupPath, "Logs", "Log_" + Form + "_" + DateTime.Today.ToString("yyyy-MM-dd") + ".log"));
            Assert.Equal(2, Lines.Length);
            Assert.EndsWith("\tuser1\tfirst\t", Lines[0]);
            Assert.EndsWith("\tuser2\tsecond\t", Lines[1]);
        }

        //Правила файловых помощников: доступность, имя файла, разделитель в конце пути, размер
        [Fact]
        public void FileHelpersRules()
        {
            string Existing = Path.GetTempFileName();
            File.WriteAllText(Existing, "12345");
            Assert.Equal("", NSClassFile.File.CheckedOpenFile(Existing));
            Assert.Equal("Файл не существует!", NSClassFile.File.CheckedOpenFile(Existing + ".missing"));
            Assert.Equal("name.txt", NSClassFile.File.GetFilename("C:\\dir\\sub\\name.txt"));
            // CheckPath adds a trailing backslash only when it is absent and leaves an empty path
            // empty.
            Assert.Equal("C:\\dir\\", NSClassFile.File.CheckPath("C:\\dir"));
            Assert.Equal("C:\\dir\\", NSClassFile.File.CheckPath("C:\\dir\\"));
            Assert.Equal("", NSClassFile.File.CheckPath(""));
            Assert.Equal(5, NSClassFile.File.GetFileSize(Existing));
            Assert.Equal(0, NSClassFile.File.GetFileSize(Existing + ".missing"));
        }

        //Картинка из PNG-файла загружается со своим размером, и когда файл открыт на чтение другим
        [Fact]
        public void LoadImageReadsPng()
        {
            string Png = Path.GetTempFileName();
            using (Bitmap B = new Bitmap(3, 2)) B.Save(Png, System.Drawing.Imaging.ImageFormat.Png);
            Assert.Equal(new Size(3, 2), NSClassFile.File.LoadImage(Png).Size);
            // During the second load this stream holds the file open with read sharing only, so
            // LoadImage must open it for reading alone.
            using (new FileStream(Png, FileMode.Open, FileAccess.Read, FileShare.Read))
                Helpers.RunSta(() => Assert.Equal(new Size(3, 2), NSClassFile.File.LoadImage(Png).Size));
        }

        //Ошибка загрузки картинки показывает диалог с именем файла, выбор ответа его закрывает
        [Fact]
        public void LoadImageErrorShowsDialog()
        {
            string Missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            string Shown = null;
            Helpers.RunSta(() =>
            {
                // A Windows Forms timer ticks on this thread's message loop, so it fires while
                // LoadImage waits on its dialog and polls every 200 ms until the form named
                // FDialog is open.
                Timer T = new Timer { Interval = 200 };
                T.Tick += (s, e) =>
                {
                    NSDialog.FDialog D = (NSDialog.FDialog)Application.OpenForms["FDialog"];
                    if (D == null) return;
                    T.Stop();
                    Shown = D.Message.Text;
                    // Selecting an answer fires UserAnswer_SelectedIndexChanged, which must close
                    // the dialog for LoadImage to return.
                    D.UserAnswer.SelectedIndex = 0;
                };
                T.Start();
                Assert.Null(NSClassFile.File.LoadImage(Missing));
            });
            Assert.Contains(Missing, Shown);
        }

        //Ярлык на рабочем столе хранит путь назначения и описание
        [Fact]
        public void CreateShortCutWritesDesktopLink()
        {
            string Desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // Made records whether the desktop folder had to be created, so only then is it
            // removed again.
            bool Made = !Directory.Exists(Desktop);
            Directory.CreateDirectory(Desktop);
            string Link = Path.Combine(Desktop, "NSMainTest.lnk");
            NSClassFile.ShortcutManager.CreateShortCut("NSMainTest", "/opt/target", false);
            // The shortcut stub writes Name=value text lines, so the link is read as lines.
            string[] Lines = File.ReadAllLines(Link);
            File.Delete(Link);
            if (Made) Directory.Delete(Desktop);
            Assert.Contains("TargetPath=/opt/target", Lines);
            Assert.Contains("Description=NSMainTest", Lines);
        }

        //WAV из каталога Sound проигрывается: его отсчеты попадают в файл заглушки звукового устройства (stubs/asoundrc);
        //последний буфер заглушка дописывает только при закрытии устройства, поэтому звук длиннее буфера
        [Fact]
        public void PlaySoundWAVPlaysSamples()
        {
            // Varying bytes, so a matched run shows real samples rather than silence or a
            // constant.
            byte[] Samples = Enumerable.Range(0, 20000).Select(i => (byte)(i * 37 % 251)).ToArray();
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Sound"));
            using (BinaryWriter W = new BinaryWriter(File.Create(Path.Combine(Application.StartupPath, "Sound", "test.wav"))))
            {
                // A 44-byte canonical WAV header: RIFF size 36 plus data, a 16-byte fmt chunk with
                // PCM format 1, one channel, 8000 Hz, 8000 bytes per second, block align 1 and 8
                // bits.
                W.Write("RIFF".ToCharArray()); W.Write(36 + Samples.Length); W.Write("WAVEfmt ".ToCharArray());
                W.Write(16); W.Write((short)1); W.Write((short)1); W.Write(8000); W.Write(8000); W.Write((short)1); W.Write((short)8);
                W.Write("data".ToCharArray()); W.Write(Samples.Length); W.Write(Samples);
            }
            string Capture = "/tmp/NSMain-sound.raw";
            // Removing the old capture keeps an earlier run from satisfying the check.
            File.Delete(Capture);
            NSClassFile.Media.PlaySoundWAV("test.wav");
            string Played = BitConverter.ToString(File.ReadAllBytes(Capture));
            // Both sides are hex text, so the 500-byte run from offset 100 must appear
            // contiguously in the captured bytes.
            Assert.Contains(BitConverter.ToString(Samples, 100, 500), Played);
        }
    }
}
