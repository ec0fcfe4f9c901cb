using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Gen2Core;
using Unity;
using System.ComponentModel;
using System.Windows.Controls;
using System.Collections.Generic;

namespace Gen2Controller
{
    /// <summary>
    /// A Model Component for the IDE Error Message Box
    /// </summary>
    public partial class IDEExceptionMessageBox : Window, INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Create a default model
        /// </summary>
        public IDEExceptionMessageBox()
        {
            InitializeComponent();
            // The XAML bindings resolve against this window's own properties.
            this.DataContext = this;
            Loaded += new RoutedEventHandler(IDEExceptionMessageBox_Loaded);
        }

        /// <summary>
        /// Loaded Event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void IDEExceptionMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Description, Message and Details are plain auto-properties that raise no change
            // notice, and ShowException sets them after construction. A null property name tells
            // WPF that every property changed, so all bindings re-read their values once the
            // window has loaded.
            RaisePropertyChanged(null);

        }

        #endregion

        #region Methods

        /// <summary>
        /// Generic property Changed handler
        /// </summary>
        /// <param name="propertyName"></param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // Stays null until some binding subscribes.
            if (this.PropertyChanged != null)
            {
                var args = new PropertyChangedEventArgs(propertyName);
                this.PropertyChanged(this, args);
            }
        }

        /// <summary>
        /// Create and show a model
        /// </summary>
        /// <param name="description"></param>
        /// <param name="ex"></param>
        public static void ShowException(string description, Exception ex)
        {
            var msgBox = new IDEExceptionMessageBox();
            msgBox.Description = description;
            // A null exception still fills every field with placeholder text.
            msgBox.Details = ex != null ? ex.ToString() : "No associated exception";
            msgBox.Message = ex != null ? ex.Message : "No associated exception message";
            msgBox.StackTrace = ex != null ? ex.StackTrace : "No associated exception stack trace";

            // The XAML sets WindowStartupLocation to CenterOwner, so this owner decides where the
            // dialog opens.
            msgBox.Owner = Gen2Container.Current.Resolve<IDEMainWindow>();

            // Blocks the caller until the dialog closes.
            msgBox.ShowDialog();
        }

        /// <summary>
        /// Close Button Click Event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closing ends the modal ShowDialog call.
            this.Close();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Message description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Error Detail information
        /// </summary>
        public string Details { get; set; }

        /// <summary>
        /// Message to be displayed
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Stack Trace information
        /// </summary>
        public string StackTrace { get; set; }

        #endregion

        #region INotifyPropertyChanged Implementation

        /// <summary>
        /// Event handling interface 
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
