/*
 * Runs the WPF login page: the user enters a CD key, email or mobile number, and the page posts it
 * to a remote auth API. It then routes to the next page using the server's reply and any cached
 * profile in a local SQLite file. The constructor first calls GetApiURL, which fetches the API
 * base address into websiteurl; the submit handler depends on that value. USerAuth_api does the
 * network call on a BackgroundWorker and shares captured locals with its completion handler. That
 * handler consults the local Profile table through checking_ExstUser before it navigates. Every
 * database helper opens the shared constring connection only if it is closed and closes it again
 * afterwards.
 */
namespace TORTENOR {
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Data;
    using System.Data.Common;
    using System.Net;
    using HtmlAgilityPack;
    using Newtonsoft.Json;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Web.UI;
    using System.Windows.Threading;
    using System.Data.SQLite;
    using System.Web.Script.Serialization;
    using System.IO;
    using System.Web;
    using System.Text.RegularExpressions;
    using System.Linq;
    using System.Security.Cryptography;
    using Xceed.Wpf.Toolkit;
   
    /// <summary>
    /// Interaction logic for UserLogin.xaml
    /// </summary>
    public partial class UserLogin : System.Windows.Controls.Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        int _workerState;

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the new value equals the old one,
        /// so bound listeners see each write.
        /// </summary>
        public int WorkerState
        {
            get { return _workerState; }
            set
            {
                _workerState = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("WorkerState"));
                }
            }
        }
        /// <summary>
        /// Shared by the table helpers and GetApiURL; each one opens it on demand and closes it
        /// again, so no method may assume it is left open.
        /// </summary>
        public SQLiteConnection constring = new SQLiteConnection("Data Source=Formulary.dll");
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        sqlitehelper _sql = new sqlitehelper();
        BackgroundWorker _bgWorker = new BackgroundWorker();
        /// <summary>
        /// Starts empty and is filled only by GetApiURL; USerAuth_api appends "api/GetUSerAuth"
        /// with no separator, so the stored value needs a trailing slash to form a valid path.
        /// </summary>
        string websiteurl = "";

        public UserLogin()
        {
            
            InitializeComponent();
            // These process-wide ServicePointManager settings must be in place before any
            // WebClient request, which is why they precede GetApiURL.
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            txt_email_mobile.Focus();
            // Runs synchronously on the UI thread while the page is built; its return code is
            // ignored, so a failed lookup leaves websiteurl empty.
            GetApiURL();
           
        }
        /// <summary>
        /// Builds a UserAuth request with a fresh 4-digit OTP and a 5-character auth key, and sends
        /// it only when the trimmed input is longer than three characters. For example, "abc" shows
        /// "Invalid Credentials", and an empty box shows the prompt message.
        /// </summary>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            string OTP = gen_otp(4);
            string auth_key = gen_Authkey(5);

            UserAuth obj = new UserAuth();
            obj.app_type = 2;
            obj.txt_in = txt_email_mobile.Text.ToString().Trim();
            // The password is always sent empty; identification rests on txt_in plus the generated
            // OTP and auth key.
            obj.txt_pass = "";
            obj.auth_key = auth_key;
            obj.OTP = OTP;

            string json = "";

            if (obj.txt_in != null && obj.txt_in != "")
            {
                string email=obj.txt_in;
                Regex mailIdRegex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$");
                bool mailValid = mailIdRegex.Match(email).Success;

                string mobile_check = obj.txt_in;
                bool mobileValid =validateMobile(mobile_check);

                // Clears any earlier message before a new attempt so a stale error does not stay
                // visible.
                lblResponse.Content = "";

                if (email.Length > 3)
                {
                     json = Newtonsoft.Json.JsonConvert.SerializeObject(obj);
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
                lblResponse.Content = "Please Enter CD KEY/ Email ID/ Mobile No.";
                lblResponse.Foreground = Brushes.Red;
            }
           
        }

        /// <summary>
        /// Draws four bytes from the cryptographic RNG and reduces the unsigned value modulo max.
        /// For example, a value of 1234567 gives 7 for max 10 and 19 for max 36. A max of zero
        /// would throw DivideByZeroException; the callers pass 10 and 36.
        /// </summary>
        private static int NextSecureIndex(int max)
        {
            byte[] buffer = new byte[4];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(buffer);
            }
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)max);
        }

        /// <summary>
        /// Picks each of length characters independently from the ten digits, so leading zeros are
        /// possible, e.g. "0482".
        /// </summary>
        public static string gen_otp(int length)
        {
            const string chars = "0123456789";
            return new string(Enumerable.Repeat(chars, length)
              .Select(s => s[NextSecureIndex(s.Length)]).ToArray());
        }

        /// <summary>
        /// Same scheme as gen_otp over 36 uppercase letters and digits; an index of 19 selects 'T'.
        /// </summary>
        public static string gen_Authkey(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return new string(Enumerable.Repeat(chars, length)
              .Select(s => s[NextSecureIndex(s.Length)]).ToArray());
        }

        public bool validateMobile(String mob)
        {
            // Accepts an optional "0" or "91" prefix, then a digit 7–9 and nine more digits.
            // "919876543210" matches, and so does "9876543210"; "6123456789" fails on its first
            // digit.
            Regex mobilepattern = new Regex(@"^(0|91)?[7-9][0-9]{9}$");
            if (!mobilepattern.IsMatch(mob))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Posts the JSON on a background thread and reads Code, Userid and RespMessage from the
        /// reply. The completion handler, back on the UI thread, then navigates. The locals
        /// declared here are captured by both lambdas, which is how the worker's results reach the
        /// completion handler.
        /// </summary>
        public void USerAuth_api(string json)
        {
            string res = "";
            DataTable dt = new DataTable();
            int userid = 0;
            int app_type = 2;
            string auth = "";
            string otp = "";
            string resp = "";
            int code = 0;

            try
            {
                // A new worker is created per call, so each submit runs independently and the
                // _bgWorker field plays no part here.
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (o, ea) =>
                {

                    // DoWork runs off the UI thread, so the busy text has to be set through the
                    // Dispatcher.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, ((Action)(() =>
                    {
                        BusyBar.BusyContent = string.Format("Processing...");
                    })));
                    

                    // JavaScriptSerializer turns a JSON object into a string-keyed dictionary, so
                    // the loop walks key/value pairs. It keeps the auth key and OTP that were
                    // sent, to pass them on to the OTP page.
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    dynamic jSonString = js.Deserialize<dynamic>(json);
                    foreach (dynamic v in jSonString)
                    {

                        if (v.Key == "auth_key")
                        { auth = v.Value; }
                        if (v.Key == "OTP")
                        { otp = v.Value; }
                    }

                    using (var client = new WebClient())
                    {
                        var urlApi = websiteurl + "api/GetUSerAuth";

                        client.Headers[HttpRequestHeader.ContentType] = "application/json";
                        client.Encoding = System.Text.Encoding.UTF8;
                        try
                        {
                            // UploadString sends a POST with the JSON body and blocks this worker
                            // thread until the reply arrives.
                            res = client.UploadString(urlApi, json);
                        }
                        catch (Exception ex)
                        {
                            if (ex.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                            {
                                System.Windows.MessageBox.Show("Please Connect to Wifi.");
                                // Returning here ends DoWork normally, so the completion handler
                                // still runs with code left at 0. No navigation branch matches
                                // that code, and the login message is not shown either.
                                return;
                            }
                            System.Windows.MessageBox.Show("Invalid Connection");
                            return;
                        }
                    }

                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    // Keys are matched by exact, case-sensitive name; any key missing from the
                    // reply leaves its local at its initial value (0 or empty).
                    dynamic jSonObject = serializer.Deserialize<dynamic>(res);
                    foreach (dynamic value in jSonObject)
                    {

                        if (value.Key == "Code")
                        { code = Convert.ToInt32(value.Value); }

                        if (value.Key == "Userid")
                        { userid = Convert.ToInt32(value.Value);
                            // Stores the id application-wide as soon as it is read, from the
                            // worker thread, before any navigation happens.
                            App.Current.Properties["userid"] = userid;
                        }

                        if (value.Key == "RespMessage")
                        { resp = value.Value; }

                        if (value.Key == "status")
                        { int status = Convert.ToInt32(value.Value); }

                    }

                };

                // Runs on the UI thread after DoWork finishes or throws. An exception from DoWork
                // arrives as ea.Error; it is shown, and processing still continues.
                worker.RunWorkerCompleted += (o, ea) =>
                {

                    BusyBar.IsBusy = false;
                    if (ea.Error != null)
                    {
                        System.Windows.MessageBox.Show(ea.Error.Message);
                    }
                    // The local Profile lookup decides between the import page (a cached profile
                    // exists) and the OTP page (no profile yet) for codes 200 and 300.
                    dt = checking_ExstUser(userid);
                    if (code == 200)
                    {
                        System.Windows.MessageBox.Show(resp.ToString());
                        if (dt.Rows.Count > 0)
                        {
                            // Passes the cached profile fields as query parameters; text fields
                            // are URL-encoded, while type, OTP, auth key and mobile are appended
                            // as stored.
                            NavigationService.Navigate(new Uri("/ImportinData.xaml?userid=" + userid + "&user_type=" + dt.Rows[0]["user_type"] + "&otp=" + dt.Rows[0]["user_otp"] + "&auth_key=" + dt.Rows[0]["user_authkey"] + "&user_name=" + HttpUtility.UrlEncode(dt.Rows[0]["user_name"].ToString()) + "&user_jaldelix_no=" + HttpUtility.UrlEncode(dt.Rows[0]["user_jaldelix_no"].ToString()) + "&user_add=" + HttpUtility.UrlEncode(dt.Rows[0]["user_add"].ToString()) + "&user_city=" + HttpUtility.UrlEncode(dt.Rows[0]["user_city"].ToString()) + "&user_pin=" + HttpUtility.UrlEncode(dt.Rows[0]["user_pin"].ToString()) + "&user_state=" + HttpUtility.UrlEncode(dt.Rows[0]["user_state"].ToString()) + "&user_country=" + HttpUtility.UrlEncode(dt.Rows[0]["user_country"].ToString()) + "&user_email=" + HttpUtility.UrlEncode(dt.Rows[0]["user_email"].ToString()) + "&user_mobile=" + dt.Rows[0]["user_mobile"] + "&user_sub=" + HttpUtility.UrlEncode(dt.Rows[0]["user_sub"].ToString()), UriKind.Relative));
                        }
                        else
                        {
                            NavigationService.Navigate(new Uri("/OTPValidation.xaml?userid=" + userid + "&app_type=" + app_type + "&txt_in=" + HttpUtility.UrlEncode(txt_email_mobile.Text.ToString()) + "&auth_key=" + auth + "&OTP=" + otp, UriKind.Relative));
                        }

                    }

                    // Code 300 follows the same routing as 200 but returns right after navigating.
                    if (code == 300)
                    {

                        System.Windows.MessageBox.Show(resp.ToString());
                        if (dt.Rows.Count > 0)
                        {
                            NavigationService.Navigate(new Uri("/ImportinData.xaml?userid=" + userid + "&user_type=" + dt.Rows[0]["user_type"] + "&otp=" + dt.Rows[0]["user_otp"] + "&auth_key=" + dt.Rows[0]["user_authkey"] + "&user_name=" + HttpUtility.UrlEncode(dt.Rows[0]["user_name"].ToString()) + "&user_jaldelix_no=" + HttpUtility.UrlEncode(dt.Rows[0]["user_jaldelix_no"].ToString()) + "&user_add=" + HttpUtility.UrlEncode(dt.Rows[0]["user_add"].ToString()) + "&user_city=" + HttpUtility.UrlEncode(dt.Rows[0]["user_city"].ToString()) + "&user_pin=" + HttpUtility.UrlEncode(dt.Rows[0]["user_pin"].ToString()) + "&user_state=" + HttpUtility.UrlEncode(dt.Rows[0]["user_state"].ToString()) + "&user_country=" + HttpUtility.UrlEncode(dt.Rows[0]["user_country"].ToString()) + "&user_email=" + HttpUtility.UrlEncode(dt.Rows[0]["user_email"].ToString()) + "&user_mobile=" + dt.Rows[0]["user_mobile"] + "&user_sub=" + HttpUtility.UrlEncode(dt.Rows[0]["user_sub"].ToString()), UriKind.Relative));
                            return;
                        }
                        NavigationService.Navigate(new Uri("/OTPValidation.xaml?userid=" + userid + "&app_type=" + app_type + "&txt_in=" + HttpUtility.UrlEncode(txt_email_mobile.Text.ToString()) + "&auth_key=" + auth + "&OTP=" + otp, UriKind.Relative));
                        return;

                    }

                    // Code 400 sends the user to CD key validation with only the user id and app
                    // type.
                    if (code == 400)
                    {

                        this.NavigationService.Navigate(new Uri("/cd_key_validation.xaml?userid=" + userid + "&app_type=" + app_type, UriKind.Relative));
                        return;

                    }
                    // Only this combination produces an on-page error; any other unmatched code
                    // leaves the page unchanged apart from closing the busy bar.
                    if (code == 100 && userid == 0)
                    {

                        lblResponse.Content = "The Credentials Entered are Invalid";
                        lblResponse.Foreground = Brushes.Red;
                     
                    }

                };
                // The busy bar is raised before the worker starts and lowered first thing in the
                // completion handler.
                BusyBar.IsBusy = true;

                worker.RunWorkerAsync();

            }
            catch (Exception ex)
            {
                // Only exceptions thrown while setting up or starting the worker land here;
                // failures inside DoWork go to ea.Error instead.
                if (ex.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                {
                    System.Windows.MessageBox.Show("Please Connect to Wifi.");
                }
            }
        }
        /// <summary>
        /// Strips every occurrence of each listed punctuation string in turn, e.g. "a.b,c_d"
        /// becomes "abcd". A null argument throws at the first Contains call.
        /// </summary>
        public static string RemoveSpecialChars(string str)
        {
            // Create  a string array and add the special characters you want to remove
            string[] chars = new string[] { ",", ".", "/", "!", "#", "$", "%", "^", "&", "*", "'", "\"", ";", "_", "(", ")", ":", "|", "[", "]" };
            //Iterate the number of times based on the String array length.
            for (int i = 0; i < chars.Length; i++)
            {
                if (str.Contains(chars[i]))
                {
                    str = str.Replace(chars[i], "");
                }
            }
            return str;
        }
        /// <summary>
        /// Returns true when sqlite_master has no table by that name and false when it has one. The
        /// callers rely on that: a true result makes them run the CREATE TABLE statement. The
        /// connection is closed again before either return.
        /// </summary>
        public bool TableExists(string tableName, SQLiteConnection connection)
        {
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = connection;

                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                cmd.CommandText = "SELECT COUNT(*) AS QtRecords FROM sqlite_master WHERE type = 'table' AND name = @name";
                // The name is bound as a parameter rather than concatenated into the query text.
                cmd.Parameters.AddWithValue("@name", tableName);

                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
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

        /// <summary>
        /// Ensures the database file and Profile table exist, then returns the Profile rows for the
        /// given user id. The result is an empty DataTable when the table count is zero.
        /// </summary>
        public DataTable checking_ExstUser(int userid)
        {
            // SQLiteConnection.CreateFile writes an empty database file; the connection string
            // names the same relative path, so both follow the current working directory.
            if (!System.IO.File.Exists("./Formulary.dll"))
            {
                SQLiteConnection.CreateFile("Formulary.dll");

            }
            string tableName = "";


            #region Create Tables if not exist

            // The CREATE statement is chosen only when TableExists reports the table absent;
            // otherwise the command text stays empty.
            if (TableExists("Profile", constring))
            {

                tableName = "create table Profile (user_id INTEGER NOT NULL PRIMARY KEY  UNIQUE, user_type INTEGER NOT NULL DEFAULT 0, user_authkey  TEXT NOT NULL DEFAULT 0 , user_otp NUMERIC NOT NULL, user_name TEXT NOT NULL , user_jaldelix_no TEXT NOT NULL , user_add TEXT NOT NULL , user_city TEXT NOT NULL, user_pin TEXT NOT NULL , user_state TEXT NOT NULL, user_country  TEXT NOT NULL, user_image  TEXT NOT NULL, user_email  TEXT NOT NULL , user_mobile NUMERIC NOT NULL , user_sub TEXT NOT NULL )";
            }
            DbCommand command;
            command = new SQLiteCommand(tableName, constring);
            if (constring.State == ConnectionState.Closed)
            {
                constring.Open();
            }
            command.ExecuteNonQuery();
            // The same command object is reused to confirm that the table now exists before
            // querying it.
            command.CommandText = "SELECT COUNT(*) AS QtRecords FROM sqlite_master WHERE type = 'table' AND name = 'Profile'";

            int count = Convert.ToInt32(command.ExecuteScalar());
            if (constring.State == ConnectionState.Open)
            {
                constring.Close();
            }


            DataTable dt = new DataTable();
            if (count > 0)
            {
                // The integer user id is concatenated straight into the SQL and the query is run
                // through the sqlitehelper instance.
                dt = _sql.Get_DataTable("Select * from Profile where user_id=" + userid ?? "", "Profile");
            }
            #endregion
            return dt;
        }
        private void btn_mainwin_close_Click(object sender, RoutedEventArgs e)
        {
            // Shuts down the whole application, not just this page.
            System.Windows.Application.Current.Shutdown();
        }
        /// <summary>
        /// Uses the same create-if-missing steps as checking_ExstUser, but reads the whole Profile
        /// table. It returns the user_id of the first row, or 0 when there are no rows, so 0 means
        /// "no stored login".
        /// </summary>
        public int checking_Login()
        {
            int userid = 0;
            if (!System.IO.File.Exists("./Formulary.dll"))
            {
                SQLiteConnection.CreateFile("Formulary.dll");

            }
            string tableName = "";
            #region Create Table if Not exist

            if (TableExists("Profile", constring))
            {

                tableName = "create table Profile (user_id INTEGER NOT NULL PRIMARY KEY  UNIQUE, user_type INTEGER NOT NULL DEFAULT 0, user_authkey  TEXT NOT NULL DEFAULT 0 , user_otp NUMERIC NOT NULL, user_name TEXT NOT NULL , user_jaldelix_no TEXT NOT NULL , user_add TEXT NOT NULL , user_city TEXT NOT NULL, user_pin TEXT NOT NULL , user_state TEXT NOT NULL, user_country  TEXT NOT NULL, user_image  TEXT NOT NULL, user_email  TEXT NOT NULL , user_mobile NUMERIC NOT NULL , user_sub TEXT NOT NULL )";
            }
            DbCommand command;
            command = new SQLiteCommand(tableName, constring);
            if (constring.State == ConnectionState.Closed)
            {
                constring.Open();
            }
            command.ExecuteNonQuery();
            command.CommandText = "SELECT COUNT(*) AS QtRecords FROM sqlite_master WHERE type = 'table' AND name = 'Profile'";

            int count = Convert.ToInt32(command.ExecuteScalar());
            if (constring.State == ConnectionState.Open)
            {
                constring.Close();
            }
            #endregion

            DataTable dt = new DataTable();
            if (count > 0)
            {
                dt = _sql.Get_DataTable("Select * from Profile", "Profile");
            }
            if (dt.Rows.Count > 0)
            {
                userid =Convert.ToInt32( dt.Rows[0]["user_id"].ToString());
            }
            return userid;
        }
        /// <summary>
        /// Fetches the API base URL and app version and caches them in websiteurl and the UrlMas
        /// table. Returns 1 when the row was written, 2 for the protocol-violation error and 0 for
        /// every other outcome.
        /// </summary>
        public  int GetApiURL()
        {
          
            string json = "";
            string res = "";

            WebClient client = new WebClient();

            try
            {

                // The configured ApiLinkUrl setting wins; the literal address is used only when
                // that key is absent.
                var urlApi = System.Configuration.ConfigurationManager.AppSettings["ApiLinkUrl"] ?? "https://applinks.example/apiLink/formulary_apipath.php";
                // Posts an empty body; the endpoint is expected to answer with JSON holding
                // websiteURL and appVersion.
                res = client.UploadString(urlApi, json);


                JavaScriptSerializer js = new JavaScriptSerializer();
                dynamic jSonObject = js.Deserialize<dynamic>(res);
                string appversion = "";
                foreach (dynamic value in jSonObject)
                {

                    if (value.Key == "websiteURL")
                    { websiteurl = value.Value; }
                    if (value.Key == "appVersion")
                    { appversion = value.Value; }
                }

                // UrlMas is created if needed and then emptied, so after a successful run it holds
                // exactly the single row inserted below.
                if (_sql.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS UrlMas(websiteurl text,appVersion text)"))
                {
                    if (_sql.ExecuteNonQuery("DELETE FROM UrlMas"))
                    {
                        int res1 = 0;
                        #region Transaction
                        if (constring.State == ConnectionState.Closed)
                        {
                            constring.Open();
                        }
                        // The insert runs inside a transaction on constring and is committed
                        // before the connection is closed.
                        using (SQLiteTransaction tr = constring.BeginTransaction())
                        {

                            SQLiteCommand oCmd2 = constring.CreateCommand();
                            oCmd2.CommandText = "INSERT INTO UrlMas(websiteurl,appVersion) VALUES(@websiteurl,@appVersion)";
                            oCmd2.Parameters.AddWithValue("@websiteurl", websiteurl);
                            oCmd2.Parameters.AddWithValue("@appVersion", appversion);
                            res1 = oCmd2.ExecuteNonQuery();

                            tr.Commit();
                        }
                        #region Close

                        if (constring.State == ConnectionState.Open)
                        {
                            constring.Close();
                        }
                        #endregion
                        #endregion
                        if (res1 > 0)
                        {
                            return 1;
                        }
                    }
                }


                return 0;


            }
            catch (Exception ex)
            {
                // The wording of this one network error is treated as "no connection"; every other
                // exception shows a generic message and returns 0, just as a failed write does.
                if (ex.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                {
                    System.Windows.MessageBox.Show("Please Connect to Wifi.");
                    return 2;
                }
                else
                {
                    System.Windows.MessageBox.Show("Invalid Connection");
                    return 0;
                }

            }
        }
    }
}
