/*
 * Shows a block of extracted text in a dialog, with commands to copy it to the clipboard and to
 * close the dialog. The text is set once, in the constructor. Both commands are built on first
 * access, cached in their fields, and always enabled. Closing only raises RequestClose, and its
 * subscriber does the actual closing.
 */
using ObreRel.Code.BaseClasses;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace ObreRel.Dialogs.Code
{
    /// <seealso cref="ObreRel.ViewModelBase" />
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public class ExtractedDataDialogViewModel : ViewModelBase, INotifyPropertyChanged
    {
        // Events
        public event Action? RequestClose;
        public event PropertyChangedEventHandler? PropertyChanged;

        //properties and variables
        private RelayCommand _cmdCopy;
        private RelayCommand _cmdClose;
        private string _extractedData;

        public ExtractedDataDialogViewModel(string data)
        {
            ExtractedData = data;
        }

        public string ExtractedData
        {
            get => _extractedData;
            set => SetProperty(ref _extractedData, value);
        }

        public ICommand CmdCopy => _cmdCopy ?? (_cmdCopy = new RelayCommand(p => { CopyCmdExecute(); }, p => { return CopyCmdCanExecute(); }));
        private bool CopyCmdCanExecute()
        {
            return true;
        }
        private void CopyCmdExecute()
        {
            // Copies the whole current text, including any change made through the ExtractedData
            // setter after construction.
            Clipboard.SetText(ExtractedData);
        }

        public ICommand CmdClose => _cmdClose ?? (_cmdClose = new RelayCommand(p => { CloseCmdExecute(); }, p => { return CloseCmdCanExecute(); }));
        private bool CloseCmdCanExecute()
        {
            return true;
        }
        private void CloseCmdExecute()
        {
            RequestClose?.Invoke();
        }
    }
}
