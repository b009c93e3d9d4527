using System.Windows;

namespace LanroZo
{
   
    // Interaction logic for App.xaml
    public partial class App : Application
    {
    }
}
