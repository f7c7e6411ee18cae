/*
 * Toggles a bindable HidePassword flag and raises PropertyChanged on every change, so bound views
 * follow each click.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace Galteren
{
    /// <summary>
    /// Eye button action: each click toggles HidePassword and swaps the button's icon.
    /// </summary>
    public class ShowPasswordTriggerAction : TriggerAction<ImageButton>, INotifyPropertyChanged
    {
        public string ShowIcon { get; set; }

        public string HideIcon { get; set; }

        /// <summary>
        /// Starts true, so the first click reveals the password.
        /// </summary>
        private bool hidePassword = true;

        public bool HidePassword
        {
            get => hidePassword;
            set
            {
                hidePassword = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HidePassword)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected override void Invoke(ImageButton sender)
        {
            // The icon is chosen before the flip, so a click while hidden sets ShowIcon and then
            // reveals. The string converts implicitly to an ImageSource.
            sender.Source = HidePassword ? ShowIcon : HideIcon;
            HidePassword = !HidePassword;
        }
    }
}
