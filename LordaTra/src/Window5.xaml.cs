/*
 * Collects an adjusted calibration value for one channel in a modal dialog. The entry is accepted
 * only if it parses as a decimal within 10 of the value shown in labelReading. Write or Return
 * closes the dialog with DialogResult true, and Cancel closes it with false.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LordaTra
{
    /// <summary>
    /// Interaction logic for Window5.xaml
    /// </summary>
    public partial class Window5 : Window
    {
        int channelNumber;

        public Window5(int channel)
        {
            InitializeComponent();
            channelNumber = channel;
            Title = "Calibrate Channel " + channel;
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void buttonWrite_Click(object sender, RoutedEventArgs e)
        {
            if (!ValidateValue())
            {
                // Setting DialogResult closes the dialog, so the dialog only closes when the check
                // passes.
                DialogResult = true;
            }
        }

        private void textBoxAdjustedValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (!ValidateValue())
                {
                    DialogResult = true;
                }
            }
        }

        /// <summary>
        /// Returns true when the entry is invalid, and shows the allowed range in a message box.
        /// For example, with a reading of 5, inputs from -5 to 15 pass, while 16 is rejected.
        /// </summary>
        private bool ValidateValue()
        {
            decimal value;
            if (decimal.TryParse(textBoxAdjustedValue.Text.Trim(), out value) && (decimal)-10 <= (value - (decimal.Parse(labelReading.Content.ToString()))) && (value - (decimal.Parse(labelReading.Content.ToString()))) <= (decimal)10)
            {
                return false;
            }
            else
            {
                MessageBox.Show("The value you entered is invalid.  Please ensure that it is a valid number between " + ((decimal.Parse(labelReading.Content.ToString())) - 10).ToString() + " and " + ((decimal.Parse(labelReading.Content.ToString())) + 10).ToString() + ".", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                return true;
            }
        }



    }


}
