// Stand-in for the ModernUI library (FirstFloor.ModernUI), which no package registry serves here.
// It holds only what the program calls: ModernWindow, ModernDialog.ShowMessage and the
// appearance manager used by the Settings screen.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://firstfloorsoftware.com/ModernUI", "FirstFloor.ModernUI.Windows.Controls")]

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>
    /// A plain Window whose background and text follow the theme put into the application's
    /// resources by the AppearanceManager.
    /// </summary>
    public class ModernWindow : Window
    {
        public ModernWindow()
        {
            SetResourceReference(BackgroundProperty, "WindowBackground");
            SetResourceReference(ForegroundProperty, "WindowText");
        }
    }

    /// <summary>
    /// Message boxes of the program.
    /// </summary>
    public class ModernDialog
    {
        /// <summary>
        /// Shows a message box and returns true for OK or Yes, false for No and null otherwise.
        /// </summary>
        public static bool? ShowMessage(string text, string title, MessageBoxButton button)
        {
            switch (MessageBox.Show(text, title, button))
            {
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes:
                    return true;
                case MessageBoxResult.No:
                    return false;
                default:
                    return null;
            }
        }
    }
}

namespace FirstFloor.ModernUI.Presentation
{
    /// <summary>
    /// Puts the accent colour and the light or dark theme into the application's resources, so
    /// what uses them as DynamicResource changes at once. The accent is kept under "AccentColor"
    /// (a Color) and "Accent" (a brush); a theme is a resource dictionary merged into the
    /// application's resources in place of the one before it.
    /// </summary>
    public class AppearanceManager
    {
        public static readonly Uri LightThemeSource = new Uri("/Stubs;component/Assets/Light.xaml", UriKind.Relative);
        public static readonly Uri DarkThemeSource = new Uri("/Stubs;component/Assets/Dark.xaml", UriKind.Relative);

        private static AppearanceManager current = new AppearanceManager();

        public static AppearanceManager Current
        {
            get { return current; }
        }

        public Color AccentColor
        {
            get
            {
                object color = Application.Current.Resources["AccentColor"];
                return color is Color ? (Color)color : Colors.Transparent;
            }
            set
            {
                Application.Current.Resources["AccentColor"] = value;
                Application.Current.Resources["Accent"] = new SolidColorBrush(value);
            }
        }

        /// <summary>
        /// The theme dictionary merged into the application's resources, or null.
        /// </summary>
        public Uri ThemeSource
        {
            get
            {
                ResourceDictionary theme = GetTheme();
                return theme == null ? null : theme.Source;
            }
            set
            {
                ResourceDictionary theme = GetTheme();
                if (theme != null)
                    Application.Current.Resources.MergedDictionaries.Remove(theme);
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = value });
            }
        }

        private static ResourceDictionary GetTheme()
        {
            return Application.Current.Resources.MergedDictionaries.FirstOrDefault(dictionary =>
                dictionary.Source == LightThemeSource || dictionary.Source == DarkThemeSource);
        }
    }
}
