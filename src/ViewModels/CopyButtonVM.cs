/*
 * Exposes one command that copies its parameter's ToString text to the clipboard.
 */
using System;
using System.Windows;
using System.Windows.Input;
using HP.SupportFramework.UI.ViewModel;

namespace NorlaFen.ViewModels
{
    public class CopyButtonVM : ViewModelBase
    {
        private ICommand m_ClipCommand;

        public ICommand ClipCommand
        {
            get { return m_ClipCommand; }
            set { m_ClipCommand = value; }
        }

        public CopyButtonVM()
        {
            ClipCommand = new RelayCommand(OnClipCommand);
        }

        private void OnClipCommand(Object sender)
        {
            // Passing true keeps the text on the clipboard after the application exits. A null
            // parameter throws.
            Clipboard.SetDataObject(sender.ToString(), true);
        }
    }
}
