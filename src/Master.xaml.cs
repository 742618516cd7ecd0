/*
 * Runs the main window of a desktop drug formulary reader. It checks the signed-in user against a
 * web service, builds a topic menu from a local SQLite database, and lets the user search or list
 * diseases, generics, brands and drug classes, then view each record's stored HTML in an embedded
 * browser. Local data comes through the _sql helper, and websiteurl, read from it at start-up, is
 * the prefix of every service call. Four toggle buttons mark the current category, and every
 * search, listing and selection handler branches on which toggle is checked, so the toggles act as
 * shared state. A chosen record's HTML is written to one fixed file in the user's Documents folder
 * and brand_browser is pointed at it, so each new view replaces the last. Sync runs as a chain: an
 * update button calls check_versionid, which compares version numbers on a BackgroundWorker, may
 * call update_api to pull each table in a fixed order, and then rebuilds this window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using Newtonsoft.Json;
using System.Deployment.Application;
using System.Data.SQLite;

namespace TORTENOR
{
    /// <summary>
    /// Interaction logic for Master.xaml
    /// </summary>
    public partial class Master : Window
    {
        private int submenu_flag;
        /// <summary>
        /// Right margin of the scrolling footer label. Each timer tick adds one, from -3200 until
        /// it reaches 1200, then it is set back to -3200. One full pass of the footer therefore
        /// takes 4400 ticks.
        /// </summary>
        private int footer_margin = -3200;

        /// <summary>
        /// Base address of the web service, loaded from the local database in the constructor
        /// before any service call. API paths such as api/getVersionCtrl and api/exitLogin/ are
        /// appended to it with no separator added, so the stored value has to supply its own
        /// trailing one.
        /// </summary>
        private string websiteurl = "";
        /// <summary>
        /// Shared helper for every local query and delete in this window. It also performs the
        /// per-table sync downloads, which receive websiteurl and the user's id, type and key from
        /// the caller.
        /// </summary>
        sqlitehelper _sql = new sqlitehelper();

        public SQLiteConnection constring = new SQLiteConnection("Data Source=Formulary.dll");

        /// <summary>
        /// Drives the footer animation on the UI thread, so its Tick handler can set the label
        /// margin directly without marshalling. It is stopped before this window is replaced after
        /// a sync.
        /// </summary>
        DispatcherTimer dispatcherTimer_FooterMove = new DispatcherTimer();
        DispatcherTimer busydispatchtimer = new DispatcherTimer();
            
        public event EventHandler Click;

        /// <summary>
        /// Builds the window in a fixed order: service settings, controls, service address, the
        /// user check, then the version label, role-based buttons, menus, footer timer and home
        /// page. Each step depends on the ones before it. Any exception in these steps is caught
        /// and shown as text in a message box, and every step after the failing one is skipped.
        /// </summary>
        public Master()
        {
            // ServicePointManager settings are static for the process. Setting them here, before
            // the first request, makes every later WebClient call in this window use TLS 1.2 with
            // these options, including the user check, sync and logout requests.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            BrushConverter bc = new BrushConverter();
            try
            {


                // Must run before any named control such as btnUpdate, mnu_Main, lblUser or Main
                // is touched, because those fields are filled while the component is initialised.
                InitializeComponent();
                // Read before checkvaliduser, which builds its service address from this field.
                websiteurl = _sql.getUrl();
                // When this returns true (the service rejected the user, or the connection failed
                // at the status line), the login window is shown and this one hidden, and the rest
                // of the set-up is skipped.
                if (checkvaliduser())
                {
                    MainWindow mw = new MainWindow();
                    mw.Show();
                    this.Hide();
                    return;
                }


                // Fills the version label from the newest versionctrl row. It comes after the user
                // check, so a rejected user never reaches it.
                GetVersn_Det();

                // The user id is read from application-wide properties. A missing key gives null,
                // so ToString throws and the constructor stops in its catch block. A value that is
                // not a whole number makes Int32.Parse throw with the same result.
                int userid = Int32.Parse(Application.Current.Properties["userid"].ToString());
                // Only the first returned Profile row is used below. When none exists, sendertype
                // stays 0 and the update button is shown as for a type 0 user.
                DataTable dtsndr_profile = _sql.Get_DataTable("Select * from Profile where user_id=" + userid + "", "Profile");
                int sendertype = 0;
                if (dtsndr_profile.Rows.Count > 0)
                {
                    // user_type goes through its text form before conversion, so a value that does
                    // not parse as a number throws and stops the constructor in its catch block.
                    sendertype = Convert.ToInt32(dtsndr_profile.Rows[0]["user_type"].ToString());
                }

                // A user_type of 1 shows both update buttons, and 0 shows only btnUpdate with
                // btnReview_update hidden. Any other value leaves both buttons at their existing
                // visibility.
                if (sendertype == 1)
                {
                    btnUpdate.Visibility = Visibility.Visible;
                    btnReview_update.Visibility = Visibility.Visible;
                }
                else if (sendertype == 0)
                {
                    btnUpdate.Visibility = Visibility.Visible;
                    btnReview_update.Visibility = Visibility.Hidden;
                }

                // DISTINCT over the pair gives one menu entry per distinct Type and Type_des
                // combination. A Type stored with two different descriptions therefore yields two
                // entries, and both carry the same Type in Tag.
                DataTable dtMenu = _sql.Get_DataTable("Select distinct Type, Type_des from topic_mas", "topic_mas");
                int i = 0;
                for (i = 0; i < dtMenu.Rows.Count; i++)
                {

                    // The comparison is on the text form of Type, so only rows whose Type prints
                    // as 1 are left out of the menu.
                    if (dtMenu.Rows[i]["Type"].ToString() != "1")
                    {

                        MenuItem menuitem = new MenuItem();
                        Image image = new Image();
                        // Each top-level entry gets the same icon from a fixed relative path,
                        // shown 30 units wide.
                        string Uri = @"\Image\icon.jpg";
                        image.Source = new BitmapImage(new Uri(Uri, UriKind.RelativeOrAbsolute));
                        image.Width = 30;
                        menuitem.Icon = image;
                        menuitem.Header = dtMenu.Rows[i]["Type_des"];

                        // The Type value is kept in Tag so that menuitem_Click can query this
                        // entry's topics without another lookup.
                        menuitem.Tag = dtMenu.Rows[i]["Type"];
                        menuitem.IsSubmenuOpen = true;
                        menuitem.Height = 35;
                        menuitem.FontSize = 17;
                        menuitem.Foreground = Brushes.White;
                        menuitem.Background = (Brush)bc.ConvertFrom("#3e4175");
                        // A click on the entry runs menuitem_Click, which reads the Type back from
                        // Tag and refills the entry's child items.
                        menuitem.PreviewMouseLeftButtonUp += menuitem_Click;

                        mnu_Main.Items.Add(menuitem);

                    }
                }
                // The WEB LOGIN entry is added after all topic entries, so it is always last in
                // mnu_Main. Its click opens an external site instead of loading topics.
                MenuItem reviewitem = new MenuItem();
                reviewitem.Header = "WEB LOGIN";
                reviewitem.Foreground = Brushes.White;
                
                reviewitem.Background = (Brush)bc.ConvertFrom("#3e4175");
                reviewitem.FontSize = 16;
                // The Tag is one more than the number of distinct rows read, including any Type 1
                // rows that were skipped. Example: four distinct rows give a Tag of 5. Its own
                // handler never reads this Tag.
                reviewitem.Tag = dtMenu.Rows.Count + 1;

                reviewitem.IsSubmenuOpen = true;
                reviewitem.PreviewMouseLeftButtonUp += weblogin_click;

                mnu_Main.Items.Add(reviewitem);

                // Rows[0] throws when no Profile row exists for the user. The catch shows the
                // error, and the footer timer, home page and version read below are then not set
                // up.
                string name = dtsndr_profile.Rows[0]["user_name"].ToString();
                lblUser.Content = name.Trim(); 
                // The interval is half a millisecond, so ticks come as fast as the dispatcher runs
                // them. Each tick shifts the footer one unit; see footer_margin for the range.
                dispatcherTimer_FooterMove.Interval = TimeSpan.FromMilliseconds(0.5);
                dispatcherTimer_FooterMove.Tick += dispatcherTimer_FooterMove_Tick;
                dispatcherTimer_FooterMove.Start();

                // check_latest_update is run on Loaded rather than here, so its message boxes come
                // after the window's layout is in place.
                Loaded += Master_Loaded;
                // The category combo box starts closed. The toggle handlers open it once a
                // category is picked.
                lstcombobox.IsDropDownOpen = false;
                // Shows the home page in the Main frame as the starting view.
                display_editorial();
                getwpf_exe_version();

            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, is what the user sees for any
                // start-up failure.
                MessageBox.Show(ex.ToString());
            }

        }
        /// <summary>
        /// Moves the footer label one unit per tick by changing its right margin. The margin is
        /// applied before the field is advanced, so the first tick uses -3200 and leaves the field
        /// at -3199. When the field reaches 1200 it jumps back to -3200 and the pass starts again.
        /// </summary>
        private void dispatcherTimer_FooterMove_Tick(object sender, EventArgs e)
        {
            try
            {
                lblFooter.Margin = new Thickness(0, 0, footer_margin, 0);
                footer_margin++;
                // The reset happens right after the increment that reaches 1200. The value 1200
                // itself is therefore never applied; the largest margin shown is 1199.
                if (footer_margin >= 1200)
                {
                    footer_margin = -3200;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

        }
        /// <summary>
        /// Loaded handler. It asks the service whether a newer data version exists and only shows a
        /// notice; downloading is left to the update buttons.
        /// </summary>
        private void Master_Loaded(object sender, RoutedEventArgs e)
        {
            check_latest_update();            
        }
        /// <summary>
        /// Hides the text panels, then opens the web login site through the shell. On .NET
        /// Framework the shell hands the address to the default browser.
        /// </summary>
        public void weblogin_click(object sender, RoutedEventArgs e)
        {
            try
            {
                border_displaytext.Visibility = Visibility.Hidden;
                stack_displaytext.Visibility = Visibility.Hidden;
                Process.Start("http://www.medref.example/");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Handler for a top-level topic entry. It reads the Type from Tag, loads that Type's
        /// topics ordered by Id, and rebuilds the entry's child items, each tagged with its topic
        /// Id and wired to submenu_header_Click. When the query returns no rows, the old child
        /// items are kept.
        /// </summary>
        public void menuitem_Click(object sender, RoutedEventArgs e)
        {
            var menuitem = (MenuItem)sender;
            menuitem.IsSubmenuOpen = true;
            BrushConverter bc = new BrushConverter();
            try
            {
                // The generic list, the browser and the text panels are hidden first, so only the
                // menu's submenu is in view while the user picks a topic.
                scroll_genericlink.Visibility = Visibility.Hidden;
                stack_generic_link.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;

                brand_browser.Visibility = Visibility.Hidden;
                border_displaytext.Visibility = Visibility.Hidden;
                stack_displaytext.Visibility = Visibility.Hidden;
                // Convert.ToInt32 accepts the boxed Type taken from the menu Tag. The WEB LOGIN
                // entry has its own handler and never reaches this query.
                int menuwise = Convert.ToInt32(menuitem.Tag);
                string Submenu = "Select Id, Topic_name  from topic_mas where Type=" + menuwise + " order by Id ";
                string TableName = "topic_mas";
                DataTable dtSubmenu = _sql.Get_DataTable(Submenu, TableName);
                if (dtSubmenu.Rows.Count > 0)
                {

                    // Clearing first keeps repeated clicks from appending a second copy of every
                    // topic under the same entry.
                    menuitem.Items.Clear();
                    foreach (DataRow r in dtSubmenu.Rows)
                    {

                        MenuItem item = new MenuItem();
                        item.Height = 50;
                        item.Foreground = Brushes.White;
                        item.Background = (Brush)bc.ConvertFrom("#3e4175");
                        item.Header = r["Topic_name"].ToString();
                        item.FontSize = 12;
                        // The topic Id travels in Tag to submenu_header_Click, which passes it to
                        // General_Info.
                        item.Tag = r["Id"];
                        menuitem.Items.Add(item);
                        // The handler is attached after the item is added. A new handler is
                        // attached to each freshly built item, so no item ever carries two.
                        item.Click += submenu_header_Click;

                    }


                }
                // The brand heading, brand list and both browser panels are hidden again after the
                // submenu is built, so no earlier search result stays on screen.
                txtblock_brandhead.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                brand_browser.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Opens the chosen topic. It builds a General_Info page for the Id in Tag, shows the Main
        /// frame and navigates it there. The finally block closes and hides the clicked item even
        /// when building the page or navigating throws.
        /// </summary>
        public void submenu_header_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuitem = sender as MenuItem;
            BrushConverter bc = new BrushConverter();
            // The page background is set before the try block, so it changes even if the
            // navigation below fails.
            stack_page.Background = (Brush)bc.ConvertFrom("#f2f2f2");
            try
            {
                submenu_flag = 2;
                menuitem.IsSubmenuOpen = false;
                menuitem.Visibility = Visibility.Hidden;
                border_displaytext.Visibility = Visibility.Hidden;
                stack_displaytext.Visibility = Visibility.Hidden;
                // The page is built before the panels change. An exception from its constructor
                // skips the layout changes but still reaches the finally block.
                General_Info gen = new General_Info(Convert.ToInt32(menuitem.Tag));
                Main.Visibility = Visibility.Visible;
                Main.BorderThickness = new Thickness(1, 1, 1, 1);
                // A negative top margin pulls the frame up by 300 units from its layout slot.
                // mnu_Home_Click and display_editorial use the same offset, so topic pages and the
                // home page sit in the same place.
                Main.Margin = new Thickness(0, -300, 0, 0);
                txtblock_brandhead.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                brand_browser.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                // Navigation goes through the frame's NavigationService with the page object built
                // above.
                Main.NavigationService.Navigate(gen);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                menuitem.IsSubmenuOpen = false;
                menuitem.Visibility = Visibility.Hidden;
            }

        }

        /// <summary>
        /// Shows the Main frame with whatever page it last held and hides the search result panels;
        /// it does not navigate to a new page.
        /// </summary>
        private void Btn_Editorl_bord_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                border_displaytext.Visibility = Visibility.Hidden;
                stack_displaytext.Visibility = Visibility.Hidden;
                Main.Visibility = Visibility.Visible;

                txtblock_brandhead.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                brand_browser.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Opens the link's own absolute address through the shell, so the target is whatever
        /// NavigateUri the clicked hyperlink carries.
        /// </summary>
        private void hplink_Web_Login_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                border_displaytext.Visibility = Visibility.Hidden;
                stack_displaytext.Visibility = Visibility.Hidden;

                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// This handler and the similar RequestNavigate handlers below follow one pattern: hide the
        /// text and result panels, show Main, and navigate it to a General_Info page built from a
        /// fixed number. They differ only in that number, which is 1 here.
        /// </summary>
        private void Hplink_edtrl_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                border_displaytext.Visibility = Visibility.Hidden;
                stack_displaytext.Visibility = Visibility.Hidden;
                General_Info editorial = new General_Info(1);
                Main.Visibility = Visibility.Visible;

                txtblock_brandhead.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                brand_browser.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                Main.NavigationService.Navigate(editorial);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Same pattern as Hplink_edtrl_RequestNavigate, with the number 3 passed to General_Info.
        /// </summary>
        private void Hplink_general_info_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                border_displaytext.Visibility = Visibility.Hidden;
                stack_displaytext.Visibility = Visibility.Hidden;
                General_Info generalInfo = new General_Info(3);
                Main.Visibility = Visibility.Visible;

                txtblock_brandhead.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                brand_browser.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                Main.NavigationService.Navigate(generalInfo);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Same pattern, with the number 4 passed to General_Info. Only the order of the two
        /// browser-hiding lines differs, and that order has no effect on the result.
        /// </summary>
        private void Hplink_prsc_routn_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                border_displaytext.Visibility = Visibility.Hidden;
                stack_displaytext.Visibility = Visibility.Hidden;
                General_Info prescribingRoutine = new General_Info(4);
                Main.Visibility = Visibility.Visible;

                txtblock_brandhead.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                brand_browser.Visibility = Visibility.Hidden;
                Main.NavigationService.Navigate(prescribingRoutine);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Same pattern, with the number 5 passed to General_Info.
        /// </summary>
        private void Hplink_essen_medc_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                border_displaytext.Visibility = Visibility.Hidden;
                stack_displaytext.Visibility = Visibility.Hidden;
                General_Info essentialMedicines = new General_Info(5);
                Main.Visibility = Visibility.Visible;

                txtblock_brandhead.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                brand_browser.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                Main.NavigationService.Navigate(essentialMedicines);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Same pattern, with the number 6 passed to General_Info.
        /// </summary>
        private void Hplink_adver_drug_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                border_displaytext.Visibility = Visibility.Hidden;
                stack_displaytext.Visibility = Visibility.Hidden;
                General_Info adversedrug = new General_Info(6);
                Main.Visibility = Visibility.Visible;

                txtblock_brandhead.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                brand_browser.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                Main.NavigationService.Navigate(adversedrug);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Returns brand ids mapped to trimmed names, read in name order; an empty table gives an
        /// empty map. A duplicate brand_id makes Add throw, and a null id makes Convert throw.
        /// Either exception is caught and shown, and the map built up to that row is returned, so
        /// callers get a dictionary in every case.
        /// </summary>
        private Dictionary<int, string> GetBrand()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();

            try
            {
                string str = "Select brand_id, brand_name   from brand_mas order by brand_name";
                string str_tablename = "brand_mas";
                DataTable dt = _sql.Get_DataTable(str, str_tablename);
                if (dt.Rows.Count > 0)
                {

                    foreach (DataRow dr in dt.Rows)
                    {
                        // Names are trimmed before storing, so matching in Txt_search_KeyUp and
                        // display in listing work on text without leading or trailing spaces.
                        dic.Add(Convert.ToInt32(dr["brand_id"]), dr["brand_name"].ToString().Trim());
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            return dic;
        }


        /// <summary>
        /// Same shape as GetBrand for drug classes: id to trimmed name, read in name order. A
        /// duplicate or null id is caught and shown, and the partial map is returned.
        /// </summary>
        private Dictionary<int, string> GetdrugClass()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();

            try
            {
                string str = "Select drugClass_id, drugClass   from drugClass  order by  drugClass";
                string str_tablename = "drugClass";
                DataTable dt = _sql.Get_DataTable(str, str_tablename);
                if (dt.Rows.Count > 0)
                {

                    foreach (DataRow dr in dt.Rows)
                    {
                        dic.Add(Convert.ToInt32(dr["drugClass_id"]), dr["drugClass"].ToString().Trim());
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            return dic;
        }
        /// <summary>
        /// Same shape as GetBrand for diseases. DISTINCT removes rows where both id and name
        /// repeat. Two rows with the same id but different names still reach Add, which throws; the
        /// error is shown and the partial map is returned.
        /// </summary>
        private Dictionary<int, string> GetDisease()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();

            try
            {
                string str = "Select DISTINCT disease_id, disease_name    from disease_mas order by disease_name";
                string str_tablename = "disease_mas";
                DataTable dt = _sql.Get_DataTable(str, str_tablename);
                if (dt.Rows.Count > 0)
                {

                    foreach (DataRow dr in dt.Rows)
                    {
                        dic.Add(Convert.ToInt32(dr["disease_id"]), dr["disease_name"].ToString().Trim());
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            return dic;
        }
        /// <summary>
        /// Same shape as GetBrand for generics, keyed by Generic_id and read in generic_name order.
        /// </summary>
        private Dictionary<int, string> Getgeneric()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();

            try
            {
                string str = "Select Generic_id, generic_name    from genericmas order by generic_name";
                string str_tablename = "genericmas";
                DataTable dt = _sql.Get_DataTable(str, str_tablename);
                if (dt.Rows.Count > 0)
                {

                    foreach (DataRow dr in dt.Rows)
                    {
                        dic.Add(Convert.ToInt32(dr["Generic_id"]), dr["generic_name"].ToString().Trim());
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            return dic;
        }

        /// <summary>
        /// Filters the checked category on each key release. It reloads the whole id-to-name map,
        /// keeps the names whose lower-cased text contains the lower-cased search text, and adds
        /// each match to lst_autocomplete through addItem. Example: typing AMO matches a stored
        /// name Amoxicillin, because amoxicillin contains amo. When nothing matches, including when
        /// the box is empty, a single placeholder with key 0 is added instead.
        /// </summary>
        private void Txt_search_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Shared by all four branches. It becomes true on the first match and decides
                // between the placeholder and hiding the text panels.
                bool found = false;
                // The Main frame is hidden on every key, so typing replaces any topic page with
                // the search results.
                Main.Visibility = Visibility.Hidden;
                if (toggle_Brand.IsChecked == true)
                {
                    // The map is read from the database again on each key. Records synced while
                    // the window is open therefore show up without reopening it.
                    Dictionary<int, string> dicbrand = GetBrand();
                    stack_displaytext.Visibility = Visibility.Hidden;
                    border_browser.Visibility = Visibility.Hidden;
                    // The text is not trimmed in this branch, so a trailing space is part of the
                    // search. The Generic branch below trims it.
                    var text = (sender as TextBox).Text;
                    if (text.Length == 0)
                    {
                        lst_autocomplete.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        // With text present, the brand heading, brand list and browser from an
                        // earlier selection are hidden so that only the new matches are in view.
                        txtblock_brandhead.Visibility = Visibility.Hidden;
                        stack_brandlink.Visibility = Visibility.Hidden;
                        brand_browser.Visibility = Visibility.Hidden;
                    }

                    // The list is cleared before matching, so each keystroke shows only the
                    // current matches and never those of the previous text.
                    lst_autocomplete.Items.Clear();
                    foreach (KeyValuePair<int, string> p in dicbrand)
                    {
                        // text.Length != 0 stops an empty box from matching every name, since any
                        // string contains the empty string.
                        if (text.Length != 0 && p.Value.ToLower().Trim().Contains(text.ToLower()))
                        {
                            addItem(p.Value, p.Key);
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        // The placeholder uses key 0, so selecting it passes 0 as the id to
                        // lst_autocomplete_SelectionChanged, whose queries then find no row for
                        // that id.
                        lst_autocomplete.Items.Add(new KeyValuePair<int, string>(0, "No results found."));
                        border_browser.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        border_displaytext.Visibility = Visibility.Hidden;
                        stack_displaytext.Visibility = Visibility.Hidden;
                    }

                }
                else if (toggle_drugclass.IsChecked == true)
                {
                    // Same steps as the brand branch, using the drug class map.
                    Dictionary<int, string> dicdrugclass = GetdrugClass();
                    stack_displaytext.Visibility = Visibility.Hidden;
                    border_browser.Visibility = Visibility.Hidden;
                    var text = (sender as TextBox).Text;
                    if (text.Length == 0)
                    {
                        lst_autocomplete.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        txtblock_brandhead.Visibility = Visibility.Hidden;
                        stack_brandlink.Visibility = Visibility.Hidden;
                        brand_browser.Visibility = Visibility.Hidden;
                    }

                    lst_autocomplete.Items.Clear();
                    foreach (KeyValuePair<int, string> p in dicdrugclass)
                    {
                        if (text.Length != 0 && p.Value.ToLower().Trim().Contains(text.ToLower()))
                        {
                            addItem(p.Value, p.Key);
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        lst_autocomplete.Items.Add(new KeyValuePair<int, string>(0, "No results found."));
                        border_browser.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        border_displaytext.Visibility = Visibility.Hidden;
                        stack_displaytext.Visibility = Visibility.Hidden;
                    }
                }
                else if (toggle_disease.IsChecked == true)
                {
                    // Same matching for diseases. Unlike the brand and drug class branches, a
                    // non-empty search does not hide the brand heading, list or browser here.
                    Dictionary<int, string> dicdisease = GetDisease();
                    border_browser.Visibility = Visibility.Hidden;
                    var text = (sender as TextBox).Text;
                    if (text.Length == 0)
                    {
                        lst_autocomplete.Visibility = Visibility.Hidden;
                    }
                    lst_autocomplete.Items.Clear();
                    foreach (KeyValuePair<int, string> p in dicdisease)
                    {
                        if (text.Length != 0 && p.Value.ToLower().Trim().Contains(text.ToLower()))
                        {
                            addItem(p.Value, p.Key);
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        lst_autocomplete.Items.Add(new KeyValuePair<int, string>(0, "No results found."));
                        border_browser.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        border_displaytext.Visibility = Visibility.Hidden;
                        stack_displaytext.Visibility = Visibility.Hidden;
                    }

                }
                else if (toggle_Generic.IsChecked == true)
                {
                    // Same matching for generics, using the Generic_id map.
                    Dictionary<int, string> dicgeneric = Getgeneric();
                    border_browser.Visibility = Visibility.Hidden;
                    // Only this branch trims the search text, so spaces typed before or after the
                    // name are ignored.
                    var text = (sender as TextBox).Text.Trim();
                    if (text.Length == 0)
                    {
                        lst_autocomplete.Visibility = Visibility.Hidden;
                    }
                    lst_autocomplete.Items.Clear();
                    foreach (KeyValuePair<int, string> p in dicgeneric)
                    {
                        // The stored name is trimmed before lower-casing here, while the other
                        // branches lower-case first. Both orders give the same text.
                        if (text.Length != 0 && p.Value.Trim().ToLower().Contains(text.ToLower()))
                        {
                            addItem(p.Value, p.Key);
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        lst_autocomplete.Items.Add(new KeyValuePair<int, string>(0, "No results found."));
                        border_browser.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        border_displaytext.Visibility = Visibility.Hidden;
                        stack_displaytext.Visibility = Visibility.Hidden;
                    }
                }
                else
                {

                    // No category is checked. The result panels and the list are hidden and
                    // nothing is searched.
                    border_displaytext.Visibility = Visibility.Hidden;
                    stack_displaytext.Visibility = Visibility.Hidden;
                    lst_autocomplete.Visibility = Visibility.Hidden;

                }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

        }

        /// <summary>
        /// Appends one id-and-name pair to lst_autocomplete. SelectedValuePath Key and
        /// DisplayMemberPath Value make the list show the name while SelectedValue returns the int
        /// id that the selection handlers put in their queries.
        /// </summary>
        private void addItem(string text, int id)
        {
            try
            {
                // Every call hides all the result panels, so each added match also clears whatever
                // record view was on screen.
                scroll_genericlink.Visibility = Visibility.Hidden;
                stack_generic_link.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;

                stack_brandlink.Visibility = Visibility.Hidden;
                brand_browser.Visibility = Visibility.Hidden;
                border_displaytext.Visibility = Visibility.Hidden;
                stack_displaytext.Visibility = Visibility.Hidden;
                var tb = new TextBlock();
                tb.Text = text;
                tb.Tag = id;

                // Setting these paths on every call is harmless; they have the same values each
                // time, and items added earlier use them as well.
                lst_autocomplete.SelectedValuePath = "Key";

                lst_autocomplete.DisplayMemberPath = "Value";
                // The id goes through tb.Tag and back to int, and the name is trimmed before it
                // becomes the list item, so the list holds plain key-value pairs rather than
                // controls.
                lst_autocomplete.Items.Add(new KeyValuePair<int, string>(Convert.ToInt32(tb.Tag), tb.Text.Trim()));
                tb.Margin = new Thickness(5, 3, 2, 3);
                tb.Cursor = Cursors.Hand;
                tb.FontSize = 13;
                tb.MouseLeftButtonUp += (sender, e) =>
                {
                    txt_search.Text = (sender as TextBlock).Text;

                };
                tb.MouseEnter += (sender, e) =>
                {

                };
                tb.MouseLeave += (sender, e) =>
                {

                };
                lst_autocomplete.Visibility = Visibility.Hidden;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void hp_generic_name_RequestNavigate(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Hides the content panels and starts the sync check with user type 0.
        /// btnReview_update_Click does the same with type 1, and that value, not the Profile's
        /// user_type, is what check_versionid sends to the service.
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Main.Visibility = Visibility.Hidden;
                txtblock_brandhead.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                brand_browser.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                scroll_genericlink.Visibility = Visibility.Hidden;
                stack_generic_link.Visibility = Visibility.Hidden;
                int user_type = 0;
                // The return value is not used. Results reach the user through message boxes and
                // the window switch done when the worker completes.
                check_versionid(user_type);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Checks the user with the service before the rest of the window is built. It first opens
        /// a fixed external site to test for a network; a failure there is caught by the outer
        /// handler, shows Network Issue and returns false, so the window still loads. It then posts
        /// the Profile's id, type and key as JSON to api/getVersionCtrl. Only the two cases inside
        /// the inner catch return true.
        /// </summary>
        public bool checkvaliduser()
        {
            try
            {
                // One WebClient serves both the probe and the API post below, so both use the same
                // client settings.
                WebClient client = new WebClient();
                // Probe request. The stream is opened and closed only to learn whether a
                // connection can be made at all; nothing is read from it.
                var stream = client.OpenRead("http://www.google.com");
                stream.Close();
                DataTable maxversionctrlver_exst = _sql.Get_DataTable("select coalesce(max(VersionId),0) as  VersionId from disease_mas", "disease_mas");
                int userid = Int32.Parse(Application.Current.Properties["userid"].ToString());
                // A missing Profile row leaves id 0, type 0 and an empty key in the request body.
                DataTable dtsndr_profile = _sql.Get_DataTable("Select * from Profile where user_id=" + userid + "", "Profile");
                int senderid = 0;
                int sendertype = 0;
                string senderauthkey = "";
                if (dtsndr_profile.Rows.Count > 0)
                {
                    senderid = Convert.ToInt32(dtsndr_profile.Rows[0]["user_id"].ToString());
                    sendertype = Convert.ToInt32(dtsndr_profile.Rows[0]["user_type"].ToString());
                    senderauthkey = dtsndr_profile.Rows[0]["user_authkey"].ToString();
                }

                // The body carries type, auth_key and userid taken from the Profile row,
                // serialized with the property names of user_det_apidata.
                string serializeJSON = JsonConvert.SerializeObject(new user_det_apidata { type = sendertype, auth_key = senderauthkey, userid = Convert.ToInt32(senderid) });


                // coalesce turns an empty versionctrl table into one row holding 0, so the query
                // returns a row even on a fresh database.
                maxversionctrlver_exst = _sql.Get_DataTable("select coalesce(max(version_id),0) as  VersionId from versionctrl", "versionctrl");
                if (maxversionctrlver_exst.Rows.Count > 0)
                {
                    int maxversionctrlver_versn = Convert.ToInt32(maxversionctrlver_exst.Rows[0]["VersionId"].ToString());
                    maxversionctrlver_exst = new DataTable();
                }



                string strReturn = "";
                var myHttpClient = new HttpClient();
                DataTable computer_maxversncrl = new DataTable();
                try
                {
                    string url = websiteurl + "api/getVersionCtrl";
                    // UploadString posts the JSON. A non-success HTTP status or a transport
                    // failure throws a WebException and lands in the catch below, as does a reply
                    // that cannot be read as a DataTable.
                    strReturn = client.UploadString(url, serializeJSON);
                    DataTable dt1 = JsonConvert.DeserializeObject<DataTable>(strReturn);
                }
                catch (Exception ex1)
                {

                    // The exception text is matched exactly. WebClient reports a malformed status
                    // line with this message, and this case sends the user back to the login
                    // window.
                    if (ex1.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                    {
                        MessageBox.Show("Please Connect to Wifi.");

                        // Returning true here skips the Profile delete below, so the stored
                        // session stays in place for the next login.
                        return true;
                    }
                    else
                    {
                        // Any other failure is read as a JSON body with a "status" field, taken from
                        // the server's error reply when the request itself failed. A status of 400
                        // wipes the local profile and forces a new login.
                        if (ex1 is WebException webex && webex.Response != null)
                        {
                            using (var reader = new StreamReader(webex.Response.GetResponseStream()))
                            {
                                strReturn = reader.ReadToEnd();
                            }
                        }
                        JavaScriptSerializer js = new JavaScriptSerializer();
                        // Deserialize to dynamic yields a string-keyed dictionary, so the loop
                        // visits each top-level key and keeps the value under status. Example: a
                        // body of {"status":400} sets data to 400.
                        var obj = js.Deserialize<dynamic>(strReturn);
                        int data = 0;
                        foreach (var x in obj)
                        {
                            if (x.Key == "status")

                                data = Convert.ToInt32(x.Value);
                        }
                        // Only status 400 rejects the user. Any other status, or a body without
                        // status, falls through to return false and lets the window load.
                        if (data == 400)
                        {
                            MessageBox.Show("Un-Authorized User");
                            // Deleting every Profile row signs the user out locally.
                            // check_versionid's completion handler treats an empty Profile table
                            // the same way and shows the login window.
                            _sql.ExecuteNonQuery("Delete from  Profile");
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Reached when the probe fails or when anything outside the inner try throws. The
                // method then returns false, so the window loads without a service check.
                MessageBox.Show("Network Issue");
            }
            // Reached on success, on any error status other than 400, and after the outer catch.
            // The constructor continues in every one of these cases.
            return false;
        }
        /// <summary>
        /// Runs the sync check. After the same network probe as checkvaliduser, a BackgroundWorker
        /// reads the local version, asks the service for its version rows, compares the highest
        /// server version_id with the local maximum and asks whether to synchronize; on Yes,
        /// update_api downloads each table. The method returns false right after starting the
        /// worker, on both paths, so callers cannot read the sync result from it.
        /// </summary>
        public bool check_versionid(int user_type)
        {
            try
            {


                // The probe runs on the calling UI thread before the worker starts. A failure is
                // caught at the bottom, shows Network Issue, and no worker is started.
                WebClient client = new WebClient();
                var stream = client.OpenRead("http://www.google.com");
                stream.Close();
                int versnctrl_exst_versionId = 0;
                int versnctrl_versn = 0;
                // Set to 1 inside the worker when the versions differ; it selects which of the two
                // confirmation texts is shown.
                int reqchk = 0;
                BackgroundWorker worker = new BackgroundWorker();
                // Runs on a thread-pool thread, so changes to BusyBar are marshalled with
                // Dispatcher.Invoke. The locals declared above are captured and written by this
                // delegate.
                worker.DoWork += delegate (object o, DoWorkEventArgs ea) {                 
                    // Background priority lets the UI thread finish more urgent work before the
                    // busy text is updated.
                    BusyBar.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { BusyBar.BusyContent = String.Format(" Please Wait...."); }));


                    DataTable maxversionctrlver_exst = _sql.Get_DataTable("select coalesce(max(VersionId),0) as  VersionId from disease_mas", "disease_mas");

                    // The id is read again inside the worker from application-wide properties. A
                    // missing key throws, and the exception arrives in ea.Error in the completion
                    // handler.
                    int userid = Int32.Parse(Application.Current.Properties["userid"].ToString());
                    DataTable dtsndr_profile = _sql.Get_DataTable("Select * from Profile where user_id=" + userid + "", "Profile");
                    int senderid = 0;
                    int sendertype = 0;
                    string senderauthkey = "";
                    if (dtsndr_profile.Rows.Count > 0)
                    {
                        senderid = Convert.ToInt32(dtsndr_profile.Rows[0]["user_id"].ToString());
                        // The type comes from the button that started the check, not from the
                        // Profile row, so the same user can ask for either type of update.
                        sendertype = user_type;
                        senderauthkey = dtsndr_profile.Rows[0]["user_authkey"].ToString();
                    }
                    string serializeJSON = JsonConvert.SerializeObject(new user_det_apidata { type = sendertype, auth_key = senderauthkey, userid = Convert.ToInt32(senderid) });
                    // coalesce turns an empty versionctrl table into 0, so a fresh install
                    // compares against 0 and any server version above 0 counts as different.
                    maxversionctrlver_exst = _sql.Get_DataTable("select coalesce(max(version_id),0) as  VersionId from versionctrl", "versionctrl");
                    if (maxversionctrlver_exst.Rows.Count > 0)
                    {
                        versnctrl_exst_versionId = Convert.ToInt32(maxversionctrlver_exst.Rows[0]["VersionId"].ToString());
                        maxversionctrlver_exst = new DataTable();
                    }
                    string strReturn = "";
                    var myHttpClient = new HttpClient();
                    DataTable dt = new DataTable();
                    try
                    {

                        string url = websiteurl + "api/getVersionCtrl";
                        // The WebClient created on the UI thread is used here from the worker
                        // thread for the version request.
                        strReturn = client.UploadString(url, serializeJSON);

                    }
                    catch (Exception ex1)
                    {

                        // Same exact message test as in checkvaliduser. Here it only shows a
                        // notice and ends the worker.
                        if (ex1.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                        {
                            MessageBox.Show("Please Connect to Wifi.");
                            // Returning from DoWork ends the worker normally, so
                            // RunWorkerCompleted still runs and reopens this window or the login
                            // screen depending on Profile.
                            return;
                        }
                        // Any other request failure ends the worker with a notice; no status code
                        // is read from the reply in this method.
                        MessageBox.Show("Network Issue");
                        return;
                    }

                    JavaScriptSerializer js = new JavaScriptSerializer();
                    try
                    {
                        // A reply that is not a JSON array of rows, such as an error object, fails
                        // here and is treated as an invalid user.
                        dt = JsonConvert.DeserializeObject<DataTable>(strReturn);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Invalid User");
                        // With Profile emptied, the completion handler finds no rows and shows the
                        // login window instead of a fresh Master.
                        _sql.ExecuteNonQuery("Delete from  Profile");
                        return;
                    }
                    // An empty array leaves versnctrl_versn at 0, which counts as the same version
                    // as an empty local table.
                    if (dt.Rows.Count > 0)
                    {
                        // Takes the highest version_id among the returned rows. Example: server
                        // rows 3, 7 and 6 give 7; with a local maximum of 5 the values differ and
                        // reqchk becomes 1.
                        foreach (DataRow dr in dt.Rows)
                        {
                            int version = Convert.ToInt32(dr["version_id"].ToString());
                            versnctrl_versn = Math.Max(versnctrl_versn, version);
                        }
                        strReturn = "";
                        dt = new DataTable();
                    }
                    // Any difference counts, so a local version above the server's also leads to
                    // the synchronize prompt.
                    if (versnctrl_versn != versnctrl_exst_versionId)
                    {
                        reqchk = 1;
                    }

                    if (reqchk == 1)
                    {
                        // The prompt is shown from the worker thread, and the worker waits until
                        // the user answers.
                        MessageBoxResult resl = MessageBox.Show("Do you want to Synchronize ?", "Confirmation", MessageBoxButton.YesNo);
                        if (resl == MessageBoxResult.Yes)
                        {
                            // update_api runs on this worker thread, so the busy overlay stays up
                            // until every table has been tried or the loop stops.
                            update_api();
                        }
                    }
                    else if (reqchk == 0)
                    {
                        // When the versions match, the user is told the data is current and may
                        // still choose to synchronize.
                        MessageBoxResult resl = MessageBox.Show("Your JALDELIX Drug formulary Version is Upto-Date .Do you want to Synchronize?", "Confirmation", MessageBoxButton.YesNo);
                        if (resl == MessageBoxResult.Yes)
                        {
                            update_api();
                        }
                    }


                };

                // The completed handler runs on the UI thread. A failure in the worker is shown
                // first. A remaining profile row means the user is still valid, so a fresh Master
                // is built to reload the data and menus and this one is closed without ending the
                // application. Otherwise the login window is shown.
                worker.RunWorkerCompleted += delegate (object o, RunWorkerCompletedEventArgs ea) {
                    // Runs on the UI thread after DoWork ends, whether it returned early,
                    // finished, or threw. The overlay is cleared first in each of these cases.
                    BusyBar.IsBusy = false;
                    if (ea.Error != null)
                    {
                        // A thrown exception arrives in ea.Error and is shown. The handler still
                        // goes on to rebuild the window or show the login screen.
                        MessageBox.Show(ea.Error.ToString());
                    }
                    // Profile is the deciding state: at least one row means the session survived
                    // the check.
                    DataTable dt = _sql.Get_DataTable("Select user_id from Profile", "Profile");
                    if (dt.Rows.Count > 0)
                    {
                        // The new Master runs its whole constructor again, including the user
                        // check and the menu build, so synced data shows up in the menus and
                        // labels.
                        Master mw = new Master();
                        // The new window becomes the application's main window before this one
                        // closes, so the application keeps a main window throughout.
                        Application.Current.MainWindow = mw;
                        mw.Show();

                        dispatcherTimer_FooterMove.Stop();
                        // Window_Closing shuts the whole application down, so it is detached here
                        // before Close. Left attached, closing this window would also end the new
                        // Master.
                        Closing -= Window_Closing;
                        this.Close();
                    }
                    else
                    {
                        // With no Profile row, the login window is shown and this one is only
                        // hidden, so its Closing handler, which would end the application, does
                        // not run.
                        MainWindow mw = new MainWindow();
                        mw.Show();
                        this.Hide();
                    }
                };
                // The busy overlay is shown before the worker starts and cleared in the completion
                // handler.
                BusyBar.IsBusy = true;
                worker.RunWorkerAsync();
            }
            catch (Exception)
            {

                MessageBox.Show("Network Issue");
            }
            // Reached both after starting the worker and after a failed probe.
            return false;
        }


        /// <summary>
        /// Downloads the server data table by table in the fixed order of tblname, with one _sql
        /// call per name. The order matters because a stopping result ends the loop and skips every
        /// later table. Each call gets the Profile's id, type and key plus websiteurl. A result of
        /// 0 shows Invalid Connection and stops, 2 stops without a message, and any other value
        /// moves on to the next name.
        /// </summary>
        private void update_api()
        {
            try
            {
                // The names are shown in the busy text and matched by index below; their positions
                // decide which download runs at each step.
                string[] tblname = new string[] { "Disease", "Generic", "Brand", "Brand Presentation", "DrugClass", "versionctrl", "Generic DrugClass", "Manufacturer", "Topic" };
                string[] result = { };
                int i = 0;
                // Runs on check_versionid's worker thread. A missing userid property throws here
                // and is caught below, so no table is fetched.
                int userid = Int32.Parse(Application.Current.Properties["userid"].ToString());
                DataTable dtsndr_profile = _sql.Get_DataTable("Select * from Profile where user_id=" + userid + "", "Profile");
                int senderid = 0;
                int sendertype = 0;
                string senderauthkey = "";
                if (dtsndr_profile.Rows.Count > 0)
                {
                    senderid = Convert.ToInt32(dtsndr_profile.Rows[0]["user_id"].ToString());
                    // Here the type is the Profile's user_type, not the value check_versionid was
                    // given by the button.
                    sendertype = Convert.ToInt32(dtsndr_profile.Rows[0]["user_type"].ToString());
                    senderauthkey = dtsndr_profile.Rows[0]["user_authkey"].ToString();
                }
                // The loop bound covers indexes 0 to 8, one per name in tblname.
                for (i = 0; i <= tblname.Length - 1; i++)
                {
                    // Invoke is synchronous, so the lambda reads tblname[i] before the loop moves
                    // on, and the busy text names the table being fetched. Example: at i = 3 the
                    // text becomes Updating Brand Presentation.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        BusyBar.BusyContent = " Updating  " + tblname[i];
                    }));

                    // Each branch compares the current name with a fixed index, so branch k
                    // handles tblname[k]. Renaming or reordering the array changes which download
                    // runs at each step.
                    if (tblname[i] == (tblname[0]))
                    {
                        // Disease is fetched first. If it stops the loop, nothing else is
                        // downloaded, versionctrl included.
                        int diseasecnt = _sql.Gettingdisease_api(senderid, sendertype, senderauthkey, websiteurl);
                        if (diseasecnt == 0)
                        {
                            MessageBox.Show("Invalid Connection");
                            // break leaves the for loop, so the remaining tables in the array are
                            // not downloaded.
                            break;
                        }
                        else if (diseasecnt == 2)
                        {
                            break;
                        }
                        continue;
                    }
                    else if (tblname[i] == (tblname[1]))
                    {
                        // Second step, generics. It runs only if the disease download returned a
                        // value other than 0 or 2.
                        int genericcnt = _sql.GetGeneric_api(senderid, sendertype, senderauthkey, websiteurl);
                        if (genericcnt == 0)
                        {
                            MessageBox.Show("Invalid Connection");
                            break;
                        }
                        else if (genericcnt == 2)
                        {
                            break;
                        }
                        continue;
                    }
                    else if (tblname[i] == (tblname[2]))
                    {
                        // Third step, brands. The same 0 and 2 results stop the loop.
                        int brandcnt = _sql.GetBrand_api(senderid, sendertype, senderauthkey, websiteurl);
                        if (brandcnt == 0)
                        {
                            MessageBox.Show("Invalid Connection");
                            break;
                        }
                        else if (brandcnt == 2)
                        {
                            break;
                        }
                        continue;
                    }
                    else if (tblname[i] == (tblname[3]))
                    {
                        // Fourth step, brand presentations.
                        int brandpresCnt = _sql.GetBrandpresn_api(senderid, sendertype, senderauthkey, websiteurl);
                        if (brandpresCnt == 0)
                        {
                            MessageBox.Show("Invalid Connection");
                            break;
                        }
                        else if (brandpresCnt == 2)
                        {
                            break;
                        }
                        continue;
                    }
                    else if (tblname[i] == (tblname[4]))
                    {
                        // Fifth step, drug classes.
                        int drugclassCnt = _sql.GetDrugClass_api(senderid, sendertype, senderauthkey, websiteurl);
                        if (drugclassCnt == 0)
                        {
                            MessageBox.Show("Invalid Connection");
                            break;
                        }
                        else if (drugclassCnt == 2)
                        {
                            break;
                        }
                        continue;
                    }
                    else if (tblname[i] == (tblname[5]))
                    {
                        // versionctrl comes sixth, after the five data downloads. The local
                        // version can therefore only change once those five returned a value other
                        // than 0 or 2. Example: a brand download returning 0 stops the loop before
                        // this step, so the next check still finds the versions different.
                        int versionCtrlCnt = _sql.versnctrl_api(senderid, sendertype, senderauthkey, websiteurl);
                        if (versionCtrlCnt == 0)
                        {
                            MessageBox.Show("Invalid Connection");
                            break;
                        }
                        else if (versionCtrlCnt == 2)
                        {
                            break;
                        }
                        continue;
                    }
                    else if (tblname[i] == (tblname[6]))
                    {
                        // Seventh step, the generic to drug class links that the drug class views
                        // join through.
                        int genDrugclass = _sql.Getgendrugclass_api(senderid, sendertype, senderauthkey, websiteurl);
                        if (genDrugclass == 0)
                        {
                            MessageBox.Show("Invalid Connection");
                            break;
                        }
                        else if (genDrugclass == 2)
                        {
                            break;
                        }
                        continue;
                    }
                    else if (tblname[i] == (tblname[7]))
                    {
                        // Eighth step, manufacturers.
                        int manfCnt = _sql.GetManufacturer_api(senderid, sendertype, senderauthkey, websiteurl);
                        if (manfCnt == 0)
                        {
                            MessageBox.Show("Invalid Connection");
                            break;
                        }
                        else if (manfCnt == 2)
                        {
                            break;
                        }
                        continue;
                    }
                    else if (tblname[i] == (tblname[8]))
                    {
                        // Last step, topics. No step follows, so its result only decides whether
                        // Invalid Connection is shown.
                        int TopicCnt = _sql.GetTopic_api(senderid, sendertype, senderauthkey, websiteurl);
                        if (TopicCnt == 0)
                        {
                            MessageBox.Show("Invalid Connection");
                            break;
                        }
                        else if (TopicCnt == 2)
                        {
                            break;
                        }
                        continue;
                    }

                }


            }

            catch (Exception ex)
            {
                // Any exception in the loop ends the whole download at that table, and its text is
                // shown from the worker thread.
                MessageBox.Show(ex.ToString());
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

        }

        private void btn_import_diseasemas_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btn_closepopup_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Same pattern as the other General_Info links, with the number 2. Unlike those, it leaves
        /// border_browser at its current visibility.
        /// </summary>
        private void hplink_contribtor_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                border_displaytext.Visibility = Visibility.Hidden;
                stack_displaytext.Visibility = Visibility.Hidden;
                General_Info contributors = new General_Info(2);
                Main.Visibility = Visibility.Visible;

                txtblock_brandhead.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                brand_browser.Visibility = Visibility.Hidden;
                Main.NavigationService.Navigate(contributors);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void richtxt_generic_disease_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click on the rich text box sets its border to black.
            richtxt_generic_disease.BorderBrush = Brushes.Black;
        }

        /// <summary>
        /// Shows the record chosen in lst_autocomplete for the checked category. SelectedValue is
        /// the id from the item's Key, and Convert.ToInt32 turns a null selection, as after
        /// Items.Clear, into 0. Brand and disease records show their stored HTML, a drug class
        /// lists its generics as links, and a generic shows its HTML beside a list of its brands.
        /// </summary>
        private void lst_autocomplete_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The list is hidden first, so picking an item always closes it, even when no
                // record view follows.
                lst_autocomplete.Visibility = Visibility.Hidden;
                string filename = "";
                int selectedval = Convert.ToInt32(lst_autocomplete.SelectedValue);

                string strbuilder = "";

                // Only the brand branch checks SelectedIndex, so a cleared selection skips the
                // brand query. The other branches query with 0, which shows nothing when no row
                // has that id.
                if (toggle_Brand.IsChecked == true && lst_autocomplete.SelectedIndex != -1)
                {
                    strbuilder = "Select html_doc from brand_mas where brand_id=" + selectedval + "";
                    string Tablename = "brand_mas";
                    DataTable dtupdate = _sql.Get_DataTable(strbuilder, Tablename);
                    if (dtupdate.Rows.Count > 0)
                    {
                        txtblock_brandhead.Visibility = Visibility.Hidden;
                        stack_brandlink.Visibility = Visibility.Hidden;
                        scroll_genericlink.Visibility = Visibility.Hidden;
                        stack_generic_link.Visibility = Visibility.Hidden;
                        string fileloc = "";
                        // html_doc holds the whole page as text. It is written to a fixed file
                        // under the Documents folder, replacing the previous page, because the
                        // browser control is given a file address.
                        fileloc = dtupdate.Rows[0]["html_doc"].ToString();
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        filename = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        // A StreamWriter with no encoding argument writes UTF-8. The file is
                        // closed before Source is set, so the browser reads the finished content.
                        System.IO.StreamWriter file = new System.IO.StreamWriter(System.IO.Path.Combine(path, "JALDELIX_html.html"));
                        file.Write(fileloc);
                        file.Close();

                        brand_browser.Visibility = Visibility.Visible;
                        // Joining with a forward slash still gives a valid file URI from a Windows
                        // path, since Uri accepts mixed separators in an absolute path.
                        brand_browser.Source = new Uri(filename + "/" + "JALDELIX_html.html");
                        // Brand and disease pages take 1300 units of width with no margin, while
                        // generic pages use a narrower width to make room for the brand list.
                        brand_browser.Width = 1300;
                        border_browser.Visibility = Visibility.Visible;
                        brand_browser.Margin = new Thickness(0, 0, 0, 0);
                    }

                }
                else if (toggle_disease.IsChecked == true)
                {
                    // disease_treatment is selected as well, but only html_doc is written to the
                    // page file.
                    strbuilder = "Select disease_treatment,html_doc from disease_mas where disease_id=" + selectedval + "";
                    string Tablename = "disease_mas";
                    DataTable dtupdate = _sql.Get_DataTable(strbuilder, Tablename);
                    if (dtupdate.Rows.Count > 0)
                    {
                        string fileloc = "";
                        stack_brandlink.Visibility = Visibility.Hidden;
                        scroll_genericlink.Visibility = Visibility.Hidden;
                        stack_generic_link.Visibility = Visibility.Hidden;

                        fileloc = dtupdate.Rows[0]["html_doc"].ToString();
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        filename = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        System.IO.StreamWriter file = new System.IO.StreamWriter(System.IO.Path.Combine(path, "JALDELIX_html.html"));
                        file.Write(fileloc);
                        file.Close();

                        brand_browser.Visibility = Visibility.Visible;
                        brand_browser.Source = new Uri(filename + "/" + "JALDELIX_html.html");
                        border_browser.Visibility = Visibility.Visible;
                        brand_browser.Width = 1300;
                        brand_browser.Margin = new Thickness(0, 0, 0, 0);

                    }
                }
                else if (toggle_drugclass.IsChecked == true)
                {
                    // Earlier generic links are removed before the query, so even an empty result
                    // leaves no old links behind.
                    stack_generic_link.Children.Clear();
                    // Joins generic_drugclass to genericmas and drugclass, giving one row per
                    // generic linked to the chosen class.
                    strbuilder = "select g.generic_name,g.Generic_id,d.drugclass from generic_drugclass c inner join genericmas  g on g.generic_ID=c.genericID"
               + " inner join drugclass d on d.drugClass_id =c.drugClass where d.drugClass_id='" + selectedval + "'";
                    string Tablename = "generic_drugclass";
                    DataTable dtupdate = _sql.Get_DataTable(strbuilder, Tablename);
                    if (dtupdate.Rows.Count > 0)
                    {
                        txtblock_brandhead.Visibility = Visibility.Hidden;
                        stack_brandlink.Visibility = Visibility.Hidden;
                        // The generic link panel and its scroll area replace the browser for this
                        // category, so brand_browser is hidden below.
                        scroll_genericlink.Visibility = Visibility.Visible;
                        stack_generic_link.Visibility = Visibility.Visible;
                        stack_generic_link.Width = 1300;
                        brand_browser.Visibility = Visibility.Hidden;
                        for (int dr = 0; dr < dtupdate.Rows.Count; dr++)
                        {

                            TextBlock textblockgenericname = new System.Windows.Controls.TextBlock();
                            textblockgenericname.Name = "txtblock_genericnamelink";
                            textblockgenericname.FontSize = 15;
                            textblockgenericname.HorizontalAlignment = HorizontalAlignment.Left;
                            textblockgenericname.VerticalAlignment = VerticalAlignment.Center;
                            textblockgenericname.TextAlignment = TextAlignment.Left;
                            textblockgenericname.TextWrapping = TextWrapping.Wrap;
                            textblockgenericname.Height = 45;
                            textblockgenericname.Width = 450;
                            textblockgenericname.Margin = new Thickness(5, 5, 5, 0);
                            textblockgenericname.Padding = new Thickness(0, 5, 0, 0);
                            // Rows alternate backgrounds by index parity: rows 0, 2 and 4 get
                            // light gray, and rows 1 and 3 get white.
                            if (dr % 2 == 0)
                            {
                                textblockgenericname.Background = Brushes.LightGray;
                            }
                            else
                            {
                                textblockgenericname.Background = Brushes.White;
                            }
                            textblockgenericname.Foreground = Brushes.Black;
                            Hyperlink hp_genlink = new Hyperlink();
                            // The generic's name becomes the text of a hyperlink inside the row.
                            hp_genlink.Inlines.Add(dtupdate.Rows[dr]["generic_name"].ToString() + "\n\r");
                            textblockgenericname.Inlines.Add(hp_genlink);
                            hp_genlink.TextDecorations = null;
                            hp_genlink.FontWeight = FontWeights.DemiBold;
                            stack_generic_link.Children.Add(textblockgenericname);
                            hp_genlink.Name = "hp_genlink";
                            hp_genlink.Foreground = Brushes.Black;
                            // Tag holds Generic_id, which hp_genlinkClickHandler_Click reads to
                            // load that generic's page and its brands.
                            hp_genlink.Tag = Convert.ToInt32(dtupdate.Rows[dr]["Generic_id"].ToString());
                            hp_genlink.Click += hp_genlinkClickHandler_Click;
                            hp_genlink.BaselineAlignment = BaselineAlignment.Center;
                        }
                        // The outer border is shown only when the class has at least one generic;
                        // an empty class leaves the view hidden.
                        border_browser.Visibility = Visibility.Visible;
                    }
                }
                else if (toggle_Generic.IsChecked == true)
                {
                    // Generic_id is selected back from the row so the brand query below uses the
                    // stored value.
                    strbuilder = "Select Generic_id,html_doc from genericmas where Generic_id=" + selectedval + "";
                    string Tablename = "genericmas";
                    // The brand panel is emptied first, so links from an earlier generic do not
                    // pile up.
                    stack_brandlink.Children.Clear();
                    DataTable dtgenname = _sql.Get_DataTable(strbuilder, Tablename);
                    DataTable dtbrd = new DataTable();
                    // Checking the row count first keeps Rows[0] from throwing when the id has no
                    // generic.
                    if (dtgenname.Rows.Count > 0)
                    {
                        // Brands are fetched only when the generic exists. Otherwise dtbrd stays
                        // an empty table, so no brand links are added.
                        dtbrd = _sql.Get_DataTable("select brand_id,brand_name from brand_mas where generic_id=" + dtgenname.Rows[0]["Generic_id"] + "", "brand_mas");
                    }
                    // The HTML view and brand list are built only for an existing generic;
                    // otherwise the panels stay as they were.
                    if (dtgenname.Rows.Count > 0)
                    {
                        scroll_genericlink.Visibility = Visibility.Hidden;
                        stack_generic_link.Visibility = Visibility.Hidden;
                        string fileloc = "";
                        fileloc = dtgenname.Rows[0]["html_doc"].ToString();
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        filename = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        System.IO.StreamWriter file = new System.IO.StreamWriter(System.IO.Path.Combine(path, "JALDELIX_html.html"));
                        file.Write(fileloc);
                        file.Close();
                        brand_browser.Visibility = Visibility.Visible;
                        brand_browser.Width = 900;
                        // The browser is set to 900 units with a -400 left margin, unlike the
                        // full-width brand view, and stack_brandlink is shown alongside it.
                        brand_browser.Margin = new Thickness(-400, 0, 20, 0);
                        brand_browser.Source = new Uri(filename + "/" + "JALDELIX_html.html");
                        TextBlock textblockbrandused = new System.Windows.Controls.TextBlock();
                        textblockbrandused.Margin = new Thickness(5, 0, 0, 0);
                        // The BRANDS heading is added before the brand rows, so it is the first
                        // child of stack_brandlink.
                        textblockbrandused.Text = "BRANDS\n\r";
                        textblockbrandused.FontSize = 15;
                        textblockbrandused.FontWeight = FontWeights.DemiBold;
                        textblockbrandused.Background = Brushes.White;
                        stack_brandlink.Children.Add(textblockbrandused);
                        // A generic with no brands still gets the heading, with no rows under it.
                        for (int dr = 0; dr < dtbrd.Rows.Count; dr++)
                        {

                            TextBlock textblockbrand = new System.Windows.Controls.TextBlock();
                            textblockbrand.FontSize = 15;
                            textblockbrand.HorizontalAlignment = HorizontalAlignment.Left;
                            textblockbrand.VerticalAlignment = VerticalAlignment.Center;
                            textblockbrand.TextAlignment = TextAlignment.Left;
                            textblockbrand.FontWeight = FontWeights.DemiBold;
                            textblockbrand.Padding = new Thickness(0, 5, 0, 0);
                            textblockbrand.TextWrapping = TextWrapping.Wrap;
                            textblockbrand.Height = 45;
                            textblockbrand.Width = 400;
                            textblockbrand.Margin = new Thickness(-115, 5, 5, 5);
                            if (dr % 2 == 0)
                            {
                                textblockbrand.Background = Brushes.LightGray;
                            }
                            else
                            {
                                textblockbrand.Background = Brushes.White;
                            }
                            textblockbrand.Foreground = Brushes.Black;
                            Hyperlink hp_brand = new Hyperlink();
                            hp_brand.Inlines.Add(dtbrd.Rows[dr]["brand_name"].ToString().ToUpper() + "\n\r");
                            // Tag holds brand_id, which hp_brandnameClickHandler_Click reads to
                            // load that brand's page.
                            hp_brand.Tag = Convert.ToInt32(dtbrd.Rows[dr]["brand_id"].ToString());
                            hp_brand.Name = "hp_brandname";
                            hp_brand.FontSize = 15;
                            hp_brand.TextDecorations = null;
                            hp_brand.Foreground = Brushes.Black;
                            textblockbrand.Inlines.Add(hp_brand);
                            stack_brandlink.Children.Add(textblockbrand);
                            // The handler is attached after the row is added. Rows rebuilt on a
                            // later selection get their own handlers, since the panel was cleared
                            // above.
                            hp_brand.Click += hp_brandnameClickHandler_Click;
                        }
                        txtblock_brandhead.Visibility = Visibility.Visible;
                        stack_brandlink.Visibility = Visibility.Visible;
                        // A negative top margin pulls stack_brandlink up by 805 units from its
                        // layout slot.
                        stack_brandlink.Margin = new Thickness(0, -805, 0, 0);
                        txtblock_brandhead.Text = "BRANDS\n\r";
                        border_browser.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    border_displaytext.Visibility = Visibility.Hidden;
                    stack_displaytext.Visibility = Visibility.Hidden;
                    lst_autocomplete.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Brand link handler. It reads brand_id from the hyperlink's Tag, loads that brand's
        /// html_doc, writes it over the shared page file and shows it at full width, hiding the
        /// brand list it was clicked from. When no row matches, the view is left unchanged.
        /// </summary>
        private void hp_brandnameClickHandler_Click(object sender, EventArgs e)
        {
            try
            {
                Hyperlink hy = sender as Hyperlink;
                string filename = "";
                lst_autocomplete.Visibility = Visibility.Hidden;
                string query = "";
                // The Tag was stored as an int when the link was built, so the conversion only
                // unboxes it.
                query = "Select html_doc from brand_mas where brand_id=" + Convert.ToInt32(hy.Tag) + "";
                string Tablename = "brand_mas";
                DataTable dtquery = _sql.Get_DataTable(query, Tablename);
                if (dtquery.Rows.Count > 0)
                {
                    // The brand list is hidden, so the brand page replaces the generic page and
                    // its list in the same browser.
                    txtblock_brandhead.Visibility = Visibility.Hidden;
                    stack_brandlink.Visibility = Visibility.Hidden;
                    string fileloc = "";
                    fileloc = dtquery.Rows[0]["html_doc"].ToString();
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    filename = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    System.IO.StreamWriter file = new System.IO.StreamWriter(System.IO.Path.Combine(path, "JALDELIX_html.html"));
                    file.Write(fileloc);
                    file.Close();

                    brand_browser.Visibility = Visibility.Visible;
                    brand_browser.Width = 1300;
                    brand_browser.Margin = new Thickness(0, 0, 0, 0);
                    brand_browser.Source = new Uri(filename + "/" + "JALDELIX_html.html");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Generic link handler for the drug class lists. It loads the generic's HTML into the
        /// browser and rebuilds stack_brandlink with a heading and one link per brand of that
        /// generic. The heading is added even when the generic row is missing, but the panel is
        /// made visible only when the row exists.
        /// </summary>
        private void hp_genlinkClickHandler_Click(object sender, EventArgs e)
        {
            try
            {
                BrushConverter bc = new BrushConverter();
                // Clearing first drops the brand rows of any earlier generic before the new
                // heading is added.
                stack_brandlink.Children.Clear();
                int genericid = Convert.ToInt32((sender as Hyperlink).Tag);
             
                string filename = "";
                // generic_name is selected along with the id and page, though only the id and page
                // are read below.
                string strbuilder = "Select Generic_id,generic_name,html_doc from genericmas where Generic_id=" + genericid + "";
                string tablename = "genericmas";
                DataTable dtgenname = _sql.Get_DataTable(strbuilder, tablename);
                DataTable dtbrd = new DataTable();
                // The brand query runs only for an existing generic; otherwise dtbrd stays an
                // empty table.
                if (dtgenname.Rows.Count > 0)
                {
                    dtbrd = _sql.Get_DataTable("select brand_id,brand_name from brand_mas where generic_id=" + dtgenname.Rows[0]["Generic_id"] + "", "brand_mas");
                }

                // This heading is built in code and sits inside stack_brandlink, while
                // txtblock_brandhead is hidden below.
                TextBlock tgenname = new TextBlock();
                tgenname.Margin = new Thickness(5, 0, 0, 0);
                tgenname.Text = "BRANDS\n\r";
                tgenname.FontSize = 15;
                txtblock_brandhead.VerticalAlignment = VerticalAlignment.Center;
                tgenname.Background = (Brush)bc.ConvertFrom("#3e4175");
                tgenname.Foreground = Brushes.White;
                tgenname.Padding = new Thickness(20, 10, 0, 0);
                tgenname.Height = 40;
                stack_brandlink.Children.Add(tgenname);
                // The page file is written and the browser shown only for an existing generic; the
                // drug class list is hidden to make room for it.
                if (dtgenname.Rows.Count > 0)
                {
                    scroll_genericlink.Visibility = Visibility.Hidden;
                    stack_generic_link.Visibility = Visibility.Hidden;
                    string fileloc = "";
                    fileloc = dtgenname.Rows[0]["html_doc"].ToString();
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    filename = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    System.IO.StreamWriter file = new System.IO.StreamWriter(System.IO.Path.Combine(path, "JALDELIX_html.html"));
                    file.Write(fileloc);
                    file.Close();
                    brand_browser.Visibility = Visibility.Visible;
                    brand_browser.Width = 900;
                    // Same 900-unit width and -400 left margin as the generic view in
                    // lst_autocomplete_SelectionChanged, so the brand list fits beside the page.
                    brand_browser.Margin = new Thickness(-400, 0, 20, 0);
                    brand_browser.Source = new Uri(filename + "/" + "JALDELIX_html.html");
                    // One link row per brand of this generic, in the order the query returns them.
                    for (int dr = 0; dr < dtbrd.Rows.Count; dr++)
                    {

                        TextBlock textblockbrand = new System.Windows.Controls.TextBlock();
                        textblockbrand.FontSize = 15;
                        textblockbrand.HorizontalAlignment = HorizontalAlignment.Left;
                        textblockbrand.VerticalAlignment = VerticalAlignment.Center;
                        textblockbrand.TextAlignment = TextAlignment.Left;
                        textblockbrand.FontWeight = FontWeights.DemiBold;
                        textblockbrand.Padding = new Thickness(0, 5, 0, 0);
                        textblockbrand.TextWrapping = TextWrapping.Wrap;
                        textblockbrand.Height = 35;
                        textblockbrand.Width = 400;
                        textblockbrand.Margin = new Thickness(5, 5, 5, 5);
                        // Even rows and odd rows take two fixed colours, so neighbouring brands
                        // are easy to tell apart.
                        if (dr % 2 == 0)
                        {
                            textblockbrand.Background = (Brush)bc.ConvertFrom("#f8f2dc");
                        }
                        else
                        {
                            textblockbrand.Background = (Brush)bc.ConvertFrom("#f2f2f2");
                        }
                        textblockbrand.Foreground = Brushes.Black;
                        Hyperlink hp_brand = new Hyperlink();
                        hp_brand.Inlines.Add(dtbrd.Rows[dr]["brand_name"].ToString().ToUpper() + "\n\r");
                        hp_brand.Tag = Convert.ToInt32(dtbrd.Rows[dr]["brand_id"].ToString());
                        hp_brand.Name = "hp_brandname";
                        hp_brand.FontSize = 15;
                        hp_brand.TextDecorations = null;
                        hp_brand.Foreground = Brushes.Black;
                        textblockbrand.Inlines.Add(hp_brand);
                        stack_brandlink.Children.Add(textblockbrand);
                        // Each brand link opens that brand's page through
                        // hp_brandnameClickHandler_Click, replacing this generic view.
                        hp_brand.Click += hp_brandnameClickHandler_Click;
                    }
                    // The static heading stays hidden here, since this handler adds its own
                    // heading as the first child of the panel.
                    txtblock_brandhead.Visibility = Visibility.Hidden;
                    stack_brandlink.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Shows the current user's profile page in Main, hiding every search and record panel
        /// first. The id comes from application-wide properties, and a missing key throws out of
        /// the handler.
        /// </summary>
        private void btn_UserProfile_Click(object sender, RoutedEventArgs e)
        {
            int userid = Int32.Parse(Application.Current.Properties["userid"].ToString());
            border_displaytext.Visibility = Visibility.Hidden;
            stack_displaytext.Visibility = Visibility.Hidden;
            Main.Visibility = Visibility.Visible;
            Main.BorderThickness = new Thickness(0, 0, 0, 0);

            txtblock_brandhead.Visibility = Visibility.Hidden;
            stack_brandlink.Visibility = Visibility.Hidden;
            stack_generic_link.Visibility = Visibility.Hidden;
            scroll_genericlink.Visibility = Visibility.Hidden;
            brand_browser.Visibility = Visibility.Hidden;
            border_browser.Visibility = Visibility.Hidden;
            // UserProfile receives the id directly, so it does not read the application properties
            // itself.
            Main.NavigationService.Navigate(new UserProfile(userid));
        }

        /// <summary>
        /// SystemKey holds a key only when the event's Key is Key.System, as when Alt is held. The
        /// bounds check keeps the index below Items.Count: with 5 items at index 4, 4 + 1 &lt; 5 is
        /// false and the last item stays selected.
        /// </summary>
        private void lst_autocomplete_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.SystemKey == Key.Down)
            {
                if (lst_autocomplete.SelectedIndex + 1 < lst_autocomplete.Items.Count)
                {
                    lst_autocomplete.SelectedIndex++;
                }
            }
        }
        /// <summary>
        /// Same test on SystemKey as the Down handler. At index 0, -1 &gt; -1 is false, so the
        /// first item stays selected.
        /// </summary>
        private void lst_autocomplete_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.SystemKey == Key.Up)
            {
                if (lst_autocomplete.SelectedIndex - 1 > -1)
                {
                    lst_autocomplete.SelectedIndex--;
                }
            }
        }



        /// <summary>
        /// Makes disease the active category. It colours this toggle, unchecks the other three,
        /// resets their borders and backgrounds, and calls listing() to fill lstcombobox with all
        /// diseases. The toggle is set checked before the test below, so clicking an already
        /// checked toggle keeps it checked rather than clearing it.
        /// </summary>
        private void toggle_disease_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                lstcombobox.IsDropDownOpen = true;
                BrushConverter brushconverter = new BrushConverter();
                // Each toggle has its own fixed highlight colour, set here and reset to white by
                // the other three toggle handlers.
                toggle_disease.Background = (Brush)brushconverter.ConvertFrom("#3c769c");
                scroll_genericlink.Visibility = Visibility.Hidden;
                stack_generic_link.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                brand_browser.Visibility = Visibility.Hidden;
                border_displaytext.Visibility = Visibility.Hidden;
                stack_displaytext.Visibility = Visibility.Hidden;
                txtblock_brandhead.Visibility = Visibility.Hidden;
                // Forcing IsChecked to true before the test means the sender's IsChecked below
                // reads true, so the selected-category steps run.
                toggle_disease.IsChecked = true;
                Main.Visibility = Visibility.Hidden;
                if ((sender as ToggleButton).IsChecked.Value == true)
                {
                    toggle_disease.IsEnabled = true;
                    lbl_toggle_Disease.Foreground = Brushes.White;
                    lbl_toggle_drugclass.Foreground = Brushes.Black;
                    lbl_toggle_generic.Foreground = Brushes.Black;
                    lbl_toggle_brand.Foreground = Brushes.Black;

                    lbl_toggle_drugclass.FontWeight = FontWeights.DemiBold;
                    lbl_toggle_brand.FontWeight = FontWeights.DemiBold;
                    lbl_toggle_generic.FontWeight = FontWeights.DemiBold;
                    toggle_Generic.IsChecked = false;
                    toggle_Brand.IsChecked = false;
                    toggle_drugclass.IsChecked = false;

                    // listing() tests disease first, so disease wins as long as its toggle is
                    // checked, whatever the state of the others.
                    listing();




                    // A thicker border marks the active toggle; the other three are reset to the
                    // thin border.
                    toggle_disease.BorderThickness = new Thickness(3);
                    toggle_drugclass.BorderThickness = new Thickness(1);
                    toggle_Generic.BorderThickness = new Thickness(1);
                    toggle_Brand.BorderThickness = new Thickness(1);
                    toggle_drugclass.Background = Brushes.White;
                    toggle_Generic.Background = Brushes.White;
                    toggle_Brand.Background = Brushes.White;

                    // The drop-down is opened again after listing() so it stays open once the
                    // toggles have been restyled.
                    lstcombobox.IsDropDownOpen = true;
                }

                else
                {
                    toggle_disease.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Same steps for the generic category. Unlike toggle_disease_Click it has no try block, so
        /// an exception from listing() leaves this handler.
        /// </summary>
        private void toggle_Generic_Click(object sender, RoutedEventArgs e)
        {
           
            lstcombobox.IsDropDownOpen = true; 
            BrushConverter brushconverter = new BrushConverter();
            toggle_Generic.Background = (Brush)brushconverter.ConvertFrom("#c3384b");
            scroll_genericlink.Visibility = Visibility.Hidden;
            stack_generic_link.Visibility = Visibility.Hidden;
            border_browser.Visibility = Visibility.Hidden;
            stack_brandlink.Visibility = Visibility.Hidden;
            brand_browser.Visibility = Visibility.Hidden;
            // Forced checked for the same reason as in toggle_disease_Click.
            toggle_Generic.IsChecked = true;
            border_displaytext.Visibility = Visibility.Hidden;
            stack_displaytext.Visibility = Visibility.Hidden;
            txtblock_brandhead.Visibility = Visibility.Hidden;
            Main.Visibility = Visibility.Hidden;
            if ((sender as ToggleButton).IsChecked.Value == true)
            {
                toggle_disease.IsChecked = false;
                toggle_Generic.IsEnabled = true;
                lbl_toggle_drugclass.Foreground = Brushes.White;
                lbl_toggle_brand.Foreground = Brushes.Black;
                lbl_toggle_Disease.Foreground = Brushes.Black;
                lbl_toggle_drugclass.Foreground = Brushes.Black;

                lbl_toggle_drugclass.FontWeight = FontWeights.DemiBold;
                lbl_toggle_brand.FontWeight = FontWeights.DemiBold;
                lbl_toggle_generic.FontWeight = FontWeights.DemiBold;
                lbl_toggle_generic.Foreground = Brushes.White;
                toggle_Brand.IsChecked = false;
                toggle_drugclass.IsChecked = false;

                // listing() tests disease before generic, so toggle_disease must already be
                // unchecked above, as it is, or the disease list would load instead.
                listing();


                // The border widths mark this toggle as the active one.
                toggle_Generic.BorderThickness = new Thickness(3);
                toggle_drugclass.BorderThickness = new Thickness(1);
                toggle_disease.BorderThickness = new Thickness(1);
                toggle_Brand.BorderThickness = new Thickness(1);

                toggle_drugclass.Background = Brushes.White;
                toggle_disease.Background = Brushes.White;
                toggle_Brand.Background = Brushes.White;

                lstcombobox.IsDropDownOpen = true;
                

            }

            else
            {
                toggle_Generic.IsChecked = false;
            }
        }

        /// <summary>
        /// Same steps for the brand category, with its own highlight colour.
        /// </summary>
        private void toggle_Brand_Click(object sender, RoutedEventArgs e)
        {  
            lstcombobox.IsDropDownOpen = true;
            
            BrushConverter brushconverter = new BrushConverter();
            toggle_Brand.Background = (Brush)brushconverter.ConvertFrom("#54b246");
            scroll_genericlink.Visibility = Visibility.Hidden;
            stack_generic_link.Visibility = Visibility.Hidden;
            border_browser.Visibility = Visibility.Hidden;
            stack_brandlink.Visibility = Visibility.Hidden;
            brand_browser.Visibility = Visibility.Hidden;
            border_displaytext.Visibility = Visibility.Hidden;
            stack_displaytext.Visibility = Visibility.Hidden;
            txtblock_brandhead.Visibility = Visibility.Hidden;

            // Forced checked for the same reason as in toggle_disease_Click.
            toggle_Brand.IsChecked = true;

            Main.Visibility = Visibility.Hidden;
            if ((sender as ToggleButton).IsChecked.Value == true)
            {
                toggle_disease.IsChecked = false;
                toggle_Generic.IsChecked = false;
                toggle_drugclass.IsChecked = false;
                toggle_Brand.IsEnabled = true;
                lbl_toggle_brand.Foreground = Brushes.White;
                lbl_toggle_drugclass.Foreground = Brushes.Black;
                lbl_toggle_generic.Foreground = Brushes.Black;
                lbl_toggle_Disease.Foreground = Brushes.Black;
                lbl_toggle_drugclass.FontWeight = FontWeights.DemiBold;
                lbl_toggle_Disease.FontWeight = FontWeights.DemiBold;
                lbl_toggle_generic.FontWeight = FontWeights.DemiBold;
                // listing() tests disease and generic before brand, and both were unchecked just
                // above, so the brand branch runs.
                listing();
                toggle_Brand.BorderThickness = new Thickness(3);
                toggle_drugclass.BorderThickness = new Thickness(1);
                toggle_disease.BorderThickness = new Thickness(1);
                toggle_Generic.BorderThickness = new Thickness(1);
                toggle_drugclass.Background = Brushes.White;
                toggle_disease.Background = Brushes.White;
                toggle_Generic.Background = Brushes.White;
                lstcombobox.IsDropDownOpen = true;
            }
            else
            {
                toggle_Brand.IsChecked = false;
            }
        }

        /// <summary>
        /// Same steps for the drug class category, with its own highlight colour.
        /// </summary>
        private void toggle_drugclass_Click(object sender, RoutedEventArgs e)
        {

            lstcombobox.IsDropDownOpen = true;
        
            BrushConverter brushconverter = new BrushConverter();
            toggle_drugclass.Background = (Brush)brushconverter.ConvertFrom("#ef934d");
            scroll_genericlink.Visibility = Visibility.Hidden;
            stack_generic_link.Visibility = Visibility.Hidden;
            border_browser.Visibility = Visibility.Hidden;
            stack_brandlink.Visibility = Visibility.Hidden;
            brand_browser.Visibility = Visibility.Hidden;
            border_displaytext.Visibility = Visibility.Hidden;
            stack_displaytext.Visibility = Visibility.Hidden;
            txtblock_brandhead.Visibility = Visibility.Hidden;
            // Forced checked for the same reason as in toggle_disease_Click.
            toggle_drugclass.IsChecked = true;
            Main.Visibility = Visibility.Hidden;
            if ((sender as ToggleButton).IsChecked.Value == true)
            {
                toggle_disease.IsChecked = false;
                toggle_Generic.IsChecked = false;
                toggle_Brand.IsChecked = false;
                toggle_drugclass.IsEnabled = true;
                lbl_toggle_drugclass.Foreground = Brushes.White;
                lbl_toggle_Disease.Foreground = Brushes.Black;
                lbl_toggle_generic.Foreground = Brushes.Black;
                lbl_toggle_Disease.FontWeight = FontWeights.DemiBold;
                lbl_toggle_generic.FontWeight = FontWeights.DemiBold;
                lbl_toggle_brand.Foreground = Brushes.Black;
                lbl_toggle_brand.FontWeight = FontWeights.DemiBold;
                // Drug class is the last branch tested in listing(), so all three other toggles
                // have to be unchecked first, as they are above.
                listing();

                toggle_drugclass.BorderThickness = new Thickness(3);
                toggle_Brand.BorderThickness = new Thickness(1);
                toggle_disease.BorderThickness = new Thickness(1);
                toggle_Generic.BorderThickness = new Thickness(1);
                toggle_Brand.Background = Brushes.White;
                toggle_disease.Background = Brushes.White;
                toggle_Generic.Background = Brushes.White;
                lstcombobox.IsDropDownOpen = true;

            }
            else
            {
                toggle_drugclass.IsChecked = false;
            }
        }

        /// <summary>
        /// Fills lst_autocomplete from the checked category after clearing the list and the generic
        /// link panel. In the disease, brand and drug class branches each entry is added by id and
        /// trimmed name, and the list stays hidden. lst_displaylisting is set to use Key and Value
        /// for any pairs it shows.
        /// </summary>
        private void btn_listing_Click(object sender, RoutedEventArgs e)
        {
            Main.Visibility = Visibility.Hidden;
            txtblock_brandhead.Visibility = Visibility.Hidden;
            lst_displaylisting.SelectedValuePath = "Key";

            lst_displaylisting.DisplayMemberPath = "Value";
            stack_generic_link.Children.Clear();
            // The list is cleared before any branch runs, so no earlier search results remain.
            lst_autocomplete.Items.Clear();
            if (toggle_disease.IsChecked == true)
            {
                Dictionary<int, string> dicdisease = GetDisease();
                stack_generic_link.Children.Clear();
                border_browser.Visibility = Visibility.Hidden;
                lst_autocomplete.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                scroll_genericlink.Visibility = Visibility.Hidden;
                stack_generic_link.Visibility = Visibility.Hidden;
                foreach (KeyValuePair<int, string> p in dicdisease)
                {
                    TextBlock textblockname = new TextBlock();
                    textblockname.Tag = p.Key;
                    textblockname.Text = p.Value;
                    // The id and name pass through a TextBlock's Tag and Text before becoming the
                    // pair added to the list.
                    lst_autocomplete.Items.Add(new KeyValuePair<int, string>(Convert.ToInt32(textblockname.Tag), textblockname.Text.Trim()));

                    lst_autocomplete.Visibility = Visibility.Hidden;
                }
                brand_browser.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
            }
            else if (toggle_Generic.IsChecked == true)
            {
                Dictionary<int, string> dicgeneric = Getgeneric();
                stack_generic_link.Children.Clear();
                border_browser.Visibility = Visibility.Hidden;
                lst_autocomplete.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                scroll_genericlink.Visibility = Visibility.Hidden;
                stack_generic_link.Visibility = Visibility.Hidden;
                foreach (KeyValuePair<int, string> p in dicgeneric)
                {
                    TextBlock textblockname = new TextBlock();
                    textblockname.Text = p.Value;
                    textblockname.Tag = p.Key;
                    lst_autocomplete.Visibility = Visibility.Visible;
                }
                brand_browser.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
            }
            else if (toggle_Brand.IsChecked == true)
            {
                Dictionary<int, string> dicbrand = GetBrand();
                stack_generic_link.Children.Clear();
                border_browser.Visibility = Visibility.Hidden;
                lst_autocomplete.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                txtblock_brandhead.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                scroll_genericlink.Visibility = Visibility.Hidden;
                stack_generic_link.Visibility = Visibility.Hidden;
                foreach (KeyValuePair<int, string> p in dicbrand)
                {
                    TextBlock textblockname = new TextBlock();
                    textblockname.Text = p.Value;
                    textblockname.Tag = p.Key;
                    lst_autocomplete.Items.Add(new KeyValuePair<int, string>(Convert.ToInt32(textblockname.Tag), textblockname.Text.Trim()));
                    lst_autocomplete.Visibility = Visibility.Hidden;
                }
                brand_browser.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
            }
            else if (toggle_drugclass.IsChecked == true)
            {
                Dictionary<int, string> dicdrugclass = GetdrugClass();
                stack_generic_link.Children.Clear();
                border_browser.Visibility = Visibility.Hidden;
                lst_autocomplete.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                scroll_genericlink.Visibility = Visibility.Hidden;
                stack_generic_link.Visibility = Visibility.Hidden;
                foreach (KeyValuePair<int, string> p in dicdrugclass)
                {
                    TextBlock textblockname = new TextBlock();
                    textblockname.Tag = p.Key;
                    textblockname.Text = p.Value;
                    lst_autocomplete.Items.Add(new KeyValuePair<int, string>(Convert.ToInt32(textblockname.Tag), textblockname.Text.Trim()));
                    lst_autocomplete.Visibility = Visibility.Hidden;
                }
                brand_browser.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
            }
            
            else
            {
                scroll_genericlink.Visibility = Visibility.Hidden;
                stack_generic_link.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Loads the checked category into lstcombobox. It builds a new id-to-name map with names
        /// upper-cased and trimmed, sets it as ItemsSource, focuses the box and opens its
        /// drop-down. The keys come from a dictionary, so Add here cannot meet a duplicate.
        /// Example: a generic stored as ' Ibuprofen ' is listed as IBUPROFEN under its id.
        /// </summary>
        public void listing()
        {
            lstcombobox.IsDropDownOpen = true;
            // A fresh dictionary on every call, so each category replaces the previous one in the
            // combo box.
            Dictionary<int, string> dicbind = new Dictionary<int, string>();
            Main.Visibility = Visibility.Hidden;
            txtblock_brandhead.Visibility = Visibility.Hidden;
            lst_displaylisting.SelectedValuePath = "Key";

            lst_displaylisting.DisplayMemberPath = "Value";
            stack_generic_link.Children.Clear();
            // The search list is cleared as well, so results from the previous category do not
            // stay selectable.
            lst_autocomplete.Items.Clear();
            if (toggle_disease.IsChecked == true)
            {
                Dictionary<int, string> dicdisease = GetDisease();
                stack_generic_link.Children.Clear();
                border_browser.Visibility = Visibility.Hidden;
                lst_autocomplete.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                scroll_genericlink.Visibility = Visibility.Hidden;
                stack_generic_link.Visibility = Visibility.Hidden;
                foreach (KeyValuePair<int, string> p in dicdisease)
                {
                    TextBlock textblockname = new TextBlock();
                    textblockname.Tag = p.Key;
                    textblockname.Text = p.Value;
                    // Names are upper-cased for the combo box only; the search list and the record
                    // queries use ids, so case does not matter there.
                    dicbind.Add(Convert.ToInt32(textblockname.Tag), textblockname.Text.ToUpper().Trim());
                    lst_autocomplete.Visibility = Visibility.Hidden;
                }
                brand_browser.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                lstcombobox.Visibility = Visibility.Visible;
                lstcombobox.Focus();
                // Assigning the new dictionary replaces the previous category's entries in one
                // step.
                lstcombobox.ItemsSource = dicbind;
                // The drop-down is opened after ItemsSource is set, so it shows the new entries.
                lstcombobox.IsDropDownOpen = true;
            }
            else if (toggle_Generic.IsChecked == true)
            {
                Dictionary<int, string> dicgeneric = Getgeneric();
                stack_generic_link.Children.Clear();
                border_browser.Visibility = Visibility.Hidden;
                lst_autocomplete.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                scroll_genericlink.Visibility = Visibility.Hidden;
                stack_generic_link.Visibility = Visibility.Hidden;
                foreach (KeyValuePair<int, string> p in dicgeneric)
                {
                    TextBlock textblockname = new TextBlock();
                    textblockname.Text = p.Value;
                    textblockname.Tag = p.Key;
                    dicbind.Add(Convert.ToInt32(textblockname.Tag), textblockname.Text.ToUpper().Trim());
                    lst_autocomplete.Visibility = Visibility.Hidden;
                }
                lstcombobox.Visibility = Visibility.Visible;
                brand_browser.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                lstcombobox.Focus();
                lstcombobox.ItemsSource = dicbind;
                lstcombobox.IsDropDownOpen = true;
            }
            else if (toggle_Brand.IsChecked == true)
            {
                Dictionary<int, string> dicbrand = GetBrand();
                stack_generic_link.Children.Clear();
                border_browser.Visibility = Visibility.Hidden;
                lst_autocomplete.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                txtblock_brandhead.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                scroll_genericlink.Visibility = Visibility.Hidden;
                stack_generic_link.Visibility = Visibility.Hidden;
                foreach (KeyValuePair<int, string> p in dicbrand)
                {
                    TextBlock textblockname = new TextBlock();
                    textblockname.Text = p.Value;
                    textblockname.Tag = p.Key;
                    lst_autocomplete.Visibility = Visibility.Hidden;
                    dicbind.Add(Convert.ToInt32(textblockname.Tag), textblockname.Text.ToUpper().Trim());
                }
                brand_browser.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                lstcombobox.Visibility = Visibility.Visible;
                lstcombobox.Focus();
                lstcombobox.ItemsSource = dicbind;
                lstcombobox.IsDropDownOpen = true;
            }
            else if (toggle_drugclass.IsChecked == true)
            {
                Dictionary<int, string> dicdrugclass = GetdrugClass();
                stack_generic_link.Children.Clear();
                border_browser.Visibility = Visibility.Hidden;
                lst_autocomplete.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                scroll_genericlink.Visibility = Visibility.Hidden;
                stack_generic_link.Visibility = Visibility.Hidden;
                foreach (KeyValuePair<int, string> p in dicdrugclass)
                {
                    TextBlock textblockname = new TextBlock();
                    textblockname.Tag = p.Key;
                    textblockname.Text = p.Value;
                    dicbind.Add(Convert.ToInt32(textblockname.Tag), textblockname.Text.ToUpper().Trim());
                    lst_autocomplete.Visibility = Visibility.Hidden;
                }
                brand_browser.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                lstcombobox.Visibility = Visibility.Visible;
                lstcombobox.ItemsSource = dicbind;
                lstcombobox.Focus();
                lstcombobox.IsDropDownOpen = true;
            }
            else
            {
                scroll_genericlink.Visibility = Visibility.Hidden;
                stack_generic_link.Visibility = Visibility.Hidden;
                // No category checked: the generic list and browser border are hidden and the
                // combo box keeps its current entries.
                border_browser.Visibility = Visibility.Hidden;
            }
        }

        private void btnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            listingdisplay_popup.IsOpen = false;
        }

        /// <summary>
        /// Walks up the visual tree from child's parent and returns the first ancestor of type T,
        /// or null when the root is passed; child itself is never tested.
        /// </summary>
        public static T FindParent<T>(FrameworkElement child) where T: DependencyObject
        {
            T result = default(T);
            var current = VisualTreeHelper.GetParent(child);
            while (current != null)
            {
                if (current is T)
                {
                    result = (T)current;
                    break;
                }
                // Climbing one level at a time means the nearest matching ancestor is found, not
                // an outer one.
                current = VisualTreeHelper.GetParent(current);
            }

            return result;
        }

        /// <summary>
        /// Depth-first search for the first element whose runtime type equals type exactly,
        /// subclasses excluded, and whose Name equals name. Templates are applied before children
        /// are counted, so elements that come from a control template can be found. Returns null
        /// when element is null or nothing matches.
        /// </summary>
        public static Visual GetDescendantByType(Visual element, Type type, string name)
        {
            if (element == null)
            {
                return null;
            }

            // GetType() == type needs an exact type match, so a derived control is skipped even
            // when its name matches.
            if (element.GetType() == type)
            {
                FrameworkElement frameworkElement = element as FrameworkElement;
                if (frameworkElement != null && frameworkElement.Name == name)
                {
                    return frameworkElement;
                }
            }

            Visual foundElement = null;
            // Applying the template first creates the template's children, which would otherwise
            // not be counted yet on a control that has not been laid out.
            if (element is FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
                // The first match found in a child's subtree ends the loop, so earlier children
                // take priority over later ones.
                foundElement = GetDescendantByType(visual, type, name);
                if (foundElement != null)
                {
                    break;
                }
            }

            return foundElement;
        }

        /// <summary>
        /// Finds the list item under the mouse pointer, not the one with keyboard focus. It
        /// hit-tests at the pointer, then climbs to the enclosing ListBoxItem with FindParent, and
        /// stops when the pointer is over empty space or over no item.
        /// </summary>
        private void lst_autocomplete_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            var list = sender as ListBox;
            // InputHitTest returns the innermost element at the point, often a text element inside
            // the item, which is why FindParent climbs from there.
            var item = list.InputHitTest(Mouse.GetPosition(list));
            if (item == null)
            {
                return;
            }

            var found_listboxitem = FindParent<ListBoxItem>((FrameworkElement)item);
            if (found_listboxitem == null)
            {
                return;
            }

            // The container's position in the list, or -1 when it is not one of this list's
            // containers.
            var index = list.ItemContainerGenerator.IndexFromContainer(found_listboxitem);
            if (e.Key == Key.Down)
            {
                lst_autocomplete.SelectionChanged -= lst_autocomplete_SelectionChanged;
                var next = list.ItemContainerGenerator.ContainerFromIndex(index - 1) as Visual;
                lst_autocomplete.DataContext = next;
                ((ListBoxItem)next).Focus();
            }

        }
        /// <summary>
        /// Builds the version label from the versionctrl row with the largest Id: edition number,
        /// year and update number, and VersionDate as a culture-formatted three-letter month with a
        /// four-digit year. An empty table leaves the label unchanged.
        /// </summary>
        public void GetVersn_Det()
        {
            DataTable dtver = _sql.Get_DataTable("Select * from versionctrl where Id=(select max(Id) from versionctrl )", "versionctrl");
            if (dtver.Rows.Count > 0)
            {
                // Example: edition_no 3 and update_no 2 give ' Edition 3 |  WEB UPDATE' followed
                // directly by year_no, then '(2)' and the formatted date. Convert.ToDateTime
                // throws on a value that is not a date, and the constructor's catch block then
                // shows it.
                lblVersn.Content = " Edition " + dtver.Rows[0]["edition_no"] + " |  WEB UPDATE" + dtver.Rows[0]["year_no"] + "(" + dtver.Rows[0]["update_no"] + ") | Last Updated " + Convert.ToDateTime(dtver.Rows[0]["VersionDate"]).ToString("MMM-yyyy") + " ";
            }
        }

        /// <summary>
        /// Same as btnUpdate_Click but passes type 1, which check_versionid sends to the service
        /// instead of the Profile's type.
        /// </summary>
        private void btnReview_update_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Main.Visibility = Visibility.Hidden;
                txtblock_brandhead.Visibility = Visibility.Hidden;
                stack_brandlink.Visibility = Visibility.Hidden;
                brand_browser.Visibility = Visibility.Hidden;
                border_browser.Visibility = Visibility.Hidden;
                scroll_genericlink.Visibility = Visibility.Hidden;
                stack_generic_link.Visibility = Visibility.Hidden;
                int user_type = 1;
                check_versionid(user_type);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Signs out through the service with app type 2. The login window replaces this one only
        /// when the reply's message matches this exact text.
        /// </summary>
        private void Logout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The id comes from application-wide properties. A missing key throws, and the
                // catch below shows it.
                int user_id = Int32.Parse(Application.Current.Properties["userid"].ToString());
                int app_type = 2;
                // The key comes from application-wide properties rather than the Profile table
                // that the other requests read.
                string auth_key = Application.Current.Properties["auth_key"].ToString();
                UserDet login = new UserDet();
                login.userid = user_id;
                login.app_type = app_type;
                login.auth_key = auth_key;

                string returnVal = "";
                string response = "";
                // UserDet carries userid, app_type and auth_key, serialized with those property
                // names.
                string serializeJSON = JsonConvert.SerializeObject(login);
                using (var client = new WebClient())
                {


                    // Setting Proxy to null sends the request directly, without the system proxy.
                    client.Proxy = null;
                    string url = websiteurl + "api/exitLogin/";
                    // An HTTP error status throws here, so the catch below shows it and the window
                    // stays open.
                    response = client.UploadString(url, serializeJSON);
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    // The reply is parsed into a string-keyed dictionary, and only the value under
                    // message is kept.
                    var obj = js.Deserialize<dynamic>(response);
                    foreach (var x in obj)
                    {
                        if (x.Key == "message")
                            returnVal = x.Value;
                    }
                    // Any other message, or no message at all, leaves this window open with no
                    // notice.
                    if (returnVal == "User logout successfully")
                    {
                        MainWindow mw = new MainWindow();
                        mw.Show();
                        this.Hide();
                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// UpdateLayout forces item containers to be generated, so ContainerFromItem can find the
        /// container for the selected item before it is focused.
        /// </summary>
        private void lstautocomple_keyboardFocus(string [] data)
        {
            lst_autocomplete.SelectedItem = data;
            lst_autocomplete.UpdateLayout();
            ((ListBoxItem)lst_autocomplete.ItemContainerGenerator.ContainerFromItem(lst_autocomplete.SelectedItem)).Focus();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            listingdisplay_popup.IsOpen = false;
        }

        /// <summary>
        /// Shows the record chosen in lst_displaylisting and closes the listing popup first. The
        /// branches mirror lst_autocomplete_SelectionChanged, with plain link rows, and
        /// border_browser moved up by 1100 units for the brand and generic views.
        /// </summary>
        private void lst_displaylisting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                lst_autocomplete.Visibility = Visibility.Hidden;
                listingdisplay_popup.IsOpen = false;
                string filename = "";
                // A null selection converts to 0, and every branch then queries for id 0.
                int selectedval = Convert.ToInt32(lst_displaylisting.SelectedValue);

                string strbuilder = "";

                if (toggle_Brand.IsChecked == true)
                {
                    strbuilder = "Select html_doc from brand_mas where brand_id=" + selectedval + "";
                    string Tablename = "brand_mas";
                    DataTable dtupdate = _sql.Get_DataTable(strbuilder, Tablename);
                    if (dtupdate.Rows.Count > 0)
                    {
                        txtblock_brandhead.Visibility = Visibility.Hidden;
                        stack_brandlink.Visibility = Visibility.Hidden;
                        scroll_genericlink.Visibility = Visibility.Hidden;
                        stack_generic_link.Visibility = Visibility.Hidden;
                        string fileloc = "";
                        fileloc = dtupdate.Rows[0]["html_doc"].ToString();
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        filename = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        System.IO.StreamWriter file = new System.IO.StreamWriter(System.IO.Path.Combine(path, "JALDELIX_html.html"));
                        file.Write(fileloc);
                        file.Close();

                        brand_browser.Visibility = Visibility.Visible;
                        brand_browser.Source = new Uri(filename + "/" + "JALDELIX_html.html");
                        border_browser.Visibility = Visibility.Visible;
                        // The outer border is pulled up by 1100 units only in the brand and
                        // generic branches; the disease and drug class branches leave its margin
                        // as it was.
                        border_browser.Margin = new Thickness(0, -1100, 0, 0);
                    }

                }
                else if (toggle_disease.IsChecked == true)
                {
                    strbuilder = "Select disease_treatment,html_doc from disease_mas where disease_id=" + selectedval + "";
                    string Tablename = "disease_mas";
                    DataTable dtupdate = _sql.Get_DataTable(strbuilder, Tablename);
                    if (dtupdate.Rows.Count > 0)
                    {
                        string fileloc = "";
                        txtblock_brandhead.Visibility = Visibility.Hidden;
                        stack_brandlink.Visibility = Visibility.Hidden;
                        scroll_genericlink.Visibility = Visibility.Hidden;
                        stack_generic_link.Visibility = Visibility.Hidden;

                        fileloc = dtupdate.Rows[0]["html_doc"].ToString();
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        filename = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        System.IO.StreamWriter file = new System.IO.StreamWriter(System.IO.Path.Combine(path, "JALDELIX_html.html"));
                        file.Write(fileloc);
                        file.Close();

                        brand_browser.Visibility = Visibility.Visible;
                        brand_browser.Source = new Uri(filename + "/" + "JALDELIX_html.html");
                        border_browser.Visibility = Visibility.Visible;
                    }
                }
                else if (toggle_drugclass.IsChecked == true)
                {
                    stack_generic_link.Children.Clear();
                    // Same join as in lst_autocomplete_SelectionChanged, giving one row per
                    // generic in the chosen class.
                    strbuilder = "select g.generic_name,g.Generic_id,d.drugclass from generic_drugclass c inner join genericmas  g on g.generic_ID=c.genericID"
               + " inner join drugclass d on d.drugClass_id =c.drugClass where d.drugClass_id='" + selectedval + "'";
                    string Tablename = "generic_drugclass";
                    DataTable dtupdate = _sql.Get_DataTable(strbuilder, Tablename);
                    if (dtupdate.Rows.Count > 0)
                    {
                        txtblock_brandhead.Visibility = Visibility.Hidden;
                        stack_brandlink.Visibility = Visibility.Hidden;
                        scroll_genericlink.Visibility = Visibility.Visible;
                        stack_generic_link.Visibility = Visibility.Visible;
                        for (int dr = 0; dr < dtupdate.Rows.Count; dr++)
                        {

                            TextBlock textblockgenericname = new System.Windows.Controls.TextBlock();
                            textblockgenericname.Name = "txtblock_genericnamelink";
                            Hyperlink hp_genlink = new Hyperlink();
                            hp_genlink.Inlines.Add(dtupdate.Rows[dr]["generic_name"].ToString() + "\n\r");
                            textblockgenericname.Inlines.Add(hp_genlink);
                            stack_generic_link.Children.Add(textblockgenericname);
                            hp_genlink.Name = "hp_genlink";
                            hp_genlink.Tag = Convert.ToInt32(dtupdate.Rows[dr]["Generic_id"].ToString());
                            hp_genlink.Click += hp_genlinkClickHandler_Click;
                        }

                        // The border is shown only when the class has generics; an empty class
                        // leaves the view hidden.
                        border_browser.Visibility = Visibility.Visible;
                    }
                }
                else if (toggle_Generic.IsChecked == true)
                {
                    strbuilder = "Select Generic_id,html_doc from genericmas where Generic_id=" + selectedval + "";
                    string Tablename = "genericmas";
                    stack_brandlink.Children.Clear();
                    DataTable dtgenname = _sql.Get_DataTable(strbuilder, Tablename);
                    DataTable dtbrd = new DataTable();
                    if (dtgenname.Rows.Count > 0)
                    {
                        // Brands for the chosen generic, keyed by the Generic_id read back from
                        // the genericmas row.
                        dtbrd = _sql.Get_DataTable("select brand_id,brand_name from brand_mas where generic_id=" + dtgenname.Rows[0]["Generic_id"] + "", "brand_mas");
                    }
                    if (dtgenname.Rows.Count > 0)
                    {
                        scroll_genericlink.Visibility = Visibility.Hidden;
                        stack_generic_link.Visibility = Visibility.Hidden;
                        string fileloc = "";
                        fileloc = dtgenname.Rows[0]["html_doc"].ToString();
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        filename = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        System.IO.StreamWriter file = new System.IO.StreamWriter(System.IO.Path.Combine(path, "JALDELIX_html.html"));
                        file.Write(fileloc);
                        file.Close();
                        brand_browser.Visibility = Visibility.Visible;
                        brand_browser.Source = new Uri(filename + "/" + "JALDELIX_html.html");
                        // Brand rows here are plain hyperlinks in text blocks, without the
                        // alternating style used in the other views.
                        foreach (DataRow dr in dtbrd.Rows)
                        {
                            TextBlock textblockgenericname = new System.Windows.Controls.TextBlock();
                            Hyperlink hp_brand = new Hyperlink();
                            hp_brand.Inlines.Add(dr["brand_name"].ToString().ToUpper() + "\n\r");
                            hp_brand.Tag = Convert.ToInt32(dr["brand_id"].ToString());
                            hp_brand.Name = "hp_brandname";
                            textblockgenericname.Inlines.Add(hp_brand);
                            stack_brandlink.Children.Add(textblockgenericname);
                            // The margin is set on every row with the same value; a generic with
                            // no brands never sets it.
                            stack_brandlink.Margin = new Thickness(0, -805, 0, 0);
                            hp_brand.Click += hp_brandnameClickHandler_Click;
                        }
                        txtblock_brandhead.Visibility = Visibility.Visible;
                        stack_brandlink.Visibility = Visibility.Visible;
                        txtblock_brandhead.Text = "BRANDS\n\r";
                        border_browser.Visibility = Visibility.Visible;
                        border_browser.Margin = new Thickness(0, -1100, 0, 0);

                    }
                }
                else
                {
                    border_displaytext.Visibility = Visibility.Hidden;
                    stack_displaytext.Visibility = Visibility.Hidden;
                    lst_autocomplete.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Closing the main window ends the whole application. check_versionid detaches this
        /// handler before it replaces the window, and paths that only hide this window never raise
        /// it.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Enter closes the drop-down to accept the current item. Any other key reopens it, so the
        /// list stays visible while the user types.
        /// </summary>
        private void ComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Enter)
            {
                lstcombobox.IsDropDownOpen = false;
            }
            else
            {
                lstcombobox.IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// Shows the record picked in lstcombobox, the box filled by listing(). selectedval is read
        /// before the try block, and Convert.ToInt32 gives 0 for a null SelectedValue, as when
        /// ItemsSource is replaced. The branches follow lst_autocomplete_SelectionChanged with
        /// different widths, margins and row colours.
        /// </summary>
        private void Lstcombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectedval = Convert.ToInt32(lstcombobox.SelectedValue);
            try
            {
                BrushConverter bc = new BrushConverter();
                stack_page.Background = (Brush)bc.ConvertFrom("#f2f2f2");
                // The combo box stays visible so another entry can be picked straight after a
                // record opens.
                lstcombobox.Visibility = Visibility.Visible;
                Main.Visibility = Visibility.Hidden;
                
                string filename = "";
                string strbuilder = "";
                
                // As in the other selection handlers, only the brand branch checks SelectedIndex.
                if (toggle_Brand.IsChecked == true && lstcombobox.SelectedIndex != -1)
                {
                    strbuilder = "Select html_doc from brand_mas where brand_id=" + selectedval + "";
                    string Tablename = "brand_mas";
                    DataTable dtupdate = _sql.Get_DataTable(strbuilder, Tablename);
                    // No matching brand row leaves the current view in place.
                    if (dtupdate.Rows.Count > 0)
                    {
                        txtblock_brandhead.Visibility = Visibility.Hidden;
                        stack_brandlink.Visibility = Visibility.Hidden;
                        scroll_genericlink.Visibility = Visibility.Hidden;
                        stack_generic_link.Visibility = Visibility.Hidden;
                        string fileloc = "";
                        fileloc = dtupdate.Rows[0]["html_doc"].ToString();
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        filename = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        System.IO.StreamWriter file = new System.IO.StreamWriter(System.IO.Path.Combine(path, "JALDELIX_html.html"));
                        file.Write(fileloc);
                        file.Close();

                        brand_browser.Visibility = Visibility.Visible;
                        brand_browser.Source = new Uri(filename + "/" + "JALDELIX_html.html");
                        brand_browser.Width = 1300;
                        border_browser.Visibility = Visibility.Visible;
                        brand_browser.Margin = new Thickness(0, 0, 0, 0);
                    }

                }
                else if (toggle_disease.IsChecked == true)
                {
                    // The disease page is shown 900 units wide and centred, unlike the full-width
                    // brand view.
                    strbuilder = "Select disease_treatment,html_doc from disease_mas where disease_id=" + selectedval + "";
                    string Tablename = "disease_mas";
                    DataTable dtupdate = _sql.Get_DataTable(strbuilder, Tablename);
                    if (dtupdate.Rows.Count > 0)
                    {
                        string fileloc = "";
                        stack_brandlink.Visibility = Visibility.Hidden;
                        scroll_genericlink.Visibility = Visibility.Hidden;
                        stack_generic_link.Visibility = Visibility.Hidden;
                        fileloc = dtupdate.Rows[0]["html_doc"].ToString();
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        filename = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        System.IO.StreamWriter file = new System.IO.StreamWriter(System.IO.Path.Combine(path, "JALDELIX_html.html"));
                        file.Write(fileloc);
                        file.Close();

                        brand_browser.Visibility = Visibility.Visible;
                        brand_browser.Source = new Uri(filename + "/" + "JALDELIX_html.html");
                        border_browser.Visibility = Visibility.Visible;
                        brand_browser.Width = 900;
                        brand_browser.HorizontalAlignment = HorizontalAlignment.Center;
                        brand_browser.Margin = new Thickness(0, 0, 0, 0);
                    }
                }
                else if (toggle_drugclass.IsChecked == true)
                {
                    // Earlier generic links are removed before the query, so an empty class shows
                    // no stale links.
                    stack_generic_link.Children.Clear();
                    strbuilder = "select g.generic_name,g.Generic_id,d.drugclass from generic_drugclass c inner join genericmas  g on g.generic_ID=c.genericID"
               + " inner join drugclass d on d.drugClass_id =c.drugClass where d.drugClass_id='" + selectedval + "'";
                    string Tablename = "generic_drugclass";
                    DataTable dtupdate = _sql.Get_DataTable(strbuilder, Tablename);
                    if (dtupdate.Rows.Count > 0)
                    {
                        txtblock_brandhead.Visibility = Visibility.Hidden;
                        stack_brandlink.Visibility = Visibility.Hidden;
                        scroll_genericlink.Visibility = Visibility.Visible;
                        stack_generic_link.Visibility = Visibility.Visible;
                        // The link panel is widened to 1300 units to match the full-width page
                        // views.
                        stack_generic_link.Width = 1300;
                        brand_browser.Visibility = Visibility.Hidden;
                        for (int dr = 0; dr < dtupdate.Rows.Count; dr++)
                        {

                            TextBlock textblockgenericname = new System.Windows.Controls.TextBlock();
                            textblockgenericname.Name = "txtblock_genericnamelink";
                            textblockgenericname.FontSize = 15;
                            textblockgenericname.HorizontalAlignment = HorizontalAlignment.Left;
                            textblockgenericname.VerticalAlignment = VerticalAlignment.Center;
                            textblockgenericname.TextAlignment = TextAlignment.Left;
                            textblockgenericname.TextWrapping = TextWrapping.Wrap;
                            textblockgenericname.Height = 45;
                            textblockgenericname.Width = 450;
                            textblockgenericname.Margin = new Thickness(5, 5, 5, 0);
                            textblockgenericname.Padding = new Thickness(0, 5, 0, 0);
                            if (dr % 2 == 0)
                            {
                                // Even rows and odd rows take two fixed colours that differ from
                                // those used in lst_autocomplete_SelectionChanged.
                                textblockgenericname.Background = (Brush)bc.ConvertFrom("#f8f2dc");
                            }
                            else
                            {
                                textblockgenericname.Background = (Brush)bc.ConvertFrom("#4484aa");
                            }
                            textblockgenericname.Foreground = Brushes.Black;
                            Hyperlink hp_genlink = new Hyperlink();
                            hp_genlink.Inlines.Add(dtupdate.Rows[dr]["generic_name"].ToString() + "\n\r");
                            textblockgenericname.Inlines.Add(hp_genlink);
                            hp_genlink.TextDecorations = null;
                            hp_genlink.FontWeight = FontWeights.DemiBold;
                            stack_generic_link.Children.Add(textblockgenericname);
                            hp_genlink.Name = "hp_genlink";
                            hp_genlink.Foreground = Brushes.Black;
                            hp_genlink.Tag = Convert.ToInt32(dtupdate.Rows[dr]["Generic_id"].ToString());
                            hp_genlink.Click += hp_genlinkClickHandler_Click;
                            hp_genlink.BaselineAlignment = BaselineAlignment.Center;
                        }


                        // The browser width is set to 1300 while the browser itself stays hidden,
                        // so a later page view opens at that width unless its branch sets another.
                        border_browser.Visibility = Visibility.Visible;
                        brand_browser.Width = 1300;
                    }
                }
                else if (toggle_Generic.IsChecked == true)
                {
                    strbuilder = "Select Generic_id,html_doc from genericmas where Generic_id=" + selectedval + "";
                    string Tablename = "genericmas";
                    stack_brandlink.Children.Clear();
                    // Generic_id is selected back so the brand query below uses the stored value.
                    DataTable dtgenname = _sql.Get_DataTable(strbuilder, Tablename);
                    DataTable dtbrd = new DataTable();
                    if (dtgenname.Rows.Count > 0)
                    {
                        dtbrd = _sql.Get_DataTable("select brand_id,brand_name from brand_mas where generic_id=" + dtgenname.Rows[0]["Generic_id"] + "", "brand_mas");
                    }
                    if (dtgenname.Rows.Count > 0)
                    {
                        scroll_genericlink.Visibility = Visibility.Hidden;
                        stack_generic_link.Visibility = Visibility.Hidden;
                        string fileloc = "";
                        fileloc = dtgenname.Rows[0]["html_doc"].ToString();
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        filename = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        System.IO.StreamWriter file = new System.IO.StreamWriter(System.IO.Path.Combine(path, "JALDELIX_html.html"));
                        file.Write(fileloc);
                        file.Close();
                        brand_browser.Visibility = Visibility.Visible;
                        brand_browser.Width = 950;
                        // A 950-unit width with a -340 left margin and a slight upward shift
                        // places the page beside the brand list in this view.
                        brand_browser.Margin = new Thickness(-340, -25, 20, 0);
                        brand_browser.Source = new Uri(filename + "/" + "JALDELIX_html.html");
                        TextBlock textblockbrandused = new System.Windows.Controls.TextBlock();
                        textblockbrandused.Margin = new Thickness(10, 4, 0, 0);
                        textblockbrandused.Foreground = Brushes.White;
                        textblockbrandused.Text = "BRANDS\n\r";
                        textblockbrandused.FontSize = 15;
                        textblockbrandused.Height = 40;
                        // A large left padding pushes the heading text to the right within its
                        // 40-unit row.
                        textblockbrandused.Padding = new Thickness(120, 10, 0, 0);
                        textblockbrandused.Background = (Brush)bc.ConvertFrom("#3e4175");
                        textblockbrandused.FontWeight = FontWeights.DemiBold;
                        // The heading is the panel's first child, and the brand rows follow in
                        // query order.
                        stack_brandlink.Children.Add(textblockbrandused);
                        stack_brandlink.Background = Brushes.White;
                        for (int dr = 0; dr < dtbrd.Rows.Count; dr++)
                        {

                            TextBlock textblockbrand = new System.Windows.Controls.TextBlock();
                            textblockbrand.FontSize = 15;
                            textblockbrand.HorizontalAlignment = HorizontalAlignment.Left;
                            textblockbrand.VerticalAlignment = VerticalAlignment.Center;
                            textblockbrand.TextAlignment = TextAlignment.Left;
                            textblockbrand.FontWeight = FontWeights.DemiBold;
                            textblockbrand.Padding = new Thickness(0, 5, 0, 0);
                            textblockbrand.TextWrapping = TextWrapping.Wrap;
                            textblockbrand.Height = 45;
                            textblockbrand.Width = 400;
                            textblockbrand.Margin = new Thickness(10, 0, 5, 5);
                            if (dr % 2 == 0)
                            {
                                textblockbrand.Background = (Brush)bc.ConvertFrom("#f8f2dc");
                            }
                            else
                            {
                                textblockbrand.Background = (Brush)bc.ConvertFrom("#f2f2f2");
                            }
                            textblockbrand.Foreground = Brushes.Black;
                            Hyperlink hp_brand = new Hyperlink();
                            hp_brand.Inlines.Add(dtbrd.Rows[dr]["brand_name"].ToString().ToUpper() + "\n\r");
                            hp_brand.Tag = Convert.ToInt32(dtbrd.Rows[dr]["brand_id"].ToString());
                            hp_brand.Name = "hp_brandname";
                            hp_brand.FontSize = 15;
                            hp_brand.TextDecorations = null;
                            hp_brand.Foreground = Brushes.Black;
                            textblockbrand.Inlines.Add(hp_brand);
                            stack_brandlink.Children.Add(textblockbrand);
                            hp_brand.Click += hp_brandnameClickHandler_Click;
                        }
                        // The static heading is shown as well, with the same text as the heading
                        // added to the panel.
                        txtblock_brandhead.Visibility = Visibility.Visible;
                        stack_brandlink.Visibility = Visibility.Visible;
                        txtblock_brandhead.Text = "BRANDS\n\r";
                        border_browser.Visibility = Visibility.Visible;

                    }
                }
                else
                {
                    border_displaytext.Visibility = Visibility.Hidden;
                    stack_displaytext.Visibility = Visibility.Hidden;
                    lstcombobox.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Start-up version check, run on Loaded. It uses the same probe, request and comparison as
        /// check_versionid but runs on the UI thread and never downloads. It only shows a notice
        /// when the highest server version_id differs from the local one. Example: a local maximum
        /// of 4 and a server maximum of 4 show nothing. Returns false on every path.
        /// </summary>
        public bool check_latest_update()
        {
            try
            {
                // A failed probe is caught at the bottom and shows Please check the Network;
                // nothing else runs.
                WebClient client = new WebClient();
                var stream = client.OpenRead("http://www.google.com");
                stream.Close();
                int i = 0;
                int versnctrl_exst_versionId = 0;
                int versnctrl_versn = 0;
                int reqchk = 0;
                DataTable maxversionctrlver_exst = _sql.Get_DataTable("select coalesce(max(VersionId),0) as  VersionId from disease_mas", "disease_mas");

                int userid = Int32.Parse(Application.Current.Properties["userid"].ToString());
                DataTable dtsndr_profile = _sql.Get_DataTable("Select * from Profile where user_id=" + userid + "", "Profile");
                int senderid = 0;
                int sendertype = 0;
                string senderauthkey = "";

                if (dtsndr_profile.Rows.Count > 0)
                {
                    senderid = Convert.ToInt32(dtsndr_profile.Rows[0]["user_id"].ToString());
                    sendertype = Convert.ToInt32(dtsndr_profile.Rows[0]["user_type"].ToString());
                    senderauthkey = dtsndr_profile.Rows[0]["user_authkey"].ToString();
                }

                string serializeJSON = JsonConvert.SerializeObject(new user_det_apidata { type = sendertype, auth_key = senderauthkey, userid = Convert.ToInt32(senderid) });

                // coalesce gives 0 for an empty versionctrl table, so a fresh database counts as
                // version 0.
                maxversionctrlver_exst = _sql.Get_DataTable("select coalesce(max(version_id),0) as  VersionId from versionctrl", "versionctrl");
                if (maxversionctrlver_exst.Rows.Count > 0)
                {
                    versnctrl_exst_versionId = Convert.ToInt32(maxversionctrlver_exst.Rows[0]["VersionId"].ToString());
                    maxversionctrlver_exst = new DataTable();
                }

                string strReturn = "";
                var myHttpClient = new HttpClient();
                DataTable computer_maxversncrl = new DataTable();
                try
                {

                    string url = websiteurl + "api/getVersionCtrl";
                    // Posts the same JSON body as checkvaliduser, built from the Profile's own
                    // user_type.
                    strReturn = client.UploadString(url, serializeJSON);
                }
                catch (Exception ex1)
                {

                    // Unlike checkvaliduser, this branch does not return. strReturn stays empty
                    // and goes on to the parse below.
                    if (ex1.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                    {
                        MessageBox.Show("Please Connect to Wifi.");
                    }
                }

                JavaScriptSerializer js = new JavaScriptSerializer();
                try
                {
                    // A reply that is not a JSON array of rows fails here and takes the
                    // invalid-user path.
                    computer_maxversncrl = JsonConvert.DeserializeObject<DataTable>(strReturn);
                }
                catch (Exception)
                {
                    MessageBox.Show("Invalid User");
                    // Profile rows are deleted here while this window stays open; the next check
                    // that reads Profile finds none.
                    _sql.ExecuteNonQuery("Delete from  Profile");
                }

                // An empty array leaves the server maximum at 0, which matches an empty local
                // table.
                if (computer_maxversncrl.Rows.Count > 0)
                {
                    foreach (DataRow dr in computer_maxversncrl.Rows)
                    {
                        int version = Convert.ToInt32(dr["version_id"].ToString());
                        versnctrl_versn = Math.Max(versnctrl_versn, version);
                    }
                    strReturn = "";
                    computer_maxversncrl = new DataTable();
                }

                // i serves as the flag; 1 means the two maxima differ in either direction.
                if (versnctrl_versn != versnctrl_exst_versionId)
                { i = 1; }

                if (i == 1)
                {
                    MessageBox.Show("you have latest Update, Click to Sync for Latest Update");
                }
            }
            catch (Exception)
            {
                // Any exception outside the inner try blocks ends up here with a generic network
                // notice.
                MessageBox.Show("Please check the Network");
            }
            return false;
        }
        /// <summary>
        /// Resets the layout to the home view and sets Main's content to a new Home_Editorial page.
        /// display_editorial runs the same steps for the constructor.
        /// </summary>
        public void mnu_Home_Click(object sender, RoutedEventArgs e)
        {
            border_displaytext.Visibility = Visibility.Hidden;
            stack_displaytext.Visibility = Visibility.Hidden;
            Main.Visibility = Visibility.Visible;
            Main.BorderThickness = new Thickness(0, 0, 0, 0);
            // Same -300 top offset as the topic pages, so the home page and topic pages share a
            // position.
            Main.Margin = new Thickness(0, -300, 0, 0);
            txtblock_brandhead.Visibility = Visibility.Hidden;
            stack_brandlink.Visibility = Visibility.Hidden;
            brand_browser.Visibility = Visibility.Hidden;
            border_browser.Visibility = Visibility.Hidden;
            stack_page.Background = Brushes.White;
            // Main's content is set directly with a new page object, instead of going through
            // NavigationService as the topic handlers do.
            Main.Content = new Home_Editorial();
        }
        /// <summary>
        /// Same steps as mnu_Home_Click, taking no event arguments so the constructor can show the
        /// home page.
        /// </summary>
        public void display_editorial()
        {
            border_displaytext.Visibility = Visibility.Hidden;
            stack_displaytext.Visibility = Visibility.Hidden;
            Main.Visibility = Visibility.Visible;
            Main.BorderThickness = new Thickness(0, 0, 0, 0);
            Main.Margin = new Thickness(0, -300, 0, 0);
            txtblock_brandhead.Visibility = Visibility.Hidden;
            stack_brandlink.Visibility = Visibility.Hidden;
            brand_browser.Visibility = Visibility.Hidden;
            border_browser.Visibility = Visibility.Hidden;
            stack_page.Background = Brushes.White;
            Main.Content = new Home_Editorial();
        }
       /// <summary>
       /// Reads the deployed application version. CurrentDeployment throws
       /// InvalidDeploymentException when the application was not network-deployed, and the
       /// executing assembly's version is read in that case instead.
       /// </summary>
       public void getwpf_exe_version()
        {
            string version_msi;string version_deploy;
            try
            {
               version_deploy= ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString();
            }
            catch (System.Deployment.Application.InvalidDeploymentException)
            {

                version_msi = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }
    }
}
