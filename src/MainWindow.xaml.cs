/*
 * Runs a map download window with two paths: one downloads an XML catalogue and builds a tree of
 * continents and states, the other reads a catalogue embedded in the application resources and
 * groups files by a three-letter name prefix. Checking a tree item raises PropertyChanged, which
 * adds it to or removes it from that path's selection collection, whose change handler recomputes
 * the size label and the Start button state. Start asks for a folder if none is set, then flattens
 * the selected files (plus base files if ticked) into one queue and downloads them one at a time
 * through a single shared WebClient. Each completion starts the next file, and the byte counters
 * carry overall progress across files.
 */
namespace WpfApplication1
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Net;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Xml.Linq;
    using System.IO;
    using System.Collections.ObjectModel;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Tree items currently checked in the downloaded-catalogue tree, kept in sync by
        /// CheckedCountry_PropertyChanged.
        /// </summary>
        private ObservableCollection<CheckedCountry> selectedCountries;
        /// <summary>
        /// Same role for the embedded-catalogue tree, fed by CheckedCountrySymbian_PropertyChanged.
        /// </summary>
        private ObservableCollection<CheckedCountry> selectedCountriesSymbian;
        /// <summary>
        /// Queue of files still to fetch, shared by both paths; DownloadOneFile takes the head and
        /// removes it once its transfer has been started.
        /// </summary>
        private List<Files> fileList;
        /// <summary>
        /// Base files from the downloaded catalogue, queued only when chkBaseFiles is checked.
        /// </summary>
        private List<Files> basefileslist;
        private List<Files> basefileslistSymbian;
        /// <summary>
        /// Name of the file in flight, shown in the per-file progress text.
        /// </summary>
        private string currentFile = "";
        /// <summary>
        /// One client reused for every queued file, so transfers run one at a time and its
        /// completion event drives the next download.
        /// </summary>
        private WebClient client;
        /// <summary>
        /// Stays null unless LoadProxy builds one from settings; LoadXml also applies it to the
        /// catalogue request.
        /// </summary>
        private WebProxy proxy;
        /// <summary>
        /// Target root folder, ending in a backslash once chosen so file names can be appended
        /// directly; null until a folder is picked, which makes Start open the folder dialog.
        /// </summary>
        private string savePath;
        /// <summary>
        /// Bytes of files already finished or skipped in the current run; the in-flight file's
        /// received bytes are added on top for the overall figure.
        /// </summary>
        private long bytesdownloaded;
        /// <summary>
        /// Sum of the catalogue sizes of all queued files, the denominator of the overall
        /// percentage.
        /// </summary>
        private long bytestodownload;
        /// <summary>
        /// Catalogue size of the file in flight, added to bytesdownloaded when it completes
        /// successfully.
        /// </summary>
        private long currentfilesize;
        public MainWindow()
        {
            InitializeComponent();
            selectedCountries = new ObservableCollection<CheckedCountry>();
            // Every Add or Remove on the selection now refreshes the size label and the Start
            // button.
            selectedCountries.CollectionChanged += SelectedCountries_CollectionChanged;

            selectedCountriesSymbian = new ObservableCollection<CheckedCountry>();
            selectedCountriesSymbian.CollectionChanged += SelectedCountriesSymbian_CollectionChanged;
            

            // Handlers are attached once here; every DownloadFileAsync call on this client reports
            // through them.
            client = new WebClient();
            client.DownloadProgressChanged += client_DownloadProgressChanged;
            client.DownloadFileCompleted += client_DownloadFileCompleted;

            fileList = new List<Files>();
            basefileslist = new List<Files>();
            basefileslistSymbian = new List<Files>();
        }


        /// <summary>
        /// Sums the selected items' Size values. With nothing selected, Start is enabled only if
        /// base files are ticked, so zero maps with base files unchecked disables it. The checkbox
        /// handlers and LoadXml call this with null arguments, so it must not use sender or e.
        /// </summary>
        private void SelectedCountries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            long selectedSize = selectedCountries.Sum(c => c.Size);
            if (selectedSize == 0)
            {
                txtTotalSize.Text = "Select maps";
                if (chkBaseFiles.IsChecked.Value)
                {
                    btnStart.IsEnabled = true;
                }
                else
                {
                    btnStart.IsEnabled = false;
                }
            }
            else
            {
                txtTotalSize.Text = "Selected maps size: " + IntSizeToMB(selectedSize);
                btnStart.IsEnabled = true;
                

            }
        }
        /// <summary>
        /// Mirror of SelectedCountries_CollectionChanged for the embedded-catalogue controls.
        /// </summary>
        private void SelectedCountriesSymbian_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            long selectedSize = selectedCountriesSymbian.Sum(c => c.Size);
            if (selectedSize == 0)
            {
                txtTotalSizeSymbian.Text = "Select maps";
                if (chkBaseFilesSymbian.IsChecked.Value)
                {
                    btnStartSymbian.IsEnabled = true;
                }
                else
                {
                    btnStartSymbian.IsEnabled = false;
                }
            }
            else
            {
                txtTotalSizeSymbian.Text = "Selected maps size: " + IntSizeToMB(selectedSize);
                btnStartSymbian.IsEnabled = true;
                

            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadProxy();
        }

        /// <summary>
        /// Reads proxy settings from the application configuration; a missing or empty useProxy
        /// leaves the proxy off, while a value bool.Parse cannot read throws.
        /// </summary>
        private void LoadProxy()
        {
            bool useProxy = false;
            if (!String.IsNullOrEmpty(ConfigurationManager.AppSettings["useProxy"]))
            {
                useProxy = bool.Parse(ConfigurationManager.AppSettings["useProxy"]);
            }
            if (useProxy)
            {
                string proxystring = ConfigurationManager.AppSettings["proxy"];
                string userName = ConfigurationManager.AppSettings["proxyUserName"];
                string password = ConfigurationManager.AppSettings["proxyPassword"];

                ICredentials myproxyCredentials = new NetworkCredential(userName, password);



                // The true argument makes requests to local addresses bypass the proxy.
                proxy = new WebProxy(proxystring, true, null, myproxyCredentials);
                if (proxy != null)
                    client.Proxy = proxy;
            }
        }

        /// <summary>
        /// Starts the catalogue download into the temp folder asynchronously; the tree is built
        /// later from the completion handler, not here.
        /// </summary>
        private void LoadXml()
        {

            WebClient wc = new WebClient();
            if (proxy != null)
                wc.Proxy = proxy;
            wc.DownloadProgressChanged += wc_TotalDownloadProgressChanged;
            wc.DownloadFileCompleted += wc_DownloadXMLFileCompleted;
            wc.DownloadFileAsync(new Uri("http://storage.cyradex.com/AndroidMarket/Aura015/filedb.xml"), Path.GetTempPath() + "syvirel.xml");
            // Runs before any tree exists, so it shows the empty-selection text and sets Start
            // from the base-files checkbox.
            SelectedCountries_CollectionChanged(null, null);
        }

        /// <summary>
        /// On success it resets the shared progress bar, reveals the content grid and builds the
        /// tree from the saved file. On failure it shows the error plus one inner message and
        /// leaves that text in the loading label, so the loading screen stays up.
        /// </summary>
        void wc_DownloadXMLFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Error == null)//file successfully downloaded
            {
                
                pbTotalDownloadStatus.Value = 0;
                txtTotalProgress.Text = "";
                grdContentAndroid.Visibility = Visibility.Visible;
                txtLoading.Visibility = Visibility.Hidden;
                grdLoadAndroid.Visibility = Visibility.Hidden;
                FillTree();
            }
            else
            {
                string error = "Following error was reported by download thread:\n" + e.Error.Message;
                if (e.Error.InnerException != null)
                    error += "\n" + e.Error.InnerException.Message;
                MessageBox.Show(error, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                txtLoading.Text = error;
            }
        }

        /// <summary>
        /// Drives the overall progress bar while the catalogue downloads; the same bar later shows
        /// the total for map downloads.
        /// </summary>
        public void wc_TotalDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            pbTotalDownloadStatus.Value = e.ProgressPercentage;
            txtTotalProgress.Text = e.ProgressPercentage.ToString() + "%";
        }

        /// <summary>
        /// Divides by 1024 twice and formats two decimals in the current culture, e.g. 5,242,880
        /// bytes gives "5.00 MB".
        /// </summary>
        public static string IntSizeToMB(int size)
        {
            return ((double)size / 1024 / 1024).ToString("0.00") + " MB";
        }

        /// <summary>
        /// Long overload used for file totals and received byte counts.
        /// </summary>
        public static string IntSizeToMB(long size)
        {
            return ((double)size / 1024 / 1024).ToString("0.00") + " MB";
        }

        /// <summary>
        /// Parses the saved catalogue: file elements under base go to basefileslist, each continent
        /// becomes a tree group, and each state under it becomes a checkable item holding that
        /// state's file elements.
        /// </summary>
        private void FillTree()
        {
            XDocument doc = XDocument.Load(Path.GetTempPath() + "syvirel.xml");
            ObservableCollection<CheckedCountryList> mapList = new ObservableCollection<CheckedCountryList>();

            var basefiles = doc.Descendants("base");
            // Each file element needs name, size and url attributes; a missing one throws on Value
            // and a non-numeric size throws in long.Parse. AddRange enumerates the query
            // immediately.
            var baseFileList = basefiles.Elements("file").Select(bfile => new Files { name = bfile.Attribute("name").Value, size = long.Parse(bfile.Attribute("size").Value), url = bfile.Attribute("url").Value });
            basefileslist.AddRange(baseFileList);
            // Appends the base files' total size to the checkbox label.
            chkBaseFiles.Content += " (" + IntSizeToMB(basefileslist.Sum(f => f.size)) + ")";

            var continents = doc.Descendants("continent");
            foreach (var continent in continents)
            {

                CheckedCountryList list = new CheckedCountryList();
                list.Title = continent.Attribute("name").Value;
                mapList.Add(list);

                // Descendants rather than Elements, so states nested at any depth under the
                // continent are found.
                var states = continent.Descendants("state");
                foreach (var state in states)
                {
                    var files = state.Elements("file").Select(file => new Files { name = file.Attribute("name").Value, size = long.Parse(file.Attribute("size").Value), url = file.Attribute("url").Value });
                    var tvItem = new CheckedCountry(state.Attribute("printname").Value, false, files);
                    list.Items.Add(tvItem);
                    // Attached after the item is constructed, so only later changes reach the
                    // selection.
                    tvItem.PropertyChanged += CheckedCountry_PropertyChanged;
                }

            }
            tvStates.ItemsSource = mapList;
        }

        private void CheckedCountry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This method reacts to the PropertyChanged event raised by each item. 
            // If this item was just checked, it is added to the selectedCountries,
            // otherwise it is removed.

            if (e.PropertyName == "State")  // The State of one of the items has been changed 
            {

                // The cast assumes sender is a CheckedCountry, which holds because FillTree
                // attaches this handler only to such items.
                CheckedCountry item = sender as CheckedCountry;

                if (item.State)       // If the item is now checked
                {
                    selectedCountries.Add(item);
                }
                else                   // If the item is not checked anymore
                {
                    selectedCountries.Remove(item);
                }
            }
        }

        /// <summary>
        /// Builds the queue from every checked item's files, then the base files if ticked, resets
        /// the counters and locks this path's controls before starting the first file.
        /// </summary>
        private void DownloadFiles()
        {
            fileList.Clear();
            foreach (var item in selectedCountries)
            {
                fileList.AddRange(item.FileList);
            }
            if (chkBaseFiles.IsChecked.Value)
            {
                fileList.AddRange(basefileslist);
            }

            bytesdownloaded = 0;
            bytestodownload = fileList.Sum(f => f.size);
            btnStart.IsEnabled = false;
            btnPath.IsEnabled = false;
            chkBaseFiles.IsEnabled = false;
            DownloadOneFile();
            // DownloadOneFile returns as soon as the first transfer is started, so the progress
            // grid appears while it runs.
            grdLoadAndroid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Starts the head of the queue asynchronously; client_DownloadFileCompleted calls back
        /// here, so the queue drains one file per completion. With the queue empty, it resets the
        /// progress displays and re-enables both paths' controls.
        /// </summary>
        private void DownloadOneFile()
        {
            if (fileList.Count > 0)
            {
                var file = fileList.ElementAt(0);
                currentFile = file.name;
                currentfilesize = file.size;

                

                // Resolves root and target; if the target lands outside the root, e.g. root
                // C:\Maps\ with name ..\x.bin giving C:\x.bin, the file is dropped, counted as
                // done so the total can still reach 100%, and the next file is tried.
                string rootPath = Path.GetFullPath(savePath);
                string targetPath = Path.GetFullPath(savePath + file.name);
                if (!targetPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
                {
                    fileList.Remove(file);
                    bytesdownloaded += file.size;
                    DownloadOneFile();
                    return;
                }

                // Creates any subfolders named in the file name before the transfer writes there.
                string directory = Path.GetDirectoryName(targetPath);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                client.DownloadFileAsync(new Uri(file.url), targetPath);

                // The file is removed after the transfer has been started; the completion handler
                // leaves the queue alone.
                fileList.Remove(file);
            }
            else
            {
                // Both paths are reset because the queue is shared and this branch cannot tell
                // which path started the run.
                pbDownloadStatus.Value = 0;
                pbDownloadStatusSymbian.Value = 0;
                txtTotalProgress.Text = "Download completed";
                txtProgress.Text = "";
                txtProgressSymbian.Text = "";
                btnStart.IsEnabled = true;
                btnStartSymbian.IsEnabled = true;
                btnPathSymbian.IsEnabled = true;
                btnPath.IsEnabled = true;
                chkBaseFiles.IsEnabled = true;
                chkBaseFilesSymbian.IsEnabled = true;
            }
        }

        /// <summary>
        /// On success the finished file's catalogue size joins the running total. On error the
        /// message is shown and the queue moves on without counting the failed file, so the overall
        /// figure stays below 100%.
        /// </summary>
        void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Error == null)//file successfully downloaded
            {
                bytesdownloaded += currentfilesize;
                DownloadOneFile();
            }
            else
            {
                string error = "Following error was reported by download thread:\n" + e.Error.Message;
                if (e.Error.InnerException != null)
                    error += "\n" + e.Error.InnerException.Message;
                MessageBox.Show(error, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                DownloadOneFile();
            }
        }

        /// <summary>
        /// Writes both paths' per-file displays, since either view may be showing. The overall
        /// percentage adds this file's received bytes to those already finished, e.g. 30 MB done
        /// plus 5 MB received of 70 MB gives 50.00%.
        /// </summary>
        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            pbDownloadStatus.Value = e.ProgressPercentage;
            pbDownloadStatusSymbian.Value = e.ProgressPercentage;
            txtProgress.Text = currentFile + ":    " + IntSizeToMB(e.BytesReceived) + " of " + IntSizeToMB(e.TotalBytesToReceive) + " downloaded";
            txtProgressSymbian.Text = currentFile + ":    " + IntSizeToMB(e.BytesReceived) + " of " + IntSizeToMB(e.TotalBytesToReceive) + " downloaded";
            double progress = ((double)(bytesdownloaded + e.BytesReceived) / bytestodownload * 100);
            txtTotalProgress.Text = progress.ToString("0.00") + "%       " + IntSizeToMB(bytesdownloaded + e.BytesReceived) + " of " + IntSizeToMB(bytestodownload) + " downloaded";
            pbTotalDownloadStatus.Value = progress;
        }

        /// <summary>
        /// Start for the downloaded catalogue: without a folder, PickSavePath is asked to start
        /// afterwards, and cancelling its dialog starts nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (savePath == null)
            {
                PickSavePath(true);
            }
            else
            {
                DownloadFiles();
            }

        }

        private void btnPath_Click(object sender, RoutedEventArgs e)
        {
            PickSavePath(false);
        }
        private void chkBaseFiles_Checked(object sender, RoutedEventArgs e)
        {
            SelectedCountries_CollectionChanged(null, null);
        }

        private void chkBaseFiles_Unchecked(object sender, RoutedEventArgs e)
        {
            SelectedCountries_CollectionChanged(null, null);
        }

        /// <summary>
        /// Strips the fixed two-level folder suffix and then the one-level suffix, so picking
        /// either of those subfolders under a folder X yields X plus a backslash.
        /// </summary>
        private void PickSavePath(bool start)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {

                savePath = dialog.SelectedPath;
                if (savePath.EndsWith("\\Aura\\Maps"))
                {
                    savePath = savePath.Remove(savePath.LastIndexOf("\\Aura\\Maps"));
                }
                if (savePath.EndsWith("\\Aura"))
                {
                    savePath = savePath.Remove(savePath.LastIndexOf("\\Aura"));
                }
                // Ensures a trailing backslash; a drive root such as C:\ already ends in one and
                // is left as is.
                if (savePath[savePath.Length - 1] != '\\')
                {
                    savePath += "\\";
                }
                txtPath.Text = savePath;
                if (start)
                {
                    // Re-enters Button_Click, which now finds savePath set and starts the
                    // download.
                    Button_Click(null, null);
                }

            }
        }

        /// <summary>
        /// Shows the embedded-catalogue view and builds its tree at once, since the data comes from
        /// the application resources.
        /// </summary>
        private void ImageSymbian_MouseUp(object sender, MouseButtonEventArgs e)
        {
            grdSymbian.Visibility = Visibility.Visible;
            grdChoose.Visibility = Visibility.Hidden;
            FillTreeSymbian();
        }

        private void ImageAndroid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Queues LoadXml at background priority so the visibility changes below are applied
            // before the catalogue request starts.
            this.Dispatcher.BeginInvoke(
                        DispatcherPriority.Background,
                        new Action(delegate()
                        {LoadXml();
                          }));
            grdChoose.Visibility = Visibility.Hidden;
            grdLoadAndroid.Visibility = Visibility.Visible;
        }

        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the configured coverage address with the system's default handler.
            System.Diagnostics.Process.Start(ConfigurationManager.AppSettings["mapCoverageUrl"]);
        }

        #region Symbian

        /// <summary>
        /// Reads the embedded catalogue from the application resources; file elements under root
        /// get a fixed URL prefix before their url attribute.
        /// </summary>
        private void FillTreeSymbian()
        {
            System.Uri fileUri = new Uri("pack://application:,,,/definition.xml", UriKind.Absolute);
            System.Windows.Resources.StreamResourceInfo fileinfo = System.Windows.Application.GetResourceStream(fileUri);
            StreamReader reader = new StreamReader(fileinfo.Stream);
            XDocument doc = XDocument.Load(reader);
            ObservableCollection<CheckedCountryList> mapList = new ObservableCollection<CheckedCountryList>();

            var basefilesenum = doc.Descendants("root");
            var baseFileList = basefilesenum.Elements("file").Select(bfile => new Files { name = bfile.Attribute("name").Value, size = long.Parse(bfile.Attribute("size").Value), url = "http://cdn.cyradex.com/ovistore_aura/europe/" + bfile.Attribute("url").Value });
            // Two passes put all files of the first base folder marker ahead of those of the
            // second in the base list.
            basefileslistSymbian.AddRange(baseFileList.Where(f=>f.name.Contains("/aurares/")));
            basefileslistSymbian.AddRange(baseFileList.Where(f => f.name.Contains("/symbian/")));
            chkBaseFilesSymbian.Content += " (" + IntSizeToMB(basefileslistSymbian.Sum(g => g.size)) + ")";

            // Grouping depends on document order: files of one item must be adjacent, or the same
            // prefix produces a second item.
            var filesenum = baseFileList.Where(f => f.name.Contains("/auramaps/"));
            
                // One fixed group holds every item built from this catalogue.
                CheckedCountryList list = new CheckedCountryList();
                list.Title = "Europe";
                mapList.Add(list);
            string lastname="";
            List<Files> countryFiles=null;
            CheckedCountry tvItem = null;
            foreach (Files file in filesenum)
            {
                // After removing the fixed path prefix, the first three characters name the item,
                // e.g. "abc/1.map" gives "abc"; fewer than three characters make Substring throw.
                // A new prefix starts a new item, and later files join it through the shared
                // countryFiles reference.
                if (file.name.Replace("Cyradex/auramaps/", "").Substring(0, 3) != lastname)
                {
                    
                    countryFiles = new List<Files>();
                    tvItem = new CheckedCountry(file.name.Replace("Cyradex/auramaps/", "").Substring(0, 3), false, countryFiles);
                    list.Items.Add(tvItem);
                    tvItem.PropertyChanged += CheckedCountrySymbian_PropertyChanged;
                    countryFiles.Add(new Files { name = file.name, size = file.size, url = file.url });
                    lastname = file.name.Replace("Cyradex/auramaps/", "").Substring(0, 3);
                    // The item with prefix "eur" is relabelled, checked and disabled; its handler
                    // is already attached, so a State change raised here can reach the selection.
                    if (lastname == "eur")
                    {
                        tvItem.Text = "License files";
                        tvItem.State = true;
                        tvItem.IsEnabled = false;
                    }
                }
                else
                {
                    // Same prefix as the previous file, so the file joins the current item.
                    countryFiles.Add(new Files { name = file.name, size = file.size, url = file.url });
                    
                }
                
            }
            tvStatesSymbian.ItemsSource = mapList;
        }

        private void chkBaseFilesSymbian_Checked(object sender, RoutedEventArgs e)
        {
            SelectedCountriesSymbian_CollectionChanged(null, null);
        }

        private void chkBaseFilesSymbian_Unchecked(object sender, RoutedEventArgs e)
        {
            SelectedCountriesSymbian_CollectionChanged(null, null);
        }

       


        private void CheckedCountrySymbian_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This method reacts to the PropertyChanged event raised by each item. 
            // If this item was just checked, it is added to the selectedCountries,
            // otherwise it is removed.

            if (e.PropertyName == "State")  // The State of one of the items has been changed 
            {

                // Mirror of CheckedCountry_PropertyChanged for the embedded-catalogue selection.
                CheckedCountry item = sender as CheckedCountry;

                if (item.State)       // If the item is now checked
                {
                    selectedCountriesSymbian.Add(item);
                }
                else                   // If the item is not checked anymore
                {
                    selectedCountriesSymbian.Remove(item);
                }
            }
        }

        /// <summary>
        /// savePath is shared with the other path, so a folder chosen there is reused here without
        /// asking.
        /// </summary>
        private void ButtonSymbian_Click(object sender, RoutedEventArgs e)
        {
            if (savePath == null)
            {
                PickSavePathSymbian(true);
            }
            else
            {
                DownloadFilesSymbian();
            }
        }

        /// <summary>
        /// Strips one trailing fixed folder name, then ensures a trailing backslash; start
        /// re-enters ButtonSymbian_Click once a folder is chosen.
        /// </summary>
        private void PickSavePathSymbian(bool start)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {

                savePath = dialog.SelectedPath;
                if (savePath.EndsWith("\\Cyradex"))
                {
                    savePath = savePath.Remove(savePath.LastIndexOf("\\Cyradex"));
                }
                if (savePath[savePath.Length - 1] != '\\')
                {
                    savePath += "\\";
                }
                txtPathSymbian.Text = savePath;
                if (start)
                {
                    ButtonSymbian_Click(null, null);
                }

            }
        }

        private void btnPathSymbian_Click(object sender, RoutedEventArgs e)
        {
            PickSavePathSymbian(false);
        }

        /// <summary>
        /// Same sequence as DownloadFiles but taken from the embedded-catalogue selection and base
        /// list, reusing the shared queue, counters and client.
        /// </summary>
        private void DownloadFilesSymbian()
        {
            fileList.Clear();
            foreach (var item in selectedCountriesSymbian)
            {
                fileList.AddRange(item.FileList);
            }
            if (chkBaseFilesSymbian.IsChecked.Value)
            {
                fileList.AddRange(basefileslistSymbian);
            }

            bytesdownloaded = 0;
            bytestodownload = fileList.Sum(f => f.size);
            btnStartSymbian.IsEnabled = false;
            btnPathSymbian.IsEnabled = false;
            chkBaseFilesSymbian.IsEnabled = false;
            DownloadOneFile();
            // The same loading grid as the other path holds the shared overall progress display.
            grdLoadAndroid.Visibility = Visibility.Visible;
        }



        #endregion

        
        
    }
}
