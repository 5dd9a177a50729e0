namespace NSClassFile
{
    using System.Windows.Forms;

    /// <summary>
    /// All folders are relative to Application.StartupPath, so the program needs write access
    /// there. CreateDirectory does nothing when a folder already exists, so this can run on every
    /// start.
    /// </summary>
    class Folders
    {

        //Создает необходимые каталоги финише
        public static void CreateNeedFolders()
        {
            //OpenOffice должен находится в подкаталоге
            System.IO.Directory.CreateDirectory(Application.StartupPath + "\\OpenOffice");
            
            //Excel должен находится в подкаталоге
            System.IO.Directory.CreateDirectory(Application.StartupPath + "\\Excel");

            //Каталог Temp
            System.IO.Directory.CreateDirectory(Application.StartupPath + "\\Temp");

            //Каталог для db-файлов
            System.IO.Directory.CreateDirectory(Application.StartupPath + "\\db");
            
            //Каталог для Drivers
            System.IO.Directory.CreateDirectory(Application.StartupPath + "\\Drivers");
           
            //Каталог для Image
            System.IO.Directory.CreateDirectory(Application.StartupPath + "\\Image");

            //Каталог для плагинов
            System.IO.Directory.CreateDirectory(Application.StartupPath + "\\Plugins");
        
            //Каталог для отчетов
            System.IO.Directory.CreateDirectory(Application.StartupPath + "\\Отчеты");
        }
    }
}
