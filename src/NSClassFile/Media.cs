using System.Windows.Forms;

namespace NSClassFile
{
    //Класс для воспроизведения WAV-, CD-, аудио любого формата и видео
    public class Media
    {
        //Воспроизводит WAV-аудио файл
        //S - полное имя файла
        public static void PlaySoundWAV(string S)
        {
            try
            {
                System.Media.SoundPlayer SP = new System.Media.SoundPlayer();
                // S is a name inside the Sound folder, joined to the startup path.
                SP.SoundLocation = Application.StartupPath + "\\Sound\\" + S;
                SP.Load();
                // Blocks the calling thread until playback ends, and any error is ignored.
                SP.PlaySync();
            }
            catch { }
        }
    }
}
