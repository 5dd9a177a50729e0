//Заглушка COM-библиотеки Windows Script Host (IWshRuntimeLibrary), которой нет вне Windows.
//Ярлык сохраняется простым текстовым файлом со строками Имя=значение.
using System.IO;

namespace IWshRuntimeLibrary
{
    //Ярлык
    public interface IWshShortcut
    {
        string Description { get; set; }
        string TargetPath { get; set; }
        void Save();
    }

    //Оболочка, создающая ярлыки
    public class WshShell
    {
        //Возвращает ярлык, который будет сохранен по пути PathLink
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    class WshShortcut : IWshShortcut
    {
        private readonly string FullName;
        public string Description { get; set; } = "";
        public string TargetPath { get; set; } = "";

        //Запоминает путь файла ярлыка
        public WshShortcut(string PathLink)
        {
            FullName = PathLink;
        }

        //Записывает файл ярлыка
        public void Save()
        {
            File.WriteAllText(FullName, "TargetPath=" + TargetPath + "\r\nDescription=" + Description + "\r\n");
        }
    }
}
