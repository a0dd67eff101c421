/*
 * Runs a multi-panel insurance form whose panels sit side by side in a horizontal scroll viewer,
 * each one window wide. Click handlers validate the text boxes, pass the values to a single
 * ServerCommunication object and move between panels by scrolling to whole multiples of the window
 * width. Results are shown through the public setPrice, orderConfirmation, orderDeleted and
 * inputError methods. The page hands itself to an EventListener together with that same
 * communication object. A size handler keeps each panel exactly one window wide so the scroll
 * offsets stay aligned with panel edges.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Windows.System;
using Windows.System.Display;
using Windows.UI.Popups;
using Windows.UI.Core;
using Windows.Storage;
using Windows.UI;

namespace InsuranceApp
{
    public sealed partial class MainPage : Page
    {
        /// <summary>
        /// Shared by every handler: the back button resets it, calculate saves and prices, and
        /// confirm and delete place or remove the order.
        /// </summary>
        private ServerCommunication com;
        private EventListener listener;
        /// <summary>
        /// The panel size; the height leaves 140 units of the window for other content.
        /// </summary>
        private double windowWidth;
        private double windowHeight;
        /// <summary>
        /// Written into a failing text box in place of its content to mark it invalid.
        /// </summary>
        private static String bad_input = "Bad input";

        /// <summary>
        /// Appends the symbol for a known currency code, so "120.5" with "EUR" shows "120.5€"; an
        /// unknown code shows the bare price.
        /// </summary>
        public void setPrice(String price, String currency)
        {
            switch (currency)
            {
                case "EUR": currency = "€"; break;
                case "USD": currency = "$"; break;
                default: currency = String.Empty; break;
            }
            calc_price_tb.Text = price + currency;
        }

        public void orderConfirmation(String id)
        {
            calc_notificationBox_tb.Text = "Confirmed\n" + id;
        }
        public void orderDeleted()
        {
            calc_notificationBox_tb.Text = "Application deleted";
        }
        public void inputError(String error)
        {
            calc_notificationBox_tb.Text = error+" error";
            // Scrolls to three window widths, the furthest offset this page uses, where the
            // notification text is read.
            calc_scrollviewer.ChangeView(Window.Current.Bounds.Width*3, 0, 1);

        }
        
        /// <summary>
        /// The listener gets both the communication object and this page, so responses can reach
        /// the page's public methods.
        /// </summary>
        public MainPage()
        {
            this.InitializeComponent();
            com = new ServerCommunication();
            listener = new EventListener(com, this);

            // These are the starting sizes; MainPage_SizeChanged recomputes them with the same
            // formula.
            windowWidth = Window.Current.Bounds.Width;
            windowHeight = Window.Current.Bounds.Height - 140;
        }

        /// <summary>
        /// Returns the form to its defaults: billing index 2 is YEAR, currency index 0 is EUR and
        /// house index 0 is HOUSE. It hides the order buttons and scrolls to a negative offset to
        /// land on the first panel.
        /// </summary>
        private void calc_back_btn_Click(object sender, RoutedEventArgs e)
        {
            com.resetData();
            calc_buildYear_dp.Date = DateTimeOffset.Now;
            calc_insuranceStartDate_dp.Date = DateTimeOffset.Now;
            calc_validTo_dp.Date = DateTimeOffset.Now;
            calc_postalCode_tb.Text = String.Empty;
            calc_address_tb.Text = String.Empty;
            calc_area_tb.Text = String.Empty;
            calc_houseType_cb.SelectedIndex = 0;
            calc_billingPeriod_cb.SelectedIndex = 2;
            calc_currency_cb.SelectedIndex = 0;
            calc_price_tb.Text = String.Empty;
            calc_name_tb.Text = String.Empty;
            calc_surName_tb.Text = String.Empty;
            calc_notificationBox_tb.Text = String.Empty;
            calc_orderConfirm_btn.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            calc_delete_btn.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            calc_scrollviewer.ChangeView(-(Window.Current.Bounds.Width * 3), 0, 1);
        }


        /// <summary>
        /// Every check runs, even after a failure, so all bad fields are marked at once; flag gates
        /// the save.
        /// </summary>
        private void calc_calc_btn_Click(object sender, RoutedEventArgs e)
        {
            
                String area_str = String.Empty;
                String type_str = String.Empty;
                String period_str = String.Empty;
                String currency_str = String.Empty;
                int postal = 0;
                Double area_double = 0.0;
                Boolean flag = true;


                try
                {
                    // A non-numeric, empty or too large value throws and lands in the catch;
                    // "00100" parses to 100.
                    postal = Convert.ToInt32(calc_postalCode_tb.Text);
                }
                catch
                {
                    calc_postalCode_tb.Text = bad_input;
                    flag = false;
                }

                // The text is sent as typed, so leading zeros stay, e.g. "00100".
                String postal_str = calc_postalCode_tb.Text;
                String address_str = calc_address_tb.Text;

                try
                {
                    // Accepts a comma as the decimal mark, so "45,5" parses as 45.5 under the
                    // invariant culture.
                    calc_area_tb.Text = calc_area_tb.Text.Replace(',', '.');
                    area_double = Double.Parse(calc_area_tb.Text, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                    calc_area_tb.Text = bad_input;
                    flag = false;
                }
                // One decimal place; when parsing failed, area_double is still 0 and this gives
                // zero, but flag is already false.
                area_str = String.Format("{0:0.0}", area_double);

                // Only the year of the build date is sent; the start date goes as two-digit day,
                // two-digit month and four-digit year, separated by dots.
                String year_str = calc_buildYear_dp.Date.ToString("yyyy");
                String start_str = calc_insuranceStartDate_dp.Date.ToString("dd.MM.yyyy");

                // Combo box positions map to the fixed type names; any later item falls back to
                // its own SelectedValue text.
                switch (calc_houseType_cb.SelectedIndex)
                {
                    case 0: type_str = "HOUSE"; break;
                    case 1: type_str = "APARTMENT"; break;
                    case 2: type_str = "ROWHOUSE"; break;
                    case 3: type_str = "PAIRHOUSE"; break;
                    case 4: type_str = "SUMMERHOUSE"; break;
                    case 5: type_str = "SAUNA"; break;
                    default: type_str = calc_houseType_cb.SelectedValue.ToString(); break;
                }

                switch (calc_billingPeriod_cb.SelectedIndex)
                {
                    case 0: period_str = "MONTH"; break;
                    case 1: period_str = "QUARTER"; break;
                    case 2: period_str = "YEAR"; break;
                    default: period_str = calc_billingPeriod_cb.SelectedValue.ToString(); break;
                }

                switch (calc_currency_cb.SelectedIndex)
                {
                    case 0: currency_str = "EUR"; break;
                    case 1: currency_str = "USD"; break;
                    default: currency_str = calc_currency_cb.SelectedValue.ToString(); break;
                }

                // if no parse -> change inputs to error state

                if (String.IsNullOrEmpty(postal_str) || postal == 0)
                {
                    // A parsed value of 0, as from "0" or "000", is rejected the same as empty
                    // text.
                    flag = false;
                    calc_postalCode_tb.Text = bad_input;
                }
                if (String.IsNullOrEmpty(address_str))
                {
                    flag = false;
                    calc_address_tb.Text = bad_input;
                }
                if (String.IsNullOrEmpty(area_str))
                {
                    flag = false;
                }
                // if parsing is succeed -> save data, go to new section
                if (flag)
                {
                    // Data must be saved before calculateInsurance is called; then the view moves
                    // one width right to the second panel.
                    com.saveData(postal_str, address_str, area_str, year_str, start_str, type_str, period_str, currency_str);
                    com.calculateInsurance();
                    calc_scrollviewer.ChangeView(Window.Current.Bounds.Width, 0, 1);
                }
        }

        private void calc_orderConfirm_btn_Click(object sender, RoutedEventArgs e)
        {
            Boolean flag = true;
            String name_str = calc_name_tb.Text;
            String surname_str = calc_surName_tb.Text;
            // Name values are read before the checks, so the "Bad input" marker written below is
            // never what gets sent.
            String valid_str = calc_validTo_dp.Date.ToString("dd.MM.yyyy");

            if (String.IsNullOrEmpty(calc_name_tb.Text))
            {
                flag = false;
                calc_name_tb.Text = bad_input;
            }
            if (String.IsNullOrEmpty(calc_surName_tb.Text))
            {
                flag = false;
                calc_surName_tb.Text = bad_input;
            }

            if (flag)
            {
                com.orderInsurance(name_str, surname_str, valid_str);
                // Delete is offered only after an order request has been sent.
                calc_delete_btn.Visibility = Windows.UI.Xaml.Visibility.Visible;
            }
        }


        private void calc_order_btn_Click(object sender, RoutedEventArgs e)
        {
            calc_orderConfirm_btn.Visibility = Windows.UI.Xaml.Visibility.Visible;
            // Shows the confirm button and scrolls two widths right to the ordering panel.
            calc_scrollviewer.ChangeView(Window.Current.Bounds.Width*2, 0, 1);
        }

        private void calc_textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the box's starting text on its first focus; unsubscribing keeps later focus
            // events from wiping typed input.
            TextBox box = (TextBox)sender;
            box.Text = string.Empty;
            box.GotFocus -= calc_textBox_GotFocus;
        }

        private void calc_delete_btn_Click(object sender, RoutedEventArgs e)
        {
            com.deleteInsurance();
        }

        private void calc_postalCode_tb_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            // The virtual key code is cast straight to a char. Keys whose codes fall between '0'
            // and '9' are let through, and so are the number pad's digits, backspace, delete and
            // the arrow keys; all other keys are blocked.
            char key = Convert.ToChar(e.Key);

            // Digit keys have codes equal to '0' through '9', but number pad digits do not, so
            // they need their own range; Left to Down covers all four arrows.
            if ((key < '0' || key > '9') && (e.Key < VirtualKey.NumberPad0 || e.Key > VirtualKey.NumberPad9)
                && (e.Key < VirtualKey.Left || e.Key > VirtualKey.Down) && e.Key != VirtualKey.Back && e.Key != VirtualKey.Delete)
            {
                // Marking the event handled stops the key from being inserted into the box.
                e.Handled = true;
            }
        }

        private void MainPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            windowWidth = Window.Current.Bounds.Width;
            windowHeight = Window.Current.Bounds.Height - 140;

            // Each grid is set to one window width so that the width-multiple scroll offsets used
            // elsewhere land on a panel's edge.
            calc_grid_1.Width = windowWidth;
            calc_grid_2.Width = windowWidth;
            calc_grid_3.Width = windowWidth;

            calc_grid_1.Height = windowHeight;
            calc_grid_2.Height = windowHeight;
            calc_grid_3.Height = windowHeight;


        }
    }
}
