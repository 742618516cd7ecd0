/*
 * Imports a signed-in user's profile and reference tables into a local SQLite file when this page
 * loads. The Loaded handler copies the page URI's query-string values into
 * Application.Current.Properties. ImportData reads them back and runs a BackgroundWorker. The
 * worker makes sure the Profile table exists, replaces its single row and, when the insert reports
 * success, calls createdb_table on the same worker thread. createdb_table creates each of nine
 * content tables that is absent and asks _sql to fill it from the web address read at
 * construction, stopping at the first fetch that returns 0. TableExists is shared by both steps
 * and closes the connection after every check, so each caller reopens it before running a command;
 * when the worker ends, the page opens Splash and closes its hosting window.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Net;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace TORTENOR
{
    public partial class ImportinData : Page
    {
        /// <summary>
        /// Shared helper for every database write and web fetch in this page. The Profile delete
        /// and insert, the Profile lookup and all nine table fetches go through it rather than
        /// through the local connections built in ImportData and createdb_table.
        /// </summary>
        sqlitehelper _sql = new sqlitehelper();
        /// <summary>
        /// Base web address, read once in the constructor and passed unchanged to every fetch call
        /// made from this page.
        /// </summary>
        String websiteurl = "";
        public ImportinData()
        {
            InitializeComponent();

            // These ServicePointManager settings are process-wide, so they apply to every later
            // HTTP request in the application, not only to the fetches started here. They are set
            // before any fetch, so the worker's requests use TLS 1.2.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            websiteurl = _sql.getUrl();
            // The query string is read in Loaded rather than here because the page's
            // NavigationService is not available until the page is hosted and navigated to.
            this.Loaded += new RoutedEventHandler(ImportingData_Loaded);
        }

        private void ImportingData_Loaded(object sender, RoutedEventArgs e)
        {
            // CurrentSource is the page URI including its query. If it holds no '?', IndexOf
            // returns -1 and Substring throws, so the handler stops before ImportData runs.
            String query = NavigationService.CurrentSource.ToString();
            // ParseQueryString drops the leading '?' and URL-decodes each value; for example
            // '?userid=7&user_name=A%20B' gives userid '7' and user_name 'A B'.
            NameValueCollection qscoll = System.Web.HttpUtility.ParseQueryString(query.Substring(query.IndexOf('?')));

            string userid = qscoll["userid"];
            // A key absent from the query stores null here. ImportData later calls ToString on
            // every stored value, so any missing key ends in a NullReferenceException, which
            // ImportData's catch shows in a message box.
            Application.Current.Properties["userid"] = userid;

            string user_type = qscoll["user_type"];
            Application.Current.Properties["user_type"] = user_type;

            string otp = qscoll["otp"];
            Application.Current.Properties["otp"] = otp;

            string auth_key = qscoll["auth_key"];
            Application.Current.Properties["auth_key"] = auth_key;

            string user_name = qscoll["user_name"];
            Application.Current.Properties["user_name"] = user_name;

            string user_jaldelix_no = qscoll["user_jaldelix_no"];
            Application.Current.Properties["user_jaldelix_no"] = user_jaldelix_no;

            string user_add = qscoll["user_add"];
            Application.Current.Properties["user_add"] = user_add;

            string user_city = qscoll["user_city"];
            Application.Current.Properties["user_city"] = user_city;

            string user_pin = qscoll["user_pin"];
            Application.Current.Properties["user_pin"] = user_pin;

            string user_state = qscoll["user_state"];
            Application.Current.Properties["user_state"] = user_state;

            string user_country = qscoll["user_country"];
            Application.Current.Properties["user_country"] = user_country;

            string user_email = qscoll["user_email"];
            Application.Current.Properties["user_email"] = user_email;


            string user_mobile = qscoll["user_mobile"];
            Application.Current.Properties["user_mobile"] = user_mobile;


            string user_sub = qscoll["user_sub"];
            Application.Current.Properties["user_sub"] = user_sub;


            // The values stored above reach ImportData through Application.Current.Properties; the
            // two arguments are only handed on to createdb_table.
            ImportData(userid, auth_key);
        }

        private static string SqlText(string value)
        {
            // Doubles each single quote so the value fits inside a quoted SQL literal, and turns
            // null into an empty literal; for example O'Neil becomes O''Neil and is written into
            // the statement as 'O''Neil'.
            return value == null ? "" : value.Replace("'", "''");
        }

        public void ImportData(string userid, string auth_key)
        {
            try
            {
                // int.Parse throws FormatException for a non-numeric userid or user_type. That
                // happens before the worker starts, so the catch below shows the error, BusyBar
                // never turns busy and Splash is not opened.
                int user_id = int.Parse(Application.Current.Properties["userid"].ToString());
                int user_type = int.Parse(Application.Current.Properties["user_type"].ToString());
                // Every value is read here on the UI thread and captured by the worker closure, so
                // the worker itself never reads Application.Current.Properties.
                string otp = Application.Current.Properties["otp"].ToString();
                string auth_key_sessn = Application.Current.Properties["auth_key"].ToString();

                string user_name = Application.Current.Properties["user_name"].ToString();
                string user_jaldelix_no = Application.Current.Properties["user_jaldelix_no"].ToString();
                string user_add = Application.Current.Properties["user_add"].ToString();
                string user_city = Application.Current.Properties["user_city"].ToString();
                string user_pin = Application.Current.Properties["user_pin"].ToString();
                string user_state = Application.Current.Properties["user_state"].ToString();
                string user_country = Application.Current.Properties["user_country"].ToString();
                string user_email = Application.Current.Properties["user_email"].ToString();
                string user_mobile = Application.Current.Properties["user_mobile"].ToString();
                string user_sub = Application.Current.Properties["user_sub"].ToString();


                // Used inside the worker only for the table check, the optional create and the
                // count; it is opened and closed around those steps rather than kept open.
                SQLiteConnection constring = new SQLiteConnection("Data Source=" + "Formulary.dll");


                // The import runs off the UI thread so the BusyBar can keep updating; any control
                // access from the worker must go through Dispatcher.Invoke, as the status text
                // update does.
                System.ComponentModel.BackgroundWorker _worker = new System.ComponentModel.BackgroundWorker();

                _worker.DoWork += delegate (object o, System.ComponentModel.DoWorkEventArgs ea)
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => BusyBar.BusyContent = "Importing Data..."));
                    // Creates an empty database file only when none exists in the working
                    // directory, leaving an existing file and its data untouched.
                    if (!System.IO.File.Exists("./Formulary.dll"))
                    {
                        System.Data.SQLite.SQLiteConnection.CreateFile("Formulary.dll");
                    }
                    String TableQuery = "";

                    // TableExists returns true when the table is absent. The create statement is
                    // therefore built only when Profile does not exist yet. Otherwise TableQuery
                    // stays empty.
                    if (TableExists("Profile", constring))
                    {
                        // This column list fixes the order the insert below follows; user_image is
                        // NOT NULL, so the insert fills it with an empty string.
                        TableQuery = "create table Profile (user_id INTEGER NOT NULL PRIMARY KEY  UNIQUE, user_type INTEGER NOT NULL DEFAULT 0, user_authkey  TEXT NOT NULL DEFAULT 0 , user_otp NUMERIC NOT NULL, user_name TEXT NOT NULL , user_jaldelix_no TEXT NOT NULL , user_add TEXT NOT NULL , user_city TEXT NOT NULL, user_pin TEXT NOT NULL , user_state TEXT NOT NULL, user_country  TEXT NOT NULL, user_image  TEXT NOT NULL, user_email  TEXT NOT NULL , user_mobile NUMERIC NOT NULL , user_sub TEXT NOT NULL )";
                    }

                    SQLiteCommand cmd = new SQLiteCommand(TableQuery, constring);

                    // Reopened here because TableExists closed the connection after its check.
                    if (constring.State == System.Data.ConnectionState.Closed)
                        constring.Open();
                    cmd.ExecuteNonQuery();
                    // The same command object is reused. After the optional create this count is 1
                    // when Profile is present and 0 otherwise, and only 1 lets the row be
                    // replaced.
                    cmd.CommandText = "SELECT COUNT(*) AS QtRecords FROM sqlite_master WHERE type = 'table' AND name = 'Profile'";

                    int count = Convert.ToInt32(cmd.ExecuteScalar());
                    int save = 0;


                    if (count > 0)
                    {

                        // Profile keeps at most one row: every import removes all rows first, and
                        // the insert runs only if _sql reports the delete succeeded, so a failed
                        // delete leaves save at 0 and skips the table import.
                        if (_sql.ExecuteNonQuery("Delete from  Profile"))
                        {
                            // user_id and user_type are ints and go in unquoted, while every text
                            // value passes through SqlText. save holds what _sql.Save returns, and
                            // only a value above 0 continues to the table import.
                            save = _sql.Save("Insert into Profile(user_id,user_type,user_authkey,user_otp,user_name,user_jaldelix_no,user_add,user_city,user_pin,user_state,user_country,user_image,user_email,user_mobile,user_sub) values (" + user_id + "," + user_type + ", '" + SqlText(auth_key_sessn) + "','" + SqlText(otp) + "','" + SqlText(user_name) + "','" + SqlText(user_jaldelix_no) + "','" + SqlText(user_add) + "','" + SqlText(user_city) + "','" + SqlText(user_pin) + "','" + SqlText(user_state) + "','" + SqlText(user_country) + "','','" + SqlText(user_email) + "','" + SqlText(user_mobile) + "','" + SqlText(user_sub) + "')");
                        }

                    }

                    // Closed before createdb_table, which builds its own connection to the same
                    // file.
                    if (constring.State == System.Data.ConnectionState.Open)
                        constring.Close();

                    if (save > 0)
                    {
                        // Runs on the worker thread, so createdb_table's fetches also stay off the
                        // UI thread and RunWorkerCompleted fires only after they finish.
                        createdb_table(userid, auth_key);
                    }

                };
                // RunWorkerCompleted is raised on the thread that called RunWorkerAsync, here the
                // UI thread, so BusyBar and the hosting Window can be used directly. A failure in
                // the worker is shown first. The splash screen opens whether the import succeeded,
                // stopped early or was skipped.
                _worker.RunWorkerCompleted += (o, ea) =>
                {
                    if (ea.Error != null)
                    {
                        MessageBox.Show(ea.Error.ToString());
                    }
                    Splash spl = new Splash();
                    BusyBar.IsBusy = false;
                    spl.Show();
                    ((Window)this.Parent).Close();
                };
                // Set on the UI thread before the worker starts; it is cleared only in
                // RunWorkerCompleted.
                BusyBar.IsBusy = true;
                _worker.RunWorkerAsync();
            }
            catch (Exception ex)
            { MessageBox.Show(ex.ToString()); }
        }

        public void createdb_table(string userid, string auth_key)
        {
            try
            {
                // A separate connection used only for the existence checks, creates and counts of
                // the nine tables, each of which opens it on demand.
                SQLiteConnection constring = new SQLiteConnection("Data Source=" + "Formulary.dll");

                // Parsed and re-formatted with the invariant culture so the query holds plain
                // digits. A non-numeric userid throws here and the catch shows it, leaving every
                // table unimported.
                int profile_user_id = int.Parse(userid);
                DataTable prof1 = _sql.Get_DataTable("Select * from Profile where user_id=" + profile_user_id.ToString(System.Globalization.CultureInfo.InvariantCulture) + "", " 'Profile' ");
                int user_id = 0;
                int user_type = 0;
                String auth_key_sessn = "";

                // When no Profile row matches, user_id and user_type stay 0 and the key stays
                // empty, and these defaults are still sent with every fetch below. The key sent is
                // the one stored in Profile, not the auth_key argument.
                if (prof1.Rows.Count > 0)
                {
                    user_id = Convert.ToInt32(prof1.Rows[0]["user_id"].ToString());
                    user_type = Convert.ToInt32(prof1.Rows[0]["user_type"].ToString());
                    auth_key_sessn = prof1.Rows[0]["user_authkey"].ToString();
                }

                // tbllabel holds the progress labels and tblname the table names. The two arrays
                // are matched by position, so both must keep the same length and order, and that
                // order must also match the i branches below.
                String[] tbllabel = { "Brand", "Brand Presentation", "Disease", "DrugClass", "Generic DrugClass", "Generic", "Manufacturer", "Topic", "versionctrl" };
                String[] tblname = { "brand_mas", "brands_presentation", "disease_mas", "drugclass", "generic_drugclass", "genericmas", "manufacturer", "topic_mas", "versionctrl" };

                // j is advanced by the for header and i at the end of the body, so both count 0 to
                // 8 together and the loop makes nine passes; i picks the create statement and the
                // fetch, j the table name.
                for (int i = 0, j = 0; i < tbllabel.Length && j < tblname.Length; j++)
                {

                    // Dispatcher.Invoke blocks until the UI thread has run the delegate, so the
                    // label reads i before the increment at the end of this pass.
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    // code to update the UI
                    BusyBar.BusyContent = "Importing " + tbllabel[i];
                }
            ));

                    DbCommand cmd;
                    String TableQuery = "";
                    // Only a table absent from the file is created and then filled. A table
                    // already present skips both the create and its fetch, so a later run over an
                    // existing file downloads none of these tables again.
                    if (TableExists(tblname[j], constring))
                    {
                        if (i == 0)
                        {
                            TableQuery = "create table brand_mas (brand_id INTEGER NOT NULL PRIMARY KEY  UNIQUE, brand_name	TEXT NOT NULL, is_combi	TEXT NOT NULL,  generic_id	INTEGER NOT NULL DEFAULT 0, combination_id	TEXT NOT NULL, brand_content	TEXT NOT NULL, manufacturer_id	INTEGER NOT NULL DEFAULT 0, brand_price	TEXT NOT NULL, isActive	TEXT NOT NULL , VersionId	INTEGER NOT NULL DEFAULT 0, Img1	TEXT NOT NULL, Img2	TEXT NOT NULL, Img3	TEXT NOT NULL,  html_doc TEXT NOT NULL )";
                        }
                        else if (i == 1)
                        {
                            TableQuery = "create table brands_presentation (pres_id INTEGER NOT NULL PRIMARY KEY  UNIQUE, brand_id	INTEGER NOT NULL, pres_name	TEXT NOT NULL,  pres_price	TEXT NOT NULL , pres_comp	TEXT NOT NULL, pres_pack	TEXT NOT NULL, pres_presentation	TEXT NOT NULL  , isActive	TEXT NOT NULL, VersionId	INTEGER NOT NULL DEFAULT 0 )";
                        }
                        else if (i == 2)
                        {
                            TableQuery = "create table disease_mas (disease_id INTEGER NOT NULL PRIMARY KEY  UNIQUE,  disease_name	TEXT NOT NULL,  disease_treatment	TEXT NOT NULL , Disease_treat_new	TEXT NOT NULL, isActive	TEXT NOT NULL,  VersionId	INTEGER NOT NULL DEFAULT 0, Img1	Text NOT NULL, Img2	TEXT NOT NULL, Img3	TEXT NOT NULL, chapter	TEXT NOT NULL, html_doc	TEXT NOT NULL )";
                        }
                        else if (i == 3)
                        {
                            TableQuery = "create table drugclass (drugClass_id INTEGER NOT NULL PRIMARY KEY  UNIQUE,  drugClass	TEXT NOT NULL,  drugclass_description	TEXT NOT NULL , isActive	TEXT NOT NULL,  VersionId	INTEGER NOT NULL DEFAULT 0, Img1	Text NOT NULL, Img2	TEXT NOT NULL, Img3	TEXT NOT NULL )";
                        }
                        else if (i == 4)
                        {
                            TableQuery = "create table generic_drugclass (Id INTEGER NOT NULL PRIMARY KEY  UNIQUE,  genericID	INTEGER NOT NULL DEFAULT 0, drugclass	INTEGER NOT NULL DEFAULT 0,  isActive	TEXT NOT NULL,  VersionId	INTEGER NOT NULL DEFAULT 0  )";
                        }
                        else if (i == 5)
                        {
                            TableQuery = "create table genericmas (Generic_id INTEGER NOT NULL PRIMARY KEY  UNIQUE, generic_name	TEXT NOT NULL,  generic_license	TEXT NOT NULL , generic_Pk	TEXT NOT NULL, generic_Pd	TEXT NOT NULL, generic_DoseDes	TEXT NOT NULL, 	generic_dose	TEXT NOT NULL, generic_adm	TEXT NOT NULL, generic_contra	TEXT NOT NULL, generic_preg	TEXT NOT NULL, generic_BF	TEXT NOT NULL, generic_side	TEXT NOT NULL, generic_interactions	TEXT NOT NULL, generic_poison	TEXT NOT NULL, generic_uses	TEXT NOT NULL, isActive	TEXT NOT NULL,  VersionId	INTEGER NOT NULL DEFAULT 0 , Img1	Text NOT NULL, Img2	TEXT NOT NULL, Img3	TEXT NOT NULL,  html_doc	TEXT NOT NULL  )";
                        }
                        else if (i == 6)
                        {
                            TableQuery = "create table manufacturer (manufacturer_id INTEGER NOT NULL PRIMARY KEY  UNIQUE,  manufacturer_name	TEXT NOT NULL , isActive	TEXT NOT NULL,  VersionId	INTEGER NOT NULL DEFAULT 0 ,  Img1	Text NOT NULL, Img2	TEXT NOT NULL, Img3	TEXT NOT NULL   )";
                        }
                        else if (i == 7)
                        {
                            TableQuery = "create table topic_mas (Id INTEGER NOT NULL PRIMARY KEY  UNIQUE, Type INTEGER NOT NULL DEFAULT 0, Type_des	TEXT NOT NULL , Topic_name	TEXT NOT NULL,  Topic_htm	Text NOT NULL   )";
                        }
                        else if (i == 8)
                        {
                            TableQuery = "create table versionctrl (Id INTEGER NOT NULL PRIMARY KEY  UNIQUE,version_id INTEGER NOT NULL  DEFAULT 0,  VersionDate	TEXT NOT NULL , edition_no TEXT NOT NULL, update_no TEXT NOT NULL, year_no  TEXT NOT NULL, v_stat TEXT NOT NULL, create_dt  TEXT NOT NULL, create_user TEXT NOT NULL, upd_dt TEXT NOT NULL, upd_user TEXT NOT NULL, del_flag TEXT NOT NULL )";
                        }

                        // The connection is reopened here because TableExists closed it after its
                        // check.
                        cmd = new SQLiteCommand(TableQuery, constring);
                        if (constring.State == System.Data.ConnectionState.Closed)
                            constring.Open();
                        cmd.ExecuteNonQuery();

                        // Confirms the create took effect before fetching; if the count is 0, the
                        // fetch is skipped and the loop moves to the next table.
                        cmd.CommandText = "SELECT COUNT(*) AS QtRecords FROM sqlite_master WHERE type = 'table' AND name = '" + tblname[j] + "'";

                        if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                        {
                            if (i == 0)
                            {
                                // A 0 result from any fetch shows a message and breaks out of the
                                // loop, so the tables after it in the order are neither created
                                // nor filled. The table whose fetch returned 0 has already been
                                // created, so the next run treats it as present and does not fetch
                                // it again.
                                if (_sql.GetBrand_api(user_id, user_type, auth_key_sessn, websiteurl) == 0)
                                {
                                    MessageBox.Show("Invalid Connection");
                                    break;
                                }

                            }
                            else if (i == 1)
                            {
                                if (_sql.GetBrandpresn_api(user_id, user_type, auth_key_sessn, websiteurl) == 0)
                                {
                                    MessageBox.Show("Invalid Connection");
                                    break;
                                }
                            }
                            else if (i == 2)
                            {
                                if (_sql.Gettingdisease_api(user_id, user_type, auth_key_sessn, websiteurl) == 0)
                                {
                                    MessageBox.Show("Invalid Connection");
                                    break;
                                }

                            }
                            else if (i == 3)
                            {
                                if (_sql.GetDrugClass_api(user_id,user_type,auth_key_sessn,websiteurl) == 0)
                                {
                                    MessageBox.Show("Invalid Connection");
                                    break;
                                }
                            }
                            else if (i == 4)
                            {
                                if (_sql.Getgendrugclass_api(user_id, user_type, auth_key_sessn, websiteurl) == 0)
                                {
                                    MessageBox.Show("Invalid Connection");
                                    break;
                                }
                            }
                            else if (i == 5)
                            {
                                if (_sql.GetGeneric_api(user_id, user_type, auth_key_sessn, websiteurl) == 0)
                                {
                                    MessageBox.Show("Invalid Connection");
                                    break;
                                }
                            }
                            else if (i == 6)
                            {
                                if (_sql.GetManufacturer_api(user_id, user_type, auth_key_sessn, websiteurl) == 0)
                                {
                                    MessageBox.Show("Invalid Connection");
                                    break;
                                }
                            }
                            else if (i == 7)
                            {
                                if (_sql.GetTopic_api(user_id, user_type, auth_key_sessn, websiteurl) == 0)
                                {
                                    MessageBox.Show("Invalid Connection");
                                    break;
                                }
                            }
                            else if (i == 8)
                            {
                                // versionctrl comes last in both arrays, so it is fetched only
                                // after all eight content tables have been filled.
                                if (_sql.versnctrl_api(user_id, user_type, auth_key_sessn, websiteurl) == 0)
                                {
                                    MessageBox.Show("Invalid Connection");
                                    break;
                                }
                            }

                        }


                        // Closed after each created table; the next pass's TableExists reopens it.
                        if (constring.State == ConnectionState.Open)
                            constring.Close();
                    }

                    i++;
                }

            }
            catch (Exception ex)
            { MessageBox.Show(ex.ToString()); }
        }

        /// <summary>
        /// Opens the connection if it is closed and closes it again on both return paths, so any
        /// caller that runs a command afterwards must reopen it first. tableName is placed into the
        /// query text directly; the callers here pass only fixed names.
        /// </summary>
        public bool TableExists(string tableName, SQLiteConnection connection)
        {
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = connection;
                if (connection.State == ConnectionState.Closed)
                    connection.Open();
                cmd.CommandText = "SELECT COUNT(*) AS QtRecords FROM sqlite_master WHERE type = 'table' AND name = '" + tableName + "'";

                // COUNT(*) is 1 for a table of that name in sqlite_master and 0 otherwise; the
                // type filter keeps views and indexes with the same name from counting.
                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                    return false;
                }
                else
                {
                    if (connection.State == ConnectionState.Open)
                        connection.Close();
                    return true;
                }
            }
        }

        private void btn_mainwin_close_Click(object sender, RoutedEventArgs e)
        {
            // Shutdown ends the whole application, not just the window hosting this page.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Calls all nine fetches with the given user and key, in an order that differs from
        /// createdb_table's, with versionctrl sixth. It creates no tables and ignores each fetch
        /// result, so a fetch returning 0 does not stop the later ones; only an exception ends the
        /// run, and it is shown in a message box.
        /// </summary>
        private void update_api(int user_id, int user_type, string auth_key)
        {
            try
            {
                String[] tbllabel = { "Disease", "Generic", "Brand", "Brand Presentation", "DrugClass", "versionctrl", "Generic DrugClass", "Manufacturer", "Topic" };


                // The labels are only used for the loop count here. The order comes from the i
                // branches.
                for (int i = 0; i < tbllabel.Length; i++)
                {




                    if (i == 0)
                    {
                        _sql.Gettingdisease_api(user_id, user_type, auth_key, websiteurl);
                    }
                    else if (i == 1)
                    {
                        _sql.GetGeneric_api(user_id, user_type, auth_key, websiteurl);

                    }
                    else if (i == 2)
                    {
                        _sql.GetBrand_api(user_id, user_type, auth_key, websiteurl);
                    }
                    else if (i == 3)
                    {
                        _sql.GetBrandpresn_api(user_id, user_type, auth_key, websiteurl);
                    }
                    else if (i == 4)
                    {
                        _sql.GetDrugClass_api(user_id, user_type, auth_key, websiteurl);
                    }
                    else if (i == 5)
                    {
                        _sql.versnctrl_api(user_id, user_type, auth_key, websiteurl);
                    }
                    else if (i == 6)
                    {
                        _sql.Getgendrugclass_api(user_id, user_type, auth_key, websiteurl);
                    }
                    else if (i == 7)
                    {
                        _sql.GetManufacturer_api(user_id, user_type, auth_key, websiteurl);
                    }
                    else if (i == 8)
                    {
                        _sql.GetTopic_api(user_id, user_type, auth_key, websiteurl);
                    }

                }



            }
            catch (Exception ex)
            { MessageBox.Show(ex.ToString()); }

        }
    }
}
