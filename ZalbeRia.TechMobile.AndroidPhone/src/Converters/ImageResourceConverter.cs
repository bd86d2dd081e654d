/*
 * Builds an Android drawable reference from a name by removing every "png" in it, not only an
 * extension, then prefixing "@drawable/".
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace ZalbeRia.TechMobile.AndroidPhone.Converters
{
    public class ImageResourceConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Format("@drawable/{0}", value.Replace("png", ""));
        }
    }
}
