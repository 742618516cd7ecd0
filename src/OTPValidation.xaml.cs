/*
 * Checks a one-time password (OTP) that arrives in the page's navigation query string, then
 * fetches the user's details and opens the import page. When the page loads, it copies userid,
 * txt_in, auth_key and OTP from its source URI into Application.Current.Properties. The validate
 * button compares the typed OTP with that stored value. On a match it posts a serialized UserDet
 * to the GetUserDet endpoint on a BackgroundWorker and parses the JSON reply into locals shared by
 * closures. The completion handler then navigates to ImportinData.xaml with those values in its
 * query string.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Newtonsoft.Json;
using System.Windows.Threading;
using System.Net.Http;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Web;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
namespace TORTENOR
{
    /// <summary>
    /// Interaction logic for OTPValidation.xaml
    /// </summary>
    public partial class OTPValidation : System.Windows.Controls.Page
    {
        sqlitehelper _sql = new sqlitehelper();
        String websiteurl = "";
        string userid = "";
        string app_type = "";
        string txt_in = "";
        string auth_key = "";
        string OTP = "";

        static Object _regex;
        public IDictionary<string, string> QueryString { get; private set; }
        public OTPValidation()
        {
            InitializeComponent();
            // These settings are process-wide, so the WebClient request in USerDet_api uses TLS
            // 1.2.
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            // Base address that USerDet_api joins with "api/GetUserDet/", so it is expected to end
            // with a slash.
            websiteurl = _sql.getUrl();

            txt_otp.Focus();

            // NavigationService is not available while the constructor runs, so the query string
            // is read once the page has loaded.
            Loaded += OTPValidation_Loaded;
        }

        private void btnValidate_Click(object sender, RoutedEventArgs e)
        {
            // app_type is fixed at 2 for this request. The other fields come from the Properties
            // that OTPValidation_Loaded stored.
            var apidata = new UserDet();
            apidata.app_type = 2;
            // Int32.Parse throws FormatException for a non-numeric userid. If the key was stored
            // as null, the ToString call throws first.
            var userid = Int32.Parse(Application.Current.Properties["userid"].ToString());
            apidata.userid = Convert.ToInt32(userid);

            var txtIn = Application.Current.Properties["txt_in"].ToString();
            apidata.txt_in = txtIn;

            string userentered_otp = txt_otp.Text.ToString();
            apidata.OTP = txt_otp.Text.ToString();

            var auth_key = Application.Current.Properties["auth_key"].ToString();
            apidata.auth_key = auth_key.ToString();


            var otp = Application.Current.Properties["otp"].ToString();
            // An empty box shows a prompt and sends no request.
            if (userentered_otp != "" && userentered_otp != null)
            {
                // The comparison is exact and ordinal, so "0123" and "123" do not match.
                if (otp != userentered_otp)
                {
                    lblResponse.Content = "Un-Authorized User";
                    txt_otp.Focus();
                    lblResponse.Foreground = System.Windows.Media.Brushes.Red;
                }
                else if (userentered_otp == otp)
                {
                    var json2 = JsonConvert.SerializeObject(apidata);
                    // The request starts only after a local OTP match.
                    USerDet_api(json2);
                }
            }
            else
            {
                lblResponse.Content = "Please Enter the OTP";
                lblResponse.Foreground = System.Windows.Media.Brushes.Red;
            }
        }

        private void OTPValidation_Loaded(object sender, RoutedEventArgs e)
        {
            var cursource = NavigationService.CurrentSource;
            var urlString = cursource.ToString();
            // The source must contain '?'. Otherwise IndexOf returns -1 and Substring throws. For
            // "/OTPValidation.xaml?userid=5&OTP=1234", res becomes "?userid=5&OTP=1234".
            var res = urlString.ToString().Substring(urlString.ToString().IndexOf('?'));
            var queryStr = HttpUtility.ParseQueryString(res);
            // A missing key yields null, and that null is stored as the property value.
            var userid = queryStr["userid"];
            Application.Current.Properties["userid"] = userid;
            var app_type = queryStr["app_type"];
            var txt_in = queryStr["txt_in"];
            Application.Current.Properties["txt_in"] = txt_in;
            var auth_key = queryStr["auth_key"];
            Application.Current.Properties["auth_key"] = auth_key;
            var otp = queryStr["OTP"];
            Application.Current.Properties["otp"] = otp;
        }

        /// <summary>
        /// Posts the JSON and copies the reply's fields into locals. Those locals are captured by
        /// both worker closures: DoWork writes them on a pool thread, and RunWorkerCompleted reads
        /// them after the work has finished.
        /// </summary>
        public void USerDet_api(string json)
        {
            var res = "";
            int user_id = 0;
            string user_authkey = "";
            int user_type = 0;
            string user_otp = "";
            string user_name = "";
            string user_jaldelix_no = "";
            string user_add = "";
            string user_city = "";
            string user_pin = "";
            string user_state = "";
            string user_country = "";
            string user_image = "";
            string user_email = "";
            string user_mobile = "";
            string user_sub = "";
            int status = 0;
            try
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (o, ea) =>
                {

                    // BusyBar belongs to the UI thread, so the update is marshalled through the
                    // Dispatcher.
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        BusyBar.BusyContent = String.Format("Processing...");
                    }));

                    using (WebClient wb = new WebClient())
                    {
                        wb.Proxy = null;
                        var url = websiteurl + "api/GetUserDet/";
                        try
                        {
                            // UploadString sends the JSON string as the body of a POST request.
                            res = wb.UploadString(url, json);
                        }
                        catch (Exception webex)
                        {
                            // Only this exact message text shows the Wi-Fi prompt. Any other
                            // failure shows "Invalid Connection".
                            if (webex.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                            {
                                MessageBox.Show("Please Connect to Wifi.");
                                // Returning leaves every local at its default, so user_id stays 0
                                // and the completion handler does not navigate.
                                return;
                            }
                            MessageBox.Show("Invalid Connection");
                            return;
                        }
                    }
                    var serializer = new JavaScriptSerializer();
                    // A JSON object becomes a Dictionary<string, object>, so each item is a
                    // key/value pair. Keys that are not listed below are ignored.
                    dynamic array = serializer.Deserialize<Object>(res);
                    foreach (var item in array)
                    {
                        if (item.Key == "user_id")
                        {
                            // Convert.ToInt32 accepts both numbers and numeric strings, for
                            // example 42 or "42".
                            user_id = Convert.ToInt32(item.Value);
                        }
                        if (item.Key == "user_type")
                        {
                            user_type = Convert.ToInt32(item.Value);
                        }
                        if (item.Key == "user_authkey")
                        {
                            // Assigning through dynamic expects a string value. Any other type
                            // throws at runtime, which reaches RunWorkerCompleted as ea.Error.
                            user_authkey = item.Value;
                        }
                        if (item.Key == "user_otp")
                        {
                            user_otp = item.Value;
                        }
                        if (item.Key == "user_name")
                        {
                            user_name = item.Value;
                        }
                        if (item.Key == "user_jaldelix_no")
                        {
                            user_jaldelix_no = item.Value;
                        }
                        if (item.Key == "user_add")
                        {
                            user_add = item.Value;
                        }
                        if (item.Key == "user_city")
                        {
                            user_city = item.Value;
                        }
                        if (item.Key == "user_pin")
                        {
                            user_pin = item.Value;
                        }
                        if (item.Key == "user_state")
                        {
                            user_state = item.Value;
                        }
                        if (item.Key == "user_country")
                        {
                            user_country = item.Value;
                        }
                        if (item.Key == "user_image")
                        {
                            user_image = item.Value;
                        }
                        if (item.Key == "user_email")
                        {
                            user_email = item.Value;
                        }
                        if (item.Key == "user_mobile")
                        {
                            user_mobile = item.Value;
                        }
                        if (item.Key == "user_sub")
                        {
                            user_sub = item.Value;
                        }
                        if (item.Key == "status")
                        {
                            status = Convert.ToInt32(item.Value);
                        }
                    }
                };
                worker.RunWorkerCompleted += (o, ea) =>
                {
                    // Runs on the thread that called RunWorkerAsync. The busy indicator is cleared
                    // first, whatever the outcome.
                    BusyBar.IsBusy = false;
                    if (ea.Error != null)
                    {
                        MessageBox.Show("A handled exception just occurred: " + ea.Error.Message);
                    }
                    // Navigation needs both a non-zero user_id and a non-empty auth key, so a
                    // failed or partial reply keeps the page open.
                    if (user_id != 0 && user_authkey != null && user_authkey != "")
                    {
                        // Free-text fields are URL-encoded, so "New Delhi" becomes "New+Delhi" and
                        // ImportinData.xaml can read the values back from its query string.
                        this.NavigationService.Navigate(new Uri("/ImportinData.xaml?userid=" + user_id + "&user_type=" + user_type + "&otp=" + user_otp + "&auth_key=" + user_authkey + "&user_name=" + HttpUtility.UrlEncode(user_name) + "&user_jaldelix_no=" + HttpUtility.UrlEncode(user_jaldelix_no) + "&user_add=" + HttpUtility.UrlEncode(user_add) + "&user_city=" + HttpUtility.UrlEncode(user_city) + "&user_pin=" + HttpUtility.UrlEncode(user_pin) + "&user_state=" + HttpUtility.UrlEncode(user_state) + "&user_country=" + HttpUtility.UrlEncode(user_country) + "&user_email=" + HttpUtility.UrlEncode(user_email) + "&user_mobile=" + user_mobile + "&user_sub=" + HttpUtility.UrlEncode(user_sub), UriKind.Relative));
                        // Hides this page once navigation to the import page has been requested.
                        this.Visibility = Visibility.Hidden;
                    }
                };
                // The indicator is shown before the worker starts, and RunWorkerCompleted hides it
                // again.
                BusyBar.IsBusy = true;
                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                // Only exceptions thrown while setting up the worker land here. Exceptions inside
                // DoWork arrive as ea.Error.
                MessageBox.Show("A handled exception just occurred: " + ex.Message);
            }
        }
        private void txt_otp_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled blocks the typed text, so only digits reach the box.
            e.Handled = !IsTextAllowed(e.Text);
        }
        private static bool IsTextAllowed(string text)
        {
            // Matches any run of non-digit characters. For example, "7" is allowed, "7a" is
            // rejected, and an empty string is allowed.
            var regex = new Regex("[^0-9]+");
            return !regex.IsMatch(text);
        }
        private void btn_mainwin_close_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application, not just this page.
            Application.Current.Shutdown();
        }
    }
}
