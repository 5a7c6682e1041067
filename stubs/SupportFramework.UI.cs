// Stand-in for the vendor support framework's UI library (HP.SupportFramework.UI.*), which is not
// available here: only the members that NorlaFen calls.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HP.SupportFramework.UI.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        public RelayCommand(Action<object> execute)
        {
            _execute = execute;
        }

        // Always executable, so there is no change to announce.
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}

namespace HP.SupportFramework.UI.Navigation
{
    /// <summary>
    /// Page navigation by events: the sender is the page to show, or the overlay's visibility.
    /// </summary>
    public static class Navigator
    {
        public static event EventHandler NavigationUpdated;
        public static event EventHandler OverlayVisibilityChanged;
#pragma warning disable 67 // subscribed by the main window; nothing in this program replaces the overlay
        public static event EventHandler OverlayContentChanged;
#pragma warning restore 67

        public static void NavigateToUserControl(UserControl page)
        {
            NavigationUpdated?.Invoke(page, EventArgs.Empty);
        }

        public static void SetOverlayVisibility(bool visible)
        {
            OverlayVisibilityChanged?.Invoke(visible, EventArgs.Empty);
        }
    }
}

namespace HP.SupportFramework.UI.Utilities
{
    public static class MessageBox
    {
        /// <summary>
        /// Shows the WPF message box and runs the callback of the chosen button with the result:
        /// onOk for OK or Yes. The WPF box keeps its own button captions, so the texts are not used.
        /// </summary>
        public static void Show(string text, string title, MessageBoxButton buttons, MessageBoxImage image,
            Action<object> onOk, Action<object> onCancel, Action<object> onNo, Action<object> onClose,
            string okText, string cancelText, string yesText, string noText)
        {
            MessageBoxResult result = System.Windows.MessageBox.Show(text, title, buttons, image);
            Action<object> callback = result == MessageBoxResult.OK || result == MessageBoxResult.Yes ? onOk
                : result == MessageBoxResult.Cancel ? onCancel
                : result == MessageBoxResult.No ? onNo : onClose;
            callback?.Invoke(result);
        }
    }
}
