namespace PelsaNo.ComicBookArchiveReader
{
    using System.Reflection;
    using System.Windows;

    /// <summary>
    /// Interaction logic for AboutBox.xaml
    /// </summary>
    public partial class AboutBox : Window
    {
        /// <summary>
        /// Shows the program's name and the version read from the assembly, centred on the owner.
        /// </summary>
        public AboutBox(Window owner)
        {
            this.InitializeComponent();
            this.Owner = owner;
            this.txtVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
