/*
 * Turns a LoginType bound in XAML into an image taken from the application's resources. The login
 * type is mapped to a resource key, given a white-variant suffix when asked, and looked up in
 * Application.Current.Resources. Conversion back is refused.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.ViewModels;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    [ValueConversion(typeof(LoginType), typeof(DrawingImage))]
    internal class LoginTypeToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is LoginType))
            {
                // Binding.DoNothing leaves the target's current image as it is when the value is
                // null or not a LoginType.
                return Binding.DoNothing;
            }

            var loginType = (LoginType)value;
            var imageResourceName = Domain.Shared.WithProd.Login.ViewModels.LoginFormConstantsAndReferences.LoginTypeToImageResourceName(loginType);

            if (WhiteImage)
            {
                // The white variant's key is the plain key with White appended, so both resources
                // must exist under matching names.
                imageResourceName += "White";
            }

            return Application.Current.Resources[imageResourceName];
        }

        public bool WhiteImage { get; set; }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("LoginType back conversion is not supported");
        }
    }
}
