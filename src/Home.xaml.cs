/*
 * Shows a splash popup for five seconds, then opens the Master window and hides the application's
 * main window. Two helpers also read the database. checkAuthenticate sends the user to the
 * Authenticate page when Auth_Mas has no rows. GetVersn_Det fills the version label from the
 * latest versionctrl row.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace TORTENOR
{
	/// <summary>
	/// Interaction logic for Home.xaml
	/// </summary>
	public partial class Home : Page
	{
		sqlitehelper _sql = new sqlitehelper();
		DispatcherTimer dispatcherTimer = new DispatcherTimer();
		public Home()
		{
			try
			{
				InitializeComponent();

				System.Net.ServicePointManager.Expect100Continue = true;
				System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

				popup_splash.IsOpen = true;
				// The splash stays open for this interval, because the popup is only closed in the
				// first tick.
				dispatcherTimer.Interval = TimeSpan.FromSeconds(5);
				dispatcherTimer.Tick += dispatcherTimer_Tick;
				dispatcherTimer.Start();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		private void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			try
			{
                Master main = new Master();
                main.Show();
                popup_splash.IsOpen = false;
                // The main window is hidden, not closed, so the application keeps running behind
                // Master.
                Application.Current.MainWindow.Visibility = Visibility.Hidden;
                // Stopping here makes the tick run once. Without it, a new Master would open every
                // five seconds.
                dispatcherTimer.Stop();
            }
            catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		private void checkAuthenticate()
		{
			try
			{
				string strSQL = "Select user_name, Mobile, Auth_Key   from Auth_Mas";
				string tableName = "Auth_Mas";

				DataTable oTbl = new DataTable();
				oTbl = _sql.Get_DataTable(strSQL, tableName);
				// Any row in Auth_Mas counts as authenticated. Only an empty table navigates to
				// the Authenticate page.
				if (oTbl.Rows.Count > 0)
				{
					Authenticate auth = new Authenticate();
					auth.Visibility = Visibility.Hidden;
				}
				else
				{
					NavigationService.Navigate(new Authenticate());
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		public void GetVersn_Det()
		{
			// The subquery picks the row with the highest Id as the current version. The method
			// has no try, so errors go to the caller.
			DataTable oTbl = _sql.Get_DataTable("Select * from versionctrl where Id=(select max(Id) from versionctrl )", "versionctrl");
			if (oTbl.Rows.Count > 0)
			{
				// Convert.ToDateTime throws on a null VersionDate, and the label keeps its
				// previous content.
				lblVersn.Content = "Version  " + oTbl.Rows[0]["version_id"] + " | Edition " + oTbl.Rows[0]["edition_no"] + " | " + oTbl.Rows[0]["year_no"] + "(" + oTbl.Rows[0]["update_no"] + ") | Last Updated " + Convert.ToDateTime(oTbl.Rows[0]["VersionDate"]).ToString("dd-MMM-yyyy") + " ";
			}
		}

	}
}
