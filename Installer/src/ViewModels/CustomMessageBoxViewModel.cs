/*
 * The message box's view model: header, message, OK or Yes/No buttons and the pressed one's
 * result; a button sets the result and closes the box through the action it was given.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Installer.Commands;

namespace Installer.ViewModels
{
    public class CustomMessageBoxViewModel : ViewModelBase
    {
        private readonly Action _close;

        public CustomMessageBoxViewModel(string message, string header, MessageBoxButton button, Action close)
        {
            Message = message;
            Header = header;
            IsYesNo = button == MessageBoxButton.YesNo;
            _close = close;

            OkCommand = new RelayCommand(() => Close(MessageBoxResult.OK));
            YesCommand = new RelayCommand(() => Close(MessageBoxResult.Yes));
            NoCommand = new RelayCommand(() => Close(MessageBoxResult.No));
        }

        public string Header { get; }
        public string Message { get; }
        public bool IsYesNo { get; }
        public bool IsOk => !IsYesNo;

        /// <summary>
        /// None when the box was closed without a button
        /// </summary>
        public MessageBoxResult Result { get; private set; } = MessageBoxResult.None;

        public ICommand OkCommand { get; }
        public ICommand YesCommand { get; }
        public ICommand NoCommand { get; }

        private void Close(MessageBoxResult result)
        {
            Result = result;
            _close();
        }
    }
}
