/*
 * Validates a CD key entered on a WPF page against a remote auth service, then sends the user to
 * the next page. The submit handler builds a user object holding the key, a fresh four-digit OTP
 * and a five-character auth key, serializes it and passes it to USerAuth_api. USerAuth_api posts
 * it on a BackgroundWorker and reads Code and Userid from the reply. When the worker finishes,
 * checking_ExstUser looks up the returned id in a local SQLite Profile table, creating that table
 * first if TableExists reports it missing. The reply code and whether a profile row was found
 * decide the navigation, and the user id moves between pages through
 * Application.Current.Properties and query strings.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace TORTENOR
{
    public partial class cd_key_validation : Page
    {
        /// <summary>
        /// Shared by checking_ExstUser and TableExists; each opens it only when closed and closes
        /// it again before returning, so it sits closed between calls.
        /// </summary>
        public SQLiteConnection constring = new SQLiteConnection("Data Source=Formulary.dll");
        sqlitehelper _sql = new sqlitehelper();
        /// <summary>
        /// Set in the constructor; the endpoint path is appended with no separator, so the stored
        /// value must end with a slash for the path to join.
        /// </summary>
        string websiteurl = "";
        public cd_key_validation()
        {
            InitializeComponent();
            // These are process-wide settings applied before any request: TLS 1.2 for HTTPS and
            // the Expect: 100-continue handshake on POSTs.
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            websiteurl = _sql.getUrl();
            // Loaded fires after navigation, when NavigationService.CurrentSource holds the query
            // string the handler parses.
            this.Loaded += new RoutedEventHandler(cd_key_validation_Loaded);
        }
        private void btn_mainwin_close_Click(object sender, RoutedEventArgs e)
        {
            // Closing this page ends the whole application, not just the page.
            System.Windows.Application.Current.Shutdown();
        }
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            int userid = int.Parse(System.Windows.Application.Current.Properties["userid"].ToString());
            // Fresh codes are made on every submit; USerAuth_api reads them back out of the JSON
            // so it can forward them to the OTP page.
            string otp = gen_otp(4);
            string auth = gen_Authkey(5);
            UserAuth user = new UserAuth();
            string json = "";
            // The same app type, 2, is hard-coded in USerAuth_api, which puts it into the URLs it
            // navigates to.
            user.app_type = 2;
            user.txt_in = txt_cd_key.Text.ToString().Trim();
            user.txt_pass = "";
            user.auth_key = auth;
            user.OTP = otp;
            // Trim runs before this check, so a key made only of spaces counts as empty.
            if (user.txt_in != null && user.txt_in != "")
            {
                string cdkey = user.txt_in;
                lblResponse.Content = "";
                // Keys of one to three characters are rejected here without a request; "AB1" shows
                // Invalid Credentials, while "AB12" is sent.
                if (cdkey.Length > 3)
                {
                    json = Newtonsoft.Json.JsonConvert.SerializeObject(user);  //passing user object by serializing it as json obj
                    USerAuth_api(json);
                }
                else
                {
                    lblResponse.Content = "Invalid Credentials";
                    lblResponse.Foreground = Brushes.Red;
                }
            }
            else
            {
                lblResponse.Content = "Please Enter CD KEY";
                lblResponse.Foreground = Brushes.Red;
            }
        }
        /// <summary>
        /// Both worker lambdas capture the locals below: DoWork fills them on a pool thread and
        /// RunWorkerCompleted reads them afterwards, so they must be set before DoWork returns.
        /// </summary>
        public void USerAuth_api(string json)
        {
            int userid = 0;
            DataTable dt = new DataTable();
            int app_type = 2;
            string auth = "";
            string otp = "";
            int code = 0;
            string res = "";            
            try
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (o, ea) =>
                {
                    // Invoke moves the label change onto the UI thread, since DoWork runs off it.
                    Dispatcher.Invoke((Delegate)(new Action(() => {                        
                        BusyBar.BusyContent = String.Format("Processing...");
                    })));
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    // The request JSON is parsed back into key/value pairs so auth_key and OTP can
                    // be picked out; every other key is skipped.
                    dynamic _list = (js.Deserialize<dynamic>(json));
                    foreach (dynamic _data in _list)
                    {
                        if (_data.Key == "auth_key")
                        {
                            auth = _data.Value;
                        }
                        if (_data.Key == "OTP")
                        {
                            otp = _data.Value;
                        }
                    }

                    //HTTP POST
                    var webAddr = websiteurl+"api/GetUSerAuth/";                   
                    using (var httpClient = new WebClient())
                    {
                        httpClient.Headers["Content-type"] = "application/json";
                        httpClient.Encoding = Encoding.UTF8;                        
                        try
                        {
                            // UploadString sends json as the POST body and returns the response
                            // text; an HTTP error status also throws, and the catch below reports
                            // it as Invalid Connection.
                            res = httpClient.UploadString(webAddr, json);
                        }
                        catch (Exception ce)
                        {
                            // This exact message text asks for Wi-Fi. Any other exception is
                            // reported as a connection failure.
                            if (ce.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                            {
                                MessageBox.Show("Please Connect to Wifi.");
                                return;
                            }
                            MessageBox.Show("Invalid Connection");
                            // Returning leaves code and userid at 0, so once the worker completes
                            // no navigation branch matches and only the busy bar is hidden.
                            return;
                        }
                    }

                    JavaScriptSerializer js1 = new JavaScriptSerializer();
                    // Only Code and Userid are kept from the reply; Userid also replaces the id
                    // stored in application properties.
                    dynamic _list1 = (js1.Deserialize<dynamic>(res));
                    foreach (dynamic _data1 in _list1)
                    {
                        if (_data1.Key == "status")
                        {
                            int CID = Convert.ToInt32(_data1.Value);
                        }
                        if (_data1.Key == "Code")
                        {
                            code = Convert.ToInt32(_data1.Value);
                        }
                        if (_data1.Key == "Userid")
                        {
                            userid = Convert.ToInt32(_data1.Value);
                            Application.Current.Properties["userid"] = userid;
                        }
                        if (_data1.Key == "RespMessage")
                        {
                            String RespMessage = _data1.Value;
                        }
                    }
                };

                bw.RunWorkerCompleted += (o, ea) =>
                {
                    // This handler runs back on the UI thread after DoWork ends, whether it
                    // finished normally or threw; a thrown exception arrives in ea.Error.
                    BusyBar.IsBusy = false;
                    if (ea.Error != null)
                    {
                        MessageBox.Show(ea.Error.Message);
                    }
                    // The local lookup runs for every reply, including failed ones where userid is
                    // still 0.
                    dt = checking_ExstUser(userid);
                    // For 200 or 300, a local profile row leads to ImportinData carrying the
                    // stored profile. With no row the user goes to OTPValidation carrying the key
                    // and the generated auth key and OTP.
                    if (code == 200 || code == 300)
                    {
                        if (dt.Rows.Count > 0)
                        {
                            // The profile's text columns are URL-encoded into the query string.
                            NavigationService.Navigate(new Uri("/ImportinData.xaml?userid=" + userid + "&user_type=" + dt.Rows[0]["user_type"] + "&otp=" + dt.Rows[0]["user_otp"] + "&auth_key=" + dt.Rows[0]["user_authkey"] + "&user_name=" + HttpUtility.UrlEncode(dt.Rows[0]["user_name"].ToString()) + "&user_jaldelix_no=" + HttpUtility.UrlEncode(dt.Rows[0]["user_jaldelix_no"].ToString()) + "&user_add=" + HttpUtility.UrlEncode(dt.Rows[0]["user_add"].ToString()) + "&user_city=" + HttpUtility.UrlEncode(dt.Rows[0]["user_city"].ToString()) + "&user_pin=" + HttpUtility.UrlEncode(dt.Rows[0]["user_pin"].ToString()) + "&user_state=" + HttpUtility.UrlEncode(dt.Rows[0]["user_state"].ToString()) + "&user_country=" + HttpUtility.UrlEncode(dt.Rows[0]["user_country"].ToString()) + "&user_email=" + HttpUtility.UrlEncode(dt.Rows[0]["user_email"].ToString()) + "&user_mobile=" + dt.Rows[0]["user_mobile"] + "&user_sub=" + HttpUtility.UrlEncode(dt.Rows[0]["user_sub"].ToString()), UriKind.Relative));
                        }
                        else
                        {
                            NavigationService.Navigate(new Uri("/OTPValidation.xaml?userid=" + userid + "&app_type=" + app_type + "&txt_in=" + HttpUtility.UrlEncode(txt_cd_key.Text.ToString()) + "&auth_key=" + auth + "&OTP=" + otp, UriKind.Relative));
                        }
                    }
                    else if (code == 400)
                    {
                        // Code 400 reloads this same page with the id and app type in the query
                        // string.
                        NavigationService.Navigate(new Uri("/cd_key_validation.xaml?userid=" + userid + "&app_type=" + app_type, UriKind.Relative));
                    }
                    else if (code == 100 && userid == 0)
                    {                        
                        // Only code 100 with no returned id shows this message; any other
                        // unmatched code changes nothing on screen beyond hiding the busy bar.
                        lblResponse.Content = "The Credentials Entered are Invalid";
                        lblResponse.Foreground = Brushes.Red;
                    }
                };

                // Shown before the worker starts and hidden in RunWorkerCompleted.
                BusyBar.IsBusy = true;                

                bw.RunWorkerAsync();
            }
            catch (Exception ce)
            {
                // This catch sees only exceptions raised while wiring up or starting the worker,
                // because errors thrown inside DoWork go to ea.Error instead; any other message is
                // ignored here.
                if (ce.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                {
                    MessageBox.Show("Please Connect to Wifi.");
                    return;
                }
            }            
        }
        private void cd_key_validation_Loaded(object sender, RoutedEventArgs e)
        {
            string uri = NavigationService.CurrentSource.ToString();
            // The query is taken from the first '?' onward, and ParseQueryString drops that
            // leading '?' before splitting the pairs.
            var queryDictionary = HttpUtility.ParseQueryString(uri.ToString().Substring(uri.IndexOf('?')));
            string userid = queryDictionary["userid"];
            // The id is stored as query text here, and btnSubmit_Click later parses it back to an
            // int.
            Application.Current.Properties["userid"] = userid;
            string apptype = queryDictionary["app_type"];
        }
        /// <summary>
        /// One static generator feeds both code builders through NextIndex.
        /// </summary>
        private static RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();
        private static int NextIndex(int max)
        {
            byte[] bytes = new byte[4];
            random.GetBytes(bytes);
            // Four random bytes are read as an unsigned 32-bit value and reduced by remainder into
            // 0..max-1; for max 10, the value 4000000007 gives 7.
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)max);
        }
        public static string gen_otp(int length)
        {
            const string chars = "0123456789";
            // Each position draws a digit independently, so gen_otp(4) can return values such as
            // "0937", with leading zeros and repeats.
            return new string(Enumerable.Repeat(chars, length)
              .Select(s => s[NextIndex(s.Length)]).ToArray());
        }
        public static string gen_Authkey(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            // Each position has 36 possible characters, so a five-character key has 36^5 =
            // 60,466,176 possible values.
            return new string(Enumerable.Repeat(chars, length)
              .Select(s => s[NextIndex(s.Length)]).ToArray());
        }
        public DataTable checking_ExstUser(int userid)
        {
            // The local database is a SQLite file in the working directory, created empty when
            // absent.
            if (!File.Exists("./Formulary.dll"))
            {
                SQLiteConnection.CreateFile("Formulary.dll");
            }
            string createsql = "";
            // TableExists returns true when no Profile table is found, so the create statement is
            // set only in that case.
            if (TableExists("Profile", constring))
            {
                // user_id is the primary key, so the lookup below returns at most one row.
                createsql = "create table Profile (user_id INTEGER NOT NULL PRIMARY KEY  UNIQUE, user_type INTEGER NOT NULL DEFAULT 0, user_authkey  TEXT NOT NULL DEFAULT 0 , user_otp NUMERIC NOT NULL, user_name TEXT NOT NULL , user_jaldelix_no TEXT NOT NULL , user_add TEXT NOT NULL , user_city TEXT NOT NULL, user_pin TEXT NOT NULL , user_state TEXT NOT NULL, user_country  TEXT NOT NULL, user_image  TEXT NOT NULL, user_email  TEXT NOT NULL , user_mobile NUMERIC NOT NULL , user_sub TEXT NOT NULL )";
            }
            SQLiteCommand createCommand = new SQLiteCommand(createsql, constring);
            if (constring.State == ConnectionState.Closed)
            {
                constring.Open();
            }
            createCommand.ExecuteNonQuery();
            //check whether the table exists in DB
            createCommand.CommandText = "SELECT COUNT(*) AS QtRecords FROM sqlite_master WHERE type = 'table' AND name = 'Profile'";
            // Counts tables named Profile; if none is found, the method returns an empty table,
            // and the caller treats that as a user with no local profile.
            int result = Convert.ToInt32(createCommand.ExecuteScalar());
            if (constring.State == ConnectionState.Open)
            {
                constring.Close();
            }
            DataTable dt = new DataTable();
            if (result > 0)
            {
                // Reads through the helper rather than constring, with the integer id appended to
                // the query text.
                dt = _sql.Get_DataTable("Select * from Profile where user_id=" + userid + "" + "", "Profile");
            }
            return dt;
        } //checking for new user

        /// <summary>
        /// Counts sqlite_master entries matching the parameterized name. It returns false when the
        /// table is found and true when it is not, opening the connection if needed and closing it
        /// on both paths.
        /// </summary>
        public bool TableExists(string tableName, SQLiteConnection connection)
        {
            using (var command = new SQLiteCommand())
            {
                command.CommandType = CommandType.Text;
                command.Connection = connection;
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                command.CommandText = "SELECT COUNT(*) AS QtRecords FROM sqlite_master WHERE type = 'table' AND name = @tableName";
                command.Parameters.AddWithValue("@tableName", tableName);
                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                {
                    if (connection.State == ConnectionState.Open)
                    {
                        connection.Close();
                    }
                    return false;
                }
                else
                {
                    if (connection.State == ConnectionState.Open)
                    {
                        connection.Close();
                    }
                    return true;
                }
            }
        }
    }
}
