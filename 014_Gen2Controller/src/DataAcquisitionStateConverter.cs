/*
 * Converts a DataAcquisitionStates value for WPF binding: string targets get the enum name, and
 * bool targets get true only for Recording. Other target types get null, and converting back is
 * not supported.
 */
using System;
using System.Windows.Data;

namespace Gen2Controller
{
    public class DataAcquisitionStateConverter: IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if( targetType == typeof(string))
            {
                // The value must be a DataAcquisitionStates, or the cast throws.
                return ((DataAcquisitionStates)value).ToString();
            }
            else if (targetType == typeof(bool))
            {
                var state = (DataAcquisitionStates)value;

                if (state == DataAcquisitionStates.Recording)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return null;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
