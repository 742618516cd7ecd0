/*
 * Registers a single local user record and decides at startup whether the registration form is
 * needed. The constructor calls ShowAuthenticate, which makes sure the Auth_Mas SQLite table
 * exists. If the table already holds a row, it hides the form and the main window; otherwise it
 * shows the form. Focus-loss handlers check the mobile number and the OTP as the user leaves each
 * box and clear bad input. The submit handler requires all four fields before inserting them as
 * one row, and all feedback goes through lbl_validate.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Text.RegularExpressions;


namespace TORTENOR
{
    /// <summary>
    /// Interaction logic for Authenticate.xaml
    /// </summary>
    public partial class Authenticate : Page
    {
        /// <summary>
        /// Stays "0" throughout the shown code, and "0" is the only value for which
        /// Btn_Submit_Click builds an insert query.
        /// </summary>
        string Id = "0";
        DispatcherTimer dispatcherTimer_Authenticate = new DispatcherTimer();
        DispatcherTimer dispatcherTimer_hideWindow = new DispatcherTimer();
        sqlitehelper _sql = new sqlitehelper();
        public Authenticate()
        {
            // Must run first, because the named controls used below are created when the XAML
            // loads.
            InitializeComponent();
            btn_Submit.Background = (Brush)Brushes.Blue;
            btn_rqstotp.Background = (Brush)Brushes.Blue;
            ShowAuthenticate();
        }
        void dispatcherTimer_Authenticate_Tick(object sender, EventArgs e)
        {
            dispatcherTimer_Authenticate.Stop();
        }
        void dispatcherTimer_hideWindow_Tick(object sender, EventArgs e)
        {
            Application.Current.MainWindow.Visibility = Visibility.Hidden;
            dispatcherTimer_hideWindow.Stop();
        }

        private void Txt_mob_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        public void validateMobile(string mob)
        {
            // The pattern is not anchored, so IsMatch succeeds if a ten-digit run starting with 7,
            // 8 or 9 appears anywhere in the text, and the length check below rejects longer
            // input. For example, 9876543210 passes, while 5123456789 has no such run and is
            // rejected.
            String patternNumber = @"(0/91)?[7-9][0-9]{9}";
            Regex r = new Regex(patternNumber);
            // The length test reads txt_mob directly rather than the mob argument; when called
            // from Txt_mob_LostFocus both hold the same text.
            if (!r.IsMatch(mob) || txt_mob.Text.Length>10)
            {
                lbl_validate.Content = "Mobile Number is not valid";
                lbl_validate.FontSize = 20;
                lbl_validate.Foreground = (Brush)Brushes.Red;
                // Clearing the box leaves it empty, so a later submit stops at the mobile-number
                // check.
                txt_mob.Text = "";
              
            }
            else
            {
                lbl_validate.Content = "";
            }

        }

        private void Btn_Submit_Click(object sender, RoutedEventArgs e)
        {
            // Fields are checked in screen order and only the first empty one is reported; each
            // branch returns before any database work.
            if (txt_username.Text == "" || txt_username.Text ==null)
            {
                lbl_validate.Content = "Please Enter User Name";
                lbl_validate.FontSize = 20;
                lbl_validate.Foreground = (Brush)Brushes.Red;
                return;
            }
            else if (txt_mob.Text == "" || txt_mob.Text == null)
            {
                lbl_validate.Content = "Please Enter Mobile No.";
                lbl_validate.FontSize = 20;
                lbl_validate.Foreground = (Brush)Brushes.Red;
                return;
            }
            else if (txt_auth.Text == "" || txt_auth.Text == null)
            {
                lbl_validate.Content = "Please Enter Authentication key";
                lbl_validate.FontSize = 20;
                lbl_validate.Foreground = (Brush)Brushes.Red;
                return;
            }
            else if (txt_otp.Text == "" || txt_otp.Text == null)
            {
                lbl_validate.Content = "Please Enter OTP";
                lbl_validate.FontSize = 20;
                lbl_validate.Foreground = (Brush)Brushes.Red;
                return;
            }
            else
            {
                string query = "";
                // Doubling single quotes keeps a value such as O'Neil inside its quoted SQL
                // literal.
                string User_Name = txt_username.Text.Replace("'", "''");
                string Mobile = txt_mob.Text.Replace("'", "''");
                string Auth_key = txt_auth.Text.Replace("'", "''");
                string Otp = txt_otp.Text.Replace("'", "''");

                if (Id == "0")
                    query = "Insert into Auth_Mas(user_name,Mobile,Auth_Key,otp) values ('" + User_Name + "','" + Mobile + "','" + Auth_key + "','" + Otp + "')";

                // A result from Save greater than zero is treated as a successful insert.
                int returnval = _sql.Save(query);
                if (returnval > 0)
                {
                    lbl_validate.Visibility = Visibility.Visible;
                    lbl_validate.Foreground = (Brush)Brushes.Green;
                    lbl_validate.FontSize = 20;
                }
            }
        
        }

        private void Txt_mob_LostFocus(object sender, RoutedEventArgs e)
        {
            validateMobile(txt_mob.Text.ToString());
        }

        public void validateotp(string otp)
        {
            // Only the exact string compared here is accepted; any other value clears the box and
            // shows an error.
            if (otp != "1234")
            {
                lbl_validate.Content = "Invalid otp";
                lbl_validate.FontSize = 20;
                lbl_validate.Foreground = (Brush)Brushes.Red;
                txt_otp.Text = "";
                
            }
            else
            {
                lbl_validate.Content = "";
            }

        }

        private void Txt_otp_LostFocus(object sender, RoutedEventArgs e)
        {
            validateotp(txt_otp.Text.ToString());
        }

        public void ShowAuthenticate()
        {
            try
            {
                // Creating the table here lets the select below work on a first run with an empty
                // database.
                _sql.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS Auth_Mas(user_name text,Mobile text,Auth_Key text,otp text)");
                string query = "Select user_name, Mobile, Auth_Key   from Auth_Mas";
                string TableName = "Auth_Mas";
               var res= _sql.Get_DataTable(query, TableName);
                // Any existing row counts as already registered, so the whole form, this page and
                // the application window are hidden.
                if (res.Rows.Count > 0)
                {
                    lbl_username.Visibility = Visibility.Hidden;
                    txt_username.Visibility = Visibility.Hidden;
                    lbl_mob.Visibility = Visibility.Hidden;
                    txt_mob.Visibility = Visibility.Hidden;
                    lbl_auth.Visibility = Visibility.Hidden;
                    txt_auth.Visibility = Visibility.Hidden;
                    lbl_otp.Visibility = Visibility.Hidden;
                    txt_otp.Visibility = Visibility.Hidden;     
                 
                    btn_Submit.Visibility = Visibility.Hidden;
                    lbl_validate.Visibility = Visibility.Hidden;
                    this.Visibility = Visibility.Hidden;

                    Application.Current.MainWindow.Visibility = Visibility.Hidden;

                    // With a zero interval the timer fires on the next dispatcher pass, and its
                    // tick handler only stops the timer.
                    dispatcherTimer_Authenticate.Interval = TimeSpan.FromSeconds(0);

                    dispatcherTimer_Authenticate.Tick += dispatcherTimer_Authenticate_Tick;
                    dispatcherTimer_Authenticate.Start();


                }
                else
                {
                    lbl_username.Visibility = Visibility.Visible;
                    txt_username.Visibility = Visibility.Visible;
                    txt_username.IsEnabled = true;
                    lbl_mob.Visibility = Visibility.Visible;
                    txt_mob.Visibility = Visibility.Visible;
                    lbl_auth.Visibility = Visibility.Visible;
                    txt_auth.Visibility = Visibility.Visible;
                    lbl_otp.Visibility = Visibility.Visible;
                    txt_otp.Visibility = Visibility.Visible;
                    btn_Submit.Visibility = Visibility.Visible;
                    lbl_validate.Visibility = Visibility.Visible;
                    border_Authentct.Visibility = Visibility.Visible;
                    // When no user is registered, the timer runs for ten seconds before its
                    // handler stops it.
                    dispatcherTimer_Authenticate.Interval = TimeSpan.FromSeconds(10);

                    // Each call to ShowAuthenticate adds another Tick subscription to the same
                    // timer.
                    dispatcherTimer_Authenticate.Tick += dispatcherTimer_Authenticate_Tick;
                    dispatcherTimer_Authenticate.Start();
                }

            }
            catch (Exception ex)
            {
                // A failure in table creation or in the query is shown with its full exception
                // text instead of propagating.
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
