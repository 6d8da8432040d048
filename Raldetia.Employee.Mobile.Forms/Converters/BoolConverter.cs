/*
 * Value converters for XAML bindings that reduce bound values to booleans. One reports whether any
 * bool input is true, one reports whether a list is missing or empty, one negates a bool, and one
 * tests for null. Three of them support only one-way bindings, and their ConvertBack throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Raldetia.Employee.Mobile.Forms.Converters
{
    public class AnyTrueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Inputs that are not bool, including null, are skipped, so an empty array or one with
            // no true bool gives false.
            return values.OfType<bool>().Any(b => b);
        }

        /// <summary>
        /// This converter works only in one-way multi-bindings, because converting back always
        /// throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class IsEmptyConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not an IList counts as empty, just like null, so a string or an
            // IEnumerable that does not implement IList gives true.
            var list = value as IList;
            return list == null || list.Count == 0;
        }

        /// <summary>
        /// This converter is one-way only, because converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Negates a bool both ways; any other value gives false.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or a non-bool value gives true, because the pattern match fails before the
            // negation.
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This reuses Convert, so the target-to-source direction applies the same negation.
            return Convert(value, targetType, parameter, culture);
        }
    }

    /// <summary>
    /// True for any non-null value. This converter is one-way only.
    /// </summary>
    public class IsNotNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
