/*
 * Value converter for the views' captions: the bound text, translated, e.g.
 * {Binding Source='Install', Converter={StaticResource TranslateConverter}}. The captions are read
 * while the views are built, before the container is handed over, so no app name is put in here.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Installer.Localizer
{
    public class TranslateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as string)?.Translate();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
