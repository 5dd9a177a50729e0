/*
 * A Windows Forms message dialog that closes itself as soon as the user picks an item in the
 * UserAnswer list.
 */
namespace NSDialog
{
    using System;
    using System.Windows.Forms;

    public partial class FDialog : Form
    {
        //Создает диалог сообщения
        public FDialog()
        {
            InitializeComponent();
        }

        //Выбор ответа пользователем закрывает диалог
        private void UserAnswer_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 means nothing is selected, so a change that only clears the selection
            // leaves the dialog open.
            if (UserAnswer.SelectedIndex != -1) Close();
        }
    }
}
