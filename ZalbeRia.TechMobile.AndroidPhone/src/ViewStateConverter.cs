/*
 * Maps a bound bool inversely to visibility. True gives Gone and hides the view; false gives
 * Visible and shows it.
 */
using System;
using System.Globalization;
using Android.Views;
using MvvmCross.Platform.Converters;

namespace ZalbeRia.TechMobile.AndroidPhone
{
    public class ViewStateConverter : MvxValueConverter<bool, ViewStates>
    {
        protected override ViewStates Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return !value ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
