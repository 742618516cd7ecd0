/*
 * Shows a splash window with the newest version details, then swaps to the Master window after
 * five seconds. The constructor starts a DispatcherTimer and fills the version label. The timer's
 * single useful tick opens Master and closes the splash. Errors in either path are shown as
 * message boxes.
 */
using System;
using System.Windows;
using System.Data;

namespace TORTENOR
{
    public partial class Splash : Window
    {
        sqlitehelper _sql = new sqlitehelper();
        /// <summary>
        /// The DispatcherTimer ticks on the UI thread, so the tick handler can create and close
        /// windows directly.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

        public Splash()
        {
            try
            {
                InitializeComponent();

                dispatcherTimer.Interval = TimeSpan.FromSeconds(5);
                dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                // Five seconds after construction the tick opens the main window. The timer starts
                // before the version query, so a failing query cannot keep the splash up.
                dispatcherTimer.Start();
                GetVersn_Det();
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
                this.Visibility = System.Windows.Visibility.Hidden;
                Close();
                // Closing the window does not stop the timer, so it is stopped here to end further
                // ticks.
                dispatcherTimer.Stop();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        public void GetVersn_Det()
        {
            // The subquery picks the row with the highest Id. An empty table returns no rows, so
            // the label keeps its designer content.
            DataTable dt_Dets = _sql.Get_DataTable("Select * from versionctrl where Id=(select max(Id) from versionctrl )", "versionctrl");
            if (dt_Dets.Rows.Count > 0)
            {
                // Any conversion error here reaches the constructor's catch block.
                lblVersn.Content = "Edition" + dt_Dets.Rows[0]["edition_no"] + " | WEB UPDATE" + dt_Dets.Rows[0]["year_no"] + "(" + dt_Dets.Rows[0]["update_no"] + ") | Last Updated " + Convert.ToDateTime(dt_Dets.Rows[0]["VersionDate"]).ToString("MMM-yyyy") + " ";
            }
        }

    }
}
