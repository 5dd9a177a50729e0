namespace NSClassSevenZIP
{
    using SharpCompress.Archives;
    using SharpCompress.Common;
    using SharpCompress.Readers;

    class SevenZip
    {
        //Распаковывает все файлы архива (.zip, .7z) в каталог
        //Password - пароль архива, пустая строка - без пароля
        //Возвращает True, если распаковка прошла успешно или False, если произошла ошибка
        public static bool ExtractFromArchive(string ArchiveName, string OutputFolder, string Password, bool Overwrite)
        {
            try
            {
                ReaderOptions Options = new ReaderOptions();
                if (Password != "") Options.Password = Password;
                using (IArchive Archive = ArchiveFactory.Open(ArchiveName, Options))
                {
                    Archive.WriteToDirectory(OutputFolder, new ExtractionOptions { ExtractFullPath = true, Overwrite = Overwrite });
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
