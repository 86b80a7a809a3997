using System.Windows;

namespace new_rec_Send_Gui
{
    public partial class App : Application
    {
    }
}
