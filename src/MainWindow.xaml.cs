/*
 * Builds the main window and hands it to an AppController, and keeps any text box wired to the
 * change handler scrolled to its newest text.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanroZo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            var controller = new AppController(this);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            if(tb != null) tb.ScrollToEnd();
        }
    }
}
