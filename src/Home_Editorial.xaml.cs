/*
 * Hosts the Main frame, into which each topic button loads a General_Info page for a fixed
 * topic_mas Id. display_editorial does the same for an Id the caller supplies. The constructor
 * fills the version label from the latest versionctrl row, using a shorter text than the Home
 * page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using mshtml;
using System.Windows.Interop;
using System.Windows.Media;

using System.Linq;
using System.Data.Common;
using System.Data.SQLite;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Security.Cryptography;
using System.Net.Http.Headers;
using System.Net.Http;

namespace TORTENOR
{
    /// <summary>
    /// Interaction logic for Home_Editorial.xaml
    /// </summary>


    public partial class Home_Editorial : Page
    {
        sqlitehelper _sql = new sqlitehelper();

        public Home_Editorial()
        {

            InitializeComponent();
            // Runs outside any try. A database error, or a null VersionDate, therefore propagates
            // out of the constructor and the page is not created.
            GetVersn_Det(); 
        }

        /// <summary>
        /// Each of these buttons opens General_Info for a fixed topic_mas Id. For example, this one
        /// opens Id 2, and the others open 3, 4, 5, 8 and 9.
        /// </summary>
        private void btn_edtmsg_Click(object sender, RoutedEventArgs e)
        {
            int id = 2;

            // Main starts hidden, so each button first makes it visible and gives it a one-pixel
            // border. display_editorial uses no border.
            Main.Visibility = Visibility.Visible;
            Main.BorderThickness = new Thickness(1, 1, 1, 1);
            // The General_Info constructor queries the database and rewrites the HTML file before
            // Navigate is called. Any load error is shown from inside that constructor.
            General_Info GI_Page = new General_Info(id);
            Main.NavigationService.Navigate(GI_Page);
        }

        private void btn_isp_persd_Click(object sender, RoutedEventArgs e)
        {
            int id = 3;

            Main.Visibility = Visibility.Visible;
            Main.BorderThickness = new Thickness(1, 1, 1, 1);
            General_Info GI_Page = new General_Info(id);
            Main.NavigationService.Navigate(GI_Page);
        }


        private void btn_gensec_Click(object sender, RoutedEventArgs e)
        {
            int id = 4;

            Main.Visibility = Visibility.Visible;
            Main.BorderThickness = new Thickness(1, 1, 1, 1);
            General_Info GI_Page = new General_Info(id);
            Main.NavigationService.Navigate(GI_Page);
        }

        private void btn_jaldelix_chrpersn_Click(object sender, RoutedEventArgs e)
        {
            int id = 5;

            Main.Visibility = Visibility.Visible;
            Main.BorderThickness = new Thickness(1, 1, 1, 1);
            General_Info GI_Page = new General_Info(id);
            Main.NavigationService.Navigate(GI_Page);
        }

        private void btn_jaldelix_sec_Click(object sender, RoutedEventArgs e)
        {
            int id = 8;

            Main.Visibility = Visibility.Visible;
            Main.BorderThickness = new Thickness(1, 1, 1, 1);
            General_Info GI_Page = new General_Info(id);
            Main.NavigationService.Navigate(GI_Page);
        }


        private void btn_contributor_Click(object sender, RoutedEventArgs e)
        {
            int id = 9;

            Main.Visibility = Visibility.Visible;
            Main.BorderThickness = new Thickness(1, 1, 1, 1);
            General_Info GI_Page = new General_Info(id);
            Main.NavigationService.Navigate(GI_Page);
        }

        /// <summary>
        /// Same steps as the buttons, but without a border, and the caller chooses the topic_mas
        /// Id.
        /// </summary>
        public void display_editorial(int id)
        {
            Main.Visibility = Visibility.Visible;
            Main.BorderThickness = new Thickness(0, 0, 0, 0);
            General_Info GI_Page = new General_Info(id);
            Main.NavigationService.Navigate(GI_Page);
        }

        public void GetVersn_Det()
        {
            DataTable oTbl = _sql.Get_DataTable("Select * from versionctrl where Id=(select max(Id) from versionctrl )", "versionctrl");
            if (oTbl.Rows.Count > 0)
            {
                // "WEB UPDATE" has no trailing space, so the year follows it directly. For
                // example, edition_no 4, year_no 21 and update_no 3 give " Edition 4 |  WEB
                // UPDATE21(3) | Last Updated " followed by the month and year.
                lblVersn.Content = " Edition " + oTbl.Rows[0]["edition_no"] + " |  WEB UPDATE" + oTbl.Rows[0]["year_no"] + "(" + oTbl.Rows[0]["update_no"] + ") | Last Updated " + Convert.ToDateTime(oTbl.Rows[0]["VersionDate"]).ToString("MMM-yyyy") + " ";
            }
        }
    }
}
