/*
 * Loads one topic's HTML from the topic_mas table, writes it to JALDELIX_html.html in the user's
 * Documents folder and points the Geninfo_browser control at that file. Both the constructor,
 * through Bind_geninfo, and the button handler follow this query, write and navigate path, and
 * they share the file name and the getFolderPath field. The constructor path hides the print
 * button and the button path shows it. Print_Click clears the footer text in the current user's
 * page-setup registry key, then asks the loaded browser document to print.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using mshtml;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.IO;
using System.Linq;
using System.Windows.Documents;
using HtmlAgilityPack;
using System.Text;
using System.Diagnostics;
using Microsoft.Win32;


namespace TORTENOR
{
	/// <summary>
	/// Interaction logic for General_Info.xaml
	/// </summary>
	public partial class General_Info : Page
	{
		/// <summary>
		/// Each page instance makes its own helper, and every query in this class goes through its
		/// Get_DataTable.
		/// </summary>
		sqlitehelper _sql = new sqlitehelper();

		/// <summary>
		/// Set to the Documents folder just before each write, so the browser Uri is built from the
		/// same folder the file was written to.
		/// </summary>
		String getFolderPath = "";

		/// <summary>
		/// Builds the page for one topic_mas row, chosen by its Id. Any failure while loading
		/// is shown in a message box and the page stays empty.
		/// </summary>
		public General_Info(int id)
		{

			try
			{
				InitializeComponent();
				// These are static ServicePointManager settings, so they apply to every HTTP
				// request in the process, not only to this page. SecurityProtocol is limited to
				// TLS 1.2.
				System.Net.ServicePointManager.Expect100Continue = true;
				System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
				Bind_geninfo(id);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		private void Bind_geninfo(int id)
		{
			try
			{
				string topicHtml = "";
				// The Id is an int, so the concatenated SQL can only carry a number. When no row
				// matches, topicHtml stays empty and a blank page is written and shown.
				string strSQL = "Select Topic_htm  from topic_mas where Id= " + id + " ";
				string tableName = "topic_mas";

				DataTable oTbl = _sql.Get_DataTable(strSQL, tableName);

				if (oTbl.Rows.Count > 0)
				{
					topicHtml = oTbl.Rows[0]["Topic_htm"].ToString();
				}

				FlowDocument rtb = new FlowDocument();

				Paragraph para = new Paragraph();
				para.Inlines.Add(new Run(topicHtml));

				rtb.Blocks.Add(para);
				FlowDocumentReader flowDocumentReader = new FlowDocumentReader();
				flowDocumentReader.Document = rtb;


				string systemDocuments = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				getFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

				// FileMode.Create truncates any earlier copy, and both load paths use this one
				// file name, so the file holds only the most recently loaded topic.
				using (FileStream fs = new FileStream(System.IO.Path.Combine(systemDocuments, "JALDELIX_html.html"), FileMode.Create))
				{
					using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
					{
						sw.WriteLine(topicHtml);
					}
				}

				// System.Uri accepts this rooted Windows path joined with a forward slash and
				// turns it into a file URI.
				Geninfo_browser.Source = new Uri(getFolderPath + "/JALDELIX_html.html");

				btn_print.Visibility = Visibility.Hidden;

			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		/// <summary>
		/// Opens sURL with StreamReader, so it must be a local file path. The whole text is then
		/// parsed by HtmlAgilityPack.
		/// </summary>
		private HtmlDocument fx_read_Page(string sURL)
		{
			var file = new StreamReader(sURL);
			var fileData = file.ReadToEnd();

			HtmlDocument doc = new HtmlDocument();
			doc.LoadHtml(fileData);
			return doc;
		}


		/// <summary>
		/// Runs the same load, write and navigate steps as Bind_geninfo, but the Id comes from the
		/// clicked button's Tag. For example, Tag "7" gives Id 7. A null Tag converts to 0, and a
		/// non-numeric Tag throws; the error is shown in the catch.
		/// </summary>
		private void btn_geninfoClickHandler_Click(object sender, System.EventArgs e)
		{
			try
			{
				Button btn = sender as Button;

				string topicHtml = "";
				int bid = Convert.ToInt32(btn.Tag);

				string strSQL = "Select Topic_htm  from topic_mas where Id= " + bid + " ";
				string tableName = "topic_mas";

				System.Data.DataTable oTbl = _sql.Get_DataTable(strSQL, tableName);

				if (oTbl.Rows.Count > 0)
				{
					topicHtml = oTbl.Rows[0]["Topic_htm"].ToString();
				}

				string systemDocuments = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				getFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

				// This constructor overwrites the file and writes UTF-8 without a byte order mark,
				// while the constructor path writes with one.
				System.IO.StreamWriter file = new System.IO.StreamWriter(Path.Combine(systemDocuments, "JALDELIX_html.html"));
				file.Write(topicHtml);

				file.Close();
				Geninfo_browser.Source = new Uri(getFolderPath + "/JALDELIX_html.html");

				// Writes a DWORD 0 under HKCU FeatureControl\FEATURE_WARN_ON_SEC_CERT_REV_FAILED,
				// with the HTML file name as the value name.
				SetBrowserFeatureControlKey("FEATURE_WARN_ON_SEC_CERT_REV_FAILED", "JALDELIX_html.html", 0);
				btn_print.Visibility = Visibility.Visible;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}
		void AddStyles()
		{
			try
			{
				// Document stays null until the browser has loaded a page, so nothing is added
				// before the first navigation.
				if (Geninfo_browser.Document != null)
				{
					mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)Geninfo_browser.Document;
					int count = doc.styleSheets.length;
					mshtml.IHTMLStyleSheet ss = doc.createStyleSheet("", count + 1);

					// Reads BrowserStyle.css from the executable's folder. If the file is missing,
					// the method throws and only the message is shown.
					string html = System.IO.File.ReadAllText(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "BrowserStyle.css"));
					ss.cssText = html;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// CreateSubKey opens the key, or creates it if absent. The value is stored under appName
		/// as a DWORD.
		/// </summary>
		private static void SetBrowserFeatureControlKey(string feature, string appName, uint value)
		{
			using (var key = Registry.CurrentUser.CreateSubKey(
				String.Concat(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\", feature),
				RegistryKeyPermissionCheck.ReadWriteSubTree))
			{
				key.SetValue(appName, value, RegistryValueKind.DWord);
			}
		}


		private void Print_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				var pgeSetup = "Software\\Microsoft\\Internet Explorer\\PageSetup";
				bool value = true;
				string name = "footer";
				object footer = string.Empty;
				// OpenSubKey returns null if the PageSetup key doesn't exist. SetValue then
				// throws, the catch shows the error and no print starts.
				RegistryKey regKey = Registry.CurrentUser.OpenSubKey(pgeSetup, value);
				Console.Write(pgeSetup);
				regKey.SetValue(name, footer);
				regKey.Close();


				mshtml.IHTMLDocument2 document = Geninfo_browser.Document as mshtml.IHTMLDocument2;
				// With showUI set to true, the print dialog opens for whatever page the browser
				// currently holds.
				document.execCommand("Print", true, null);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}


		/// <summary>
		/// Starts the shell "print" verb on the file, lets it run for three seconds after it
		/// becomes idle, then closes its window.
		/// </summary>
		void SendToPrinter(string filepath)
		{

			try
			{
				ProcessStartInfo info = new ProcessStartInfo();
				info.Verb = "print";
				info.FileName = filepath;
				info.CreateNoWindow = true;
				info.WindowStyle = ProcessWindowStyle.Hidden;

				Process p = new Process();
				p.StartInfo = info;
				p.Start();

				p.WaitForInputIdle();
				System.Threading.Thread.Sleep(3000);
				// CloseMainWindow returns false when there is no main window to close, and in that
				// case the process is killed.
				if (false == p.CloseMainWindow())
					p.Kill();

			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}


		}


		private void Geninfo_browser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
		{

		}
	}
}
