using System;
using System.Net.Http;
using System.Diagnostics;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using System.Globalization;
using Windows.Data.Json;
using Windows.Storage;
using Windows.System;

namespace InsuranceApp
{
    public sealed partial class CalcPage : Page
    {
        private ServerCommunication com;
        private EventListener listener;

        //Constructor
        public CalcPage()
        {
            this.InitializeComponent();
            this.com = new ServerCommunication();
            this.listener = new EventListener(this.com, this);
            this.calc_buildYear_dp.MaxYear = DateTimeOffset.Now; //Set a maximum year (current) for the buildYear
            this.calc_buildYear_dp.MinYear = DateTimeOffset.Parse("1000.01.01"); //Set a minimum year (year 1000) for the buildYear
            this.calc_insuranceStartDate_dp.MinYear = DateTimeOffset.Now; //The insurance start date has to be after today
            this.calc_validTo_dp.MinYear = DateTimeOffset.Now;
            // Controls appear step by step: the order button after a valid calculation, the name,
            // surname, end date and confirm controls after ordering, and the delete button after
            // confirming.
            this.calc_name_tb.Visibility = Visibility.Collapsed;
            this.calc_surName_tb.Visibility = Visibility.Collapsed;
            this.calc_order_btn.Visibility = Visibility.Collapsed;
            this.calc_validTo_dp.Visibility = Visibility.Collapsed;
            this.calc_orderConfirm_btn.Visibility = Visibility.Collapsed;
            this.calc_delete_btn.Visibility = Visibility.Collapsed;
        }

        //Set the current price
        public void setPrice(String price)
        {
            this.calc_price_tb.Text = price;
        }

        //Call this when the server sent back the order confirmation
        public void orderConfirmation(String id)
        {
            this.calc_notificationBox_tb.Text = "Confirmed: " + id;
        }

        public void orderDeleted()
        {
            this.calc_notificationBox_tb.Text = "Application deleted";
        }

        private void calc_back_btn_Click(object sender, RoutedEventArgs e)
        {
            this.com = null;
            this.listener = null;
            this.Frame.Navigate(typeof(MainPage));
        }

        //Save the current data, calculate a new price, display it and set the visibility of the order button to visible
        private void calc_calc_btn_Click(object sender, RoutedEventArgs e)
        {
            String areaString = String.Empty;
            int postalCode = 0;
            double area = 0;
            bool ready = true;
            String badInput = "Bad input";

            try
            {
                postalCode = Convert.ToInt32(this.calc_postalCode_tb.Text);
            }
            catch (FormatException ex) //Format not correct
            {
                this.calc_postalCode_tb.Text = badInput;
            }
            catch (OverflowException ex) //To big for the int container
            {
                this.calc_postalCode_tb.Text = badInput;
            }
            // Sent as typed, so leading zeros stay. On a failed parse postalCode is still 0 and the
            // zero check below rejects it.
            string postalCodeString = this.calc_postalCode_tb.Text;

            string address = this.calc_address_tb.Text;

            try
            {
                // Commas become dots so "85,5" parses under the invariant culture. The box is
                // rewritten, so the user then sees "85.5".
                this.calc_area_tb.Text = this.calc_area_tb.Text.Replace(',', '.');
                area = Double.Parse(this.calc_area_tb.Text, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (FormatException ex) //Format not correct
            {
                this.calc_area_tb.Text = badInput;
                ready = false;
            }
            catch (OverflowException ex) //To big for the double container
            {
                this.calc_area_tb.Text = badInput;
                ready = false;
            }
            // Formatted with one decimal and the current culture's separator, e.g. 85.27 becomes
            // "85.3" (or "85,3"). This string, not area, is what gets passed to saveData.
            areaString = String.Format("{0:0.0}", area);

            Debug.WriteLine(area.ToString() + " -> " + areaString);

            //yyyy
            String buildInYear = this.calc_buildYear_dp.Date.ToString("yyyy");
            //02.02.2017
            String insuranceStartDate = this.calc_insuranceStartDate_dp.Date.ToString("dd.MM.yyyy");
            //House or Apartment
            String houseType = this.calc_houseType_cb.SelectedValue.ToString();
            //Per month or a whole year
            String billingPeriod = this.calc_billingPeriod_cb.SelectedValue.ToString();
            String currency = this.calc_currency_cb.SelectedValue.ToString();

            //Overcheck the input
            //ZIP code
            if (String.IsNullOrEmpty(postalCodeString) || postalCode == 0)
            {
                ready = false;
                this.calc_postalCode_tb.Text = badInput;
            }
            //address
            if (String.IsNullOrEmpty(address))
            {
                ready = false;
                this.calc_address_tb.Text = badInput;
            }
            //floor area
            if (String.IsNullOrEmpty(areaString))
                ready = false;

            // com is called only when every check above passed.
            if (ready)
            {
                this.com.saveData(postalCodeString, address, areaString, buildInYear, insuranceStartDate, houseType, billingPeriod, currency);
                this.com.calculateInsurance();
                this.calc_order_btn.Visibility = Visibility.Visible;
            }
        }

        //Save the new confirmation then confirm the order
        private void calc_orderConfirm_btn_Click(object sender, RoutedEventArgs e)
        {
            String name = calc_name_tb.Text;
            String surName = calc_surName_tb.Text;
            // Same dd.MM.yyyy format as the start date.
            String validTo = calc_validTo_dp.Date.ToString("dd.MM.yyyy");
            this.com.orderInsurance(name, surName, validTo);
            this.calc_delete_btn.Visibility = Visibility.Visible;
        }

        private void calc_order_btn_Click(object sender, RoutedEventArgs e)
        {
            this.calc_name_tb.Visibility = Visibility.Visible;
            this.calc_surName_tb.Visibility = Visibility.Visible;
            this.calc_orderConfirm_btn.Visibility = Visibility.Visible;
            this.calc_validTo_dp.Visibility = Visibility.Visible;
            // Hidden again, so ordering again needs another valid calculation first.
            this.calc_order_btn.Visibility = Visibility.Collapsed;
        }

        private void calc_textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            textBox.Text = string.Empty;
            // Detaching after the first focus means only the initial text is cleared; later focus
            // keeps what the user typed.
            textBox.GotFocus -= calc_textBox_GotFocus;
        }

        private void calc_delete_btn_Click(object sender, RoutedEventArgs e)
        {
            this.com.deleteInsurance();
        }

        private void calc_postalCode_tb_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            // Convert.ToChar takes the VirtualKey's numeric value. Number0..Number9 are 48..57,
            // the same codes as '0'..'9', so the top-row digit keys get through, and so do the
            // number pad's digits, backspace, delete and the arrow keys; every other key is
            // marked handled and dropped.
            char input = Convert.ToChar(e.Key);
            if ((input < '0' || input > '9') && (e.Key < VirtualKey.NumberPad0 || e.Key > VirtualKey.NumberPad9)
                && (e.Key < VirtualKey.Left || e.Key > VirtualKey.Down) && e.Key != VirtualKey.Back && e.Key != VirtualKey.Delete)
                e.Handled = true;
        }
    }
}
