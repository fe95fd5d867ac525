/*
 * Gives the Settings screen its accent colour and theme choices. The properties read from and
 * write straight to the ModernUI AppearanceManager, so they hold no copy of their own, and each
 * setter raises PropertyChanged for the bound view.
 */
using FirstFloor.ModernUI.Presentation;
using System.ComponentModel;
using System.Windows.Media;

namespace T_WPF_WorkFlowNets_MetroUI.Content
{
    /// <summary>
    /// The Settings screen's options: the accent colour and the light or dark theme, each applied
    /// at once through the AppearanceManager.
    /// </summary>
    public class SettingsAppearanceViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// These display names are also the values SelectedTheme compares against.
        /// </summary>
        private const string LightTheme = "Sáng";
        private const string DarkTheme = "Tối";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The fixed palette offered as accent colours.
        /// </summary>
        private Color[] accentColors = new Color[]
        {
            Color.FromRgb(0x1b, 0xa1, 0xe2),   // blue
            Color.FromRgb(0x33, 0x99, 0x33),   // green
            Color.FromRgb(0xe5, 0x14, 0x00),   // red
            Color.FromRgb(0xf0, 0x96, 0x09),   // orange
            Color.FromRgb(0x8c, 0xbf, 0x26),   // lime
            Color.FromRgb(0xa2, 0x00, 0xff),   // purple
            Color.FromRgb(0xff, 0x00, 0x97),   // magenta
            Color.FromRgb(0x00, 0xab, 0xa9),   // teal
        };

        private string[] themes = new string[] { LightTheme, DarkTheme };

        public Color[] AccentColors
        {
            get { return accentColors; }
        }

        public string[] Themes
        {
            get { return themes; }
        }

        public Color SelectedAccentColor
        {
            get { return AppearanceManager.Current.AccentColor; }
            set
            {
                AppearanceManager.Current.AccentColor = value;
                OnPropertyChanged("SelectedAccentColor");
            }
        }

        public string SelectedTheme
        {
            // Reports DarkTheme only when the current ThemeSource equals DarkThemeSource; any
            // other source shows as light.
            get { return AppearanceManager.DarkThemeSource.Equals(AppearanceManager.Current.ThemeSource) ? DarkTheme : LightTheme; }
            set
            {
                // Any value other than DarkTheme applies the light theme.
                AppearanceManager.Current.ThemeSource = value == DarkTheme ? AppearanceManager.DarkThemeSource : AppearanceManager.LightThemeSource;
                OnPropertyChanged("SelectedTheme");
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied first, so a subscriber leaving between the null check and the
            // call cannot cause a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
