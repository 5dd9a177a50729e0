using IWshRuntimeLibrary;
using System;

namespace NSClassFile
{
    // Класс для создания ярлыка
    public class ShortcutManager
    {
        //Создает ярлык на рабочем столе.
        //FileName - полный путь файла с именем
        //TargetPath - каталог, куда будет указывать ярлык
        //IsAllUsers - задает будет ли иметь ярлык свойства "Для всех пользователей"
        public static void CreateShortCut(string FileName, string TargetPath, bool IsAllUsers)
        {
            var wsh = new WshShell();

            string fn = "";
            // The all-users desktop is used only when the process also runs as administrator;
            // otherwise the shortcut silently goes to the current user's desktop.
            if ((IsAllUsers) & (NSClassRegister.CheckSecurity.IsRunAsAdmin()))
            {
                fn = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDesktopDirectory) + "\\" + FileName + ".lnk";
            }
            else
            {
                fn = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "\\" + FileName + ".lnk";
            }

            // FileName becomes the shortcut's name, and nothing is written to disk until Save.
            IWshShortcut sc = (IWshShortcut)wsh.CreateShortcut(fn);

            sc.Description = FileName;
            sc.TargetPath = TargetPath;
            try
            {
                // A failed save is ignored, so the caller cannot detect it.
                sc.Save();
            }
            catch { }



        }


    }
}
