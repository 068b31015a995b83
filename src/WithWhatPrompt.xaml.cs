/*
 * Prompts for free text: the button sets DialogResult, which closes the window when shown with
 * ShowDialog, and Response then returns the typed text.
 */
namespace NuclearSubmarine
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for WithWhatPrompt.xaml
    /// </summary>
    public partial class WithWhatPrompt : Window
    {
        public WithWhatPrompt()
        {
            this.InitializeComponent();
        }

        public string Response
        {
            get { return textBox1.Text; }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
