using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;

namespace WpfApplication1
{
    /// <summary>
    /// Pairs a display label and an on/off state with a set of files, and lets the state change
    /// only while IsEnabled is true.
    /// </summary>
    public class CheckedCountry : DependencyObject, INotifyPropertyChanged
    {
        public IEnumerable<Files> FileList;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("StateProperty", typeof(bool), typeof(CheckedCountry), new UIPropertyMetadata(false));

        public bool State
        {
            get { return (bool)GetValue(StateProperty); }
            set
            {
                // While disabled, assignments to State are dropped silently and no PropertyChanged
                // event is raised.
                if (_isEnabled)
                {
                    SetValue(StateProperty, value);
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("State"));
                }
            }
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("TextProperty", typeof(string), typeof(CheckedCountry), new UIPropertyMetadata(string.Empty));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private bool _isEnabled = true;
        public CheckedCountry(string text, bool state, IEnumerable<Files> fileList)
        {
            // Field initializers run before this body, so _isEnabled is already true and this
            // initial State is always stored.
            this.State = state;
            this.FileList = fileList;
            this.Text = text;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Re-sums FileList on every read without caching, so reading Size before FileList is set
        /// throws.
        /// </summary>
        public long Size
        {
            get
            {
                return FileList.Sum(f => f.size);
            }
        }

        public string TextSizeMB
        {
            get
            {
                // With Text "Spain", this gives "Spain (" plus the IntSizeToMB result for Size
                // plus ")".
                return Text + " (" + MainWindow.IntSizeToMB(Size) + ")";
            }
        }

    }
}
