/*
 * Lists one user's stored profile as caption and value pairs in lst_profile. It reads every
 * Profile row through sqlitehelper and keeps only the rows whose user_id matches. Any failure,
 * from the query or a bad column name, is shown whole in a message box, and the list keeps
 * whatever items were already added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace TORTENOR
{
    /// <summary>
    /// Shows the stored Profile row of one user.
    /// </summary>
    public partial class UserProfile : Page
    {
        sqlitehelper _sql = new sqlitehelper();

        public UserProfile(int userid)
        {
            InitializeComponent();
            try
            {
                // columns and captions pair up by index, so they must stay the same length and
                // order; a longer columns array throws at captions[i] and ends in the message box.
                string[] columns = { "user_name", "user_jaldelix_no", "user_add", "user_city", "user_pin", "user_state", "user_country", "user_email", "user_mobile", "user_sub" };
                string[] captions = { "Name", "Member No.", "Address", "City", "PIN", "State", "Country", "E-mail", "Mobile", "Subscription" };
                DataTable dt = _sql.Get_DataTable("Select * from Profile", "Profile");
                foreach (DataRow row in dt.Rows)
                {
                    // Each matching row adds ten items, so two rows with the same id give twenty;
                    // no match leaves the list empty.
                    if (Convert.ToInt32(row["user_id"]) == userid)
                    {
                        for (int i = 0; i < columns.Length; i++)
                        {
                            lst_profile.Items.Add(new KeyValuePair<string, string>(captions[i], row[columns[i]].ToString().Trim()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
