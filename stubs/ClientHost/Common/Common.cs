// Stands in for the desktop client's common UI helpers, help topics and password encryptor.
using System;
using System.Text;
using System.Windows.Input;

namespace Finkit.ManicTime.Common
{
    public static class WebTopics
    {
        public const string HelpAddExchangeTimeline = "HelpAddExchangeTimeline";
        public const string HelpAddGoogleTimeline = "HelpAddGoogleTimeline";
        public const string HelpAddOutlookTimeline = "HelpAddOutlookTimeline";
    }

    public static class HelpRouteIds
    {
        public const string AddGoogleTimeline = "AddGoogleTimeline";
    }

    public enum MessageButtons
    {
        Cancel
    }
}

namespace Finkit.ManicTime.Common.Core
{
    public static class ColorHelper
    {
        public static int FromRgb(byte red, byte green, byte blue)
        {
            return (red << 16) | (green << 8) | blue;
        }
    }

    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private bool _isEnabled = true;

        public DelegateCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool CanExecute(object parameter)
        {
            return _isEnabled;
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}

namespace Finkit.ManicTime.Common.Servers.Repositories
{
    public interface IPasswordEncryptor
    {
        string EncryptPassword(string password);

        string DecryptPassword(string encryptedPassword);
    }

    public class PasswordEncryptor : IPasswordEncryptor
    {
        public string EncryptPassword(string password)
        {
            return password == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
        }

        public string DecryptPassword(string encryptedPassword)
        {
            return encryptedPassword == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(encryptedPassword));
        }
    }
}
