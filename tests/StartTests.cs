/*
 * Checks a first-time update from the update-server folder beside the program, served over HTTP.
 */
namespace NSMain.Tests
{
    using System.IO;
    using System.IO.Compression;
    using System.Windows.Forms;
    using Xunit;

    public class StartTests
    {
        //Главная форма при показе приносит оба файла списка stubs/update-server: один как есть, другой из архива
        [Fact]
        public void ShownMainBringsBothListedFiles()
        {
            string Drivers = Path.Combine(Application.StartupPath, "Drivers");
            string Served = Path.Combine(Application.StartupPath, "update-server");
            // Removing Drivers makes both listed files absent, so each must be fetched.
            if (Directory.Exists(Drivers)) Directory.Delete(Drivers, true);
            using (Server S = Server.Http(Served))
            {
                // The server closes when the using block ends, before the files are compared.
                Assert.Equal("Проверено дополнительных файлов: 2 из 2.", Helpers.ShowMain(S));
            }
            Assert.Equal(File.ReadAllBytes(Path.Combine(Served, "Drivers", "readme.txt")), File.ReadAllBytes(Path.Combine(Drivers, "readme.txt")));
            // driver.ini must match the entry inside driver.zip, and the archive itself must be
            // gone after unpacking.
            using (ZipArchive Zip = new ZipArchive(File.OpenRead(Path.Combine(Served, "Drivers", "driver.zip"))))
            using (StreamReader Packed = new StreamReader(Zip.GetEntry("driver.ini").Open()))
            {
                Assert.Equal(Packed.ReadToEnd(), File.ReadAllText(Path.Combine(Drivers, "driver.ini")));
            }
            Assert.False(File.Exists(Path.Combine(Drivers, "driver.zip")));
        }
    }
}
