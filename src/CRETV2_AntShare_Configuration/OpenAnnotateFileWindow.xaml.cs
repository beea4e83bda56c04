/*
 * Lets the user pick an antenna model picture or a saved configuration, or type the name to save a
 * configuration under, depending on OpenFileType. The caller sets OpenFileType, and InputArgs[0]
 * for both configuration modes, before the window loads. Window_Loaded then fills the list from a
 * folder under the current directory, or shows the name box. btnOK_Click hands back either
 * OpenedFileName, the full listed path, or InputArgs[0], the trimmed name, and sets DialogResult
 * only when there is one.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CRETV2_AntShare_Configuration
{
    /// <summary>
    /// The dialog that picks an antenna model picture or a configuration file, or names the
    /// configuration file to save.
    /// </summary>
    public partial class OpenAnnotateFileWindow : Window
    {
        public enum OPENFILE_TYPE
        {
            ANNOTATE_FILE_OPEN,
            CONFIG_FILE_OPEN,
            CONFIG_FILE_SAVE
        }

        public OPENFILE_TYPE OpenFileType { get; set; }
        public string OpenedFileName { get; set; }

        /// <summary>
        /// InputArgs[0]: the model's name for CONFIG_FILE_OPEN, the file name to save for
        /// CONFIG_FILE_SAVE.
        /// </summary>
        public List<object> InputArgs { get; set; }

        public OpenAnnotateFileWindow()
        {
            InitializeComponent();
            // Starting empty means a dialog closed without OK leaves OpenedFileName as an empty
            // string rather than null.
            OpenedFileName = string.Empty;
            InputArgs = new List<object>();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            switch (OpenFileType)
            {
                case OPENFILE_TYPE.ANNOTATE_FILE_OPEN:
                    Title = "Open Antenna Model";
                    ListFiles(GLOBAL_DATA.ANT_SHARE_CFG_FOLDER, "*.*", ".png", ".jpg");
                    break;
                case OPENFILE_TYPE.CONFIG_FILE_OPEN:
                    Title = "Open Antenna Share Configuration";
                    // The pattern keeps only .dat files whose names start with the model name in
                    // InputArgs[0]; e.g. model M lists M_site.dat but not N.dat. An empty
                    // InputArgs makes this index throw.
                    ListFiles(GLOBAL_DATA.ANT_SHARE_DATA_FOLDER, string.Format("{0}*.dat", InputArgs[0]), ".dat");
                    break;
                case OPENFILE_TYPE.CONFIG_FILE_SAVE:
                    Title = "Save Antenna Share Configuration";
                    lboxFiles.Visibility = Visibility.Collapsed;
                    txtFileName.Visibility = Visibility.Visible;
                    txtFileName.Text = (string)InputArgs[0];
                    txtFileName.Focus();
                    break;
            }
        }

        private void ListFiles(string folder, string pattern, params string[] extensions)
        {
            // The folder is relative to the current working directory. If it is missing, the list
            // stays empty and OK can never succeed in the two open modes.
            string folderPath = string.Format(@".\{0}", folder);
            if (!Directory.Exists(folderPath))
            {
                return;
            }

            // The test lower-cases the path, so extensions must be passed in lower case; PIC.PNG
            // matches .png.
            foreach (string filePath in Directory.EnumerateFiles(folderPath, pattern, SearchOption.TopDirectoryOnly)
                                                 .Where(f => extensions.Any(ext => f.ToLower().EndsWith(ext))))
            {
                lboxFiles.Items.Add(new ListBoxItem { Content = Path.GetFileName(filePath), Tag = filePath });
            }
        }

        /// <summary>
        /// Closes with true only when a file is chosen, or a name given to save under.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (OpenFileType == OPENFILE_TYPE.CONFIG_FILE_SAVE)
            {
                if (string.IsNullOrWhiteSpace(txtFileName.Text))
                {
                    return;
                }
                InputArgs[0] = txtFileName.Text.Trim();
            }
            else
            {
                ListBoxItem chosenFile = lboxFiles.SelectedItem as ListBoxItem;
                if (chosenFile == null)
                {
                    return;
                }
                OpenedFileName = (string)chosenFile.Tag;
            }
            DialogResult = true;
        }
    }
}
