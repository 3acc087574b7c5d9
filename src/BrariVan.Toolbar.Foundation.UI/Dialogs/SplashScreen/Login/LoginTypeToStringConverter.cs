/*
 * Turns a LoginType bound in XAML into its display text by delegating to
 * LoginFormConstantsAndReferences. Conversion back is refused with NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.ViewModels;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    [ValueConversion(typeof(LoginType), typeof(string))]
    internal class LoginTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is LoginType))
            {
                // A null or non-LoginType value returns Binding.DoNothing, so the bound text keeps
                // its previous value instead of being cleared.
                return Binding.DoNothing;
            }

            return Domain.Shared.WithProd.Login.ViewModels.LoginFormConstantsAndReferences.LoginTypeToPresentableString((LoginType)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("LoginType back conversion is not supported");
        }
    }
}
