/*
 * Hosts mainUserControl1, gives it a reference back to this window, and routes the Save Game and
 * Load Game menu clicks to it; EnableSaveGameMenuItem is public so outside code can switch the
 * save item on or off.
 */
namespace NuclearSubmarine
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();

            // This must follow InitializeComponent, which creates mainUserControl1.
            mainUserControl1.owner = this;
        }

        public void EnableSaveGameMenuItem(bool enable)
        {
            menuItemSaveGame.IsEnabled = enable;
        }

        private void menuItemSaveGame_Click(object sender, RoutedEventArgs e)
        {
            mainUserControl1.verb_save();
            mainUserControl1.InvalidateVisual();
        }

        private void menuItemLoadGame_Click(object sender, RoutedEventArgs e)
        {
            mainUserControl1.LoadGame();
        }
    }
}
