/*
 * Picks the Android input type for an entry field from a type name string. "int", "phoneNumber"
 * and "double" get a numeric keyboard.
 */
using System;
using System.Globalization;
using Android.Text;
using MvvmCross.Platform.Converters;

namespace ZalbeRia.TechMobile.AndroidPhone.Converters
{
    public class KeyboardTypeValueConverter : MvxValueConverter<string, InputTypes>
    {
        protected override InputTypes Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // Default for any other name, including null: text with every character capitalised.
            var result = InputTypes.ClassText | InputTypes.TextFlagCapCharacters;
            if (value == "int" || value == "phoneNumber")
            {
                result = InputTypes.ClassNumber;
            }

            if (value == "double")
            {
                result = InputTypes.ClassNumber;
            }

            return result;
        }
    }
}
