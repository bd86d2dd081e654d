/*
 * Maps a bound boolean to view visibility, inverted: true hides the view and frees its layout
 * space, while false shows it.
 */
using Android.Views;
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace ZalbeRia.TechMobile.AndroidPhone.Converters
{
    internal class ButtonViewStateConvertor : MvxValueConverter<bool, ViewStates>
    {
        protected override ViewStates Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}
