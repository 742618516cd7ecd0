/*
 * Exercises sqlitehelper against two in-process FormularyApiServer instances, one on data.json and
 * one on empty.json, each started once on its own free port and left running for the whole run.
 * xUnit builds a new instance for each test, and its field initializers and constructor switch the
 * working directory to a fresh temporary one and clear MessageBox.Shown. Dispose switches back and
 * deletes that directory. Parallel runs are off because the working directory and MessageBox.Shown
 * belong to the whole process.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using FormularyApi;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TORTENOR.Tests
{
    /// <summary>
    /// sqlitehelper as the pages call it, against the API stand-in, each test in a directory of its
    /// own (the data file is Formulary.dll in the working directory).
    /// </summary>
    public class SqliteHelperTests : IDisposable
    {
        /// <summary>
        /// Static initializers run in order, so both servers are listening before any test uses
        /// their URLs.
        /// </summary>
        static readonly string Api = StartApi("data.json");
        static readonly string EmptyApi = StartApi("empty.json");
        const string AuthKey = "AB12C";

        // ImportinData.createdb_table's CREATE statements, in its order.
        static readonly string[] CreateTables =
        {
            "create table brand_mas (brand_id INTEGER NOT NULL PRIMARY KEY  UNIQUE, brand_name	TEXT NOT NULL, is_combi	TEXT NOT NULL,  generic_id	INTEGER NOT NULL DEFAULT 0, combination_id	TEXT NOT NULL, brand_content	TEXT NOT NULL, manufacturer_id	INTEGER NOT NULL DEFAULT 0, brand_price	TEXT NOT NULL, isActive	TEXT NOT NULL , VersionId	INTEGER NOT NULL DEFAULT 0, Img1	TEXT NOT NULL, Img2	TEXT NOT NULL, Img3	TEXT NOT NULL,  html_doc TEXT NOT NULL )",
            "create table brands_presentation (pres_id INTEGER NOT NULL PRIMARY KEY  UNIQUE, brand_id	INTEGER NOT NULL, pres_name	TEXT NOT NULL,  pres_price	TEXT NOT NULL , pres_comp	TEXT NOT NULL, pres_pack	TEXT NOT NULL, pres_presentation	TEXT NOT NULL  , isActive	TEXT NOT NULL, VersionId	INTEGER NOT NULL DEFAULT 0 )",
            "create table disease_mas (disease_id INTEGER NOT NULL PRIMARY KEY  UNIQUE,  disease_name	TEXT NOT NULL,  disease_treatment	TEXT NOT NULL , Disease_treat_new	TEXT NOT NULL, isActive	TEXT NOT NULL,  VersionId	INTEGER NOT NULL DEFAULT 0, Img1	Text NOT NULL, Img2	TEXT NOT NULL, Img3	TEXT NOT NULL, chapter	TEXT NOT NULL, html_doc	TEXT NOT NULL )",
            "create table drugclass (drugClass_id INTEGER NOT NULL PRIMARY KEY  UNIQUE,  drugClass	TEXT NOT NULL,  drugclass_description	TEXT NOT NULL , isActive	TEXT NOT NULL,  VersionId	INTEGER NOT NULL DEFAULT 0, Img1	Text NOT NULL, Img2	TEXT NOT NULL, Img3	TEXT NOT NULL )",
            "create table generic_drugclass (Id INTEGER NOT NULL PRIMARY KEY  UNIQUE,  genericID	INTEGER NOT NULL DEFAULT 0, drugclass	INTEGER NOT NULL DEFAULT 0,  isActive	TEXT NOT NULL,  VersionId	INTEGER NOT NULL DEFAULT 0  )",
            "create table genericmas (Generic_id INTEGER NOT NULL PRIMARY KEY  UNIQUE, generic_name	TEXT NOT NULL,  generic_license	TEXT NOT NULL , generic_Pk	TEXT NOT NULL, generic_Pd	TEXT NOT NULL, generic_DoseDes	TEXT NOT NULL, 	generic_dose	TEXT NOT NULL, generic_adm	TEXT NOT NULL, generic_contra	TEXT NOT NULL, generic_preg	TEXT NOT NULL, generic_BF	TEXT NOT NULL, generic_side	TEXT NOT NULL, generic_interactions	TEXT NOT NULL, generic_poison	TEXT NOT NULL, generic_uses	TEXT NOT NULL, isActive	TEXT NOT NULL,  VersionId	INTEGER NOT NULL DEFAULT 0 , Img1	Text NOT NULL, Img2	TEXT NOT NULL, Img3	TEXT NOT NULL,  html_doc	TEXT NOT NULL  )",
            "create table manufacturer (manufacturer_id INTEGER NOT NULL PRIMARY KEY  UNIQUE,  manufacturer_name	TEXT NOT NULL , isActive	TEXT NOT NULL,  VersionId	INTEGER NOT NULL DEFAULT 0 ,  Img1	Text NOT NULL, Img2	TEXT NOT NULL, Img3	TEXT NOT NULL   )",
            "create table topic_mas (Id INTEGER NOT NULL PRIMARY KEY  UNIQUE, Type INTEGER NOT NULL DEFAULT 0, Type_des	TEXT NOT NULL , Topic_name	TEXT NOT NULL,  Topic_htm	Text NOT NULL   )",
            "create table versionctrl (Id INTEGER NOT NULL PRIMARY KEY  UNIQUE,version_id INTEGER NOT NULL  DEFAULT 0,  VersionDate	TEXT NOT NULL , edition_no TEXT NOT NULL, update_no TEXT NOT NULL, year_no  TEXT NOT NULL, v_stat TEXT NOT NULL, create_dt  TEXT NOT NULL, create_user TEXT NOT NULL, upd_dt TEXT NOT NULL, upd_user TEXT NOT NULL, del_flag TEXT NOT NULL )",
        };

        readonly string _oldDir = Directory.GetCurrentDirectory();
        /// <summary>
        /// A new directory per test instance, so no database file is carried over from an earlier
        /// test.
        /// </summary>
        readonly string _dir = Directory.CreateTempSubdirectory("tortenor").FullName;
        readonly sqlitehelper _sql;

        public SqliteHelperTests()
        {
            // Done before _sql is built and messages are cleared, so the helper starts in this
            // test's directory with an empty message record.
            Directory.SetCurrentDirectory(_dir);
            MessageBox.Shown.Clear();
            _sql = new sqlitehelper();
        }

        public void Dispose()
        {
            // Restored before the delete, because Windows does not let a process delete its own
            // current directory.
            Directory.SetCurrentDirectory(_oldDir);
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Port 0 makes the OS choose an unused port, which is read and released. It also yields a
        /// port where nothing listens, as the connection failure test needs.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The data file is resolved against the test binaries' directory, not the temporary
        /// working directory. The returned URL ends in a slash, the same form as the server's
        /// prefix.
        /// </summary>
        static string StartApi(string dataFile)
        {
            int port = FreePort();
            new FormularyApiServer("127.0.0.1", port, Path.Combine(AppContext.BaseDirectory, dataFile)).Start();
            return "http://127.0.0.1:" + port + "/";
        }

        /// <summary>
        /// Takes the first row and throws if there is none; column 0 carries the value of scalar
        /// queries such as count(*).
        /// </summary>
        DataRow Row(string sql)
        {
            return _sql.Get_DataTable(sql, "t").Rows[0];
        }

        [Fact]
        public void Import_fills_the_nine_tables_and_the_drug_class_query_finds_its_generics()
        {
            // The tables must exist first, since each download writes into them.
            foreach (string create in CreateTables)
            {
                Assert.True(_sql.ExecuteNonQuery(create));
            }
            Func<int, int, string, string, int>[] downloads = { _sql.GetBrand_api, _sql.GetBrandpresn_api, _sql.Gettingdisease_api, _sql.GetDrugClass_api, _sql.Getgendrugclass_api, _sql.GetGeneric_api, _sql.GetManufacturer_api, _sql.GetTopic_api, _sql.versnctrl_api };
            foreach (var download in downloads)
            {
                // 1 is the success result of every download.
                Assert.Equal(1, download(1, 0, AuthKey, Api));
            }
            // Row counts in table order, joined by spaces; SQLite returns count(*) as a long,
            // which prints as plain digits.
            Assert.Equal("4 4 2 2 3 3 2 10 2", string.Join(" ", new[] { "brand_mas", "brands_presentation", "disease_mas", "drugclass", "generic_drugclass", "genericmas", "manufacturer", "topic_mas", "versionctrl" }.Select(t => Row("select count(*) from " + t)[0])));

            DataRow brand = Row("select * from brand_mas where brand_id=1");
            // Text keeps its padding, as in " Airolin ", so display code must Trim, as UserProfile
            // does. INTEGER columns come back as long, hence 1L.
            Assert.Equal(new object[] { " Airolin ", 1L, "", "  ", "  ", "  ", "", "<html><body><h1>Airolin</h1></body></html>" },
                new[] { "brand_name", "generic_id", "combination_id", "brand_content", "brand_price", "Img1", "Img2", "html_doc" }.Select(c => brand[c]));
            DataRow disease = Row("select * from disease_mas where disease_id=1");
            Assert.Equal(new object[] { " Asthma ", " 1 ", "", "" }, new[] { "disease_name", "isActive", "chapter", "Img3" }.Select(c => disease[c]));
            Assert.Equal(" 12.5 ", Row("select pres_price from brands_presentation where pres_id=1")[0]);
            // Drops Type 1 and checks that the remaining distinct types come in row order as 2
            // then 3.
            Assert.Equal(new[] { "2", "3" }, _sql.Get_DataTable("Select distinct Type, Type_des from topic_mas", "topic_mas").Rows.Cast<DataRow>().Select(r => r["Type"].ToString()).Where(t => t != "1"));
            // The newest version row is the one with the largest Id, and its text must parse with
            // Convert.ToDateTime.
            Assert.Equal(new DateTime(2026, 6, 1), Convert.ToDateTime(Row("Select * from versionctrl where Id=(select max(Id) from versionctrl )")["VersionDate"]));

            // The id is put in quotes as '2'; the INTEGER affinity of drugClass_id makes SQLite
            // compare it as the number 2.
            DataTable generics = _sql.Get_DataTable("select g.generic_name,g.Generic_id,d.drugclass from generic_drugclass c inner join genericmas  g on g.generic_ID=c.genericID"
               + " inner join drugclass d on d.drugClass_id =c.drugClass where d.drugClass_id='" + 2 + "'", "generic_drugclass");
            // The names are sorted before comparing, since the join gives no row order.
            Assert.Equal(new[] { " Amlodipine ", " Enalapril " }, generics.Rows.Cast<DataRow>().Select(r => r["generic_name"].ToString()).OrderBy(n => n));
        }

        [Fact]
        public void A_failed_download_returns_0_and_keeps_the_old_rows()
        {
            // CreateTables[2] is disease_mas; the single row inserted here is the one whose
            // survival is checked below.
            _sql.ExecuteNonQuery(CreateTables[2]);
            _sql.Save("insert into disease_mas values (9,' Old ',' ',' ',' 1 ',1,'','','','','<p/>')");

            // Neither reply carries table rows, so the download returns 0 without showing a
            // message.
            Assert.Equal(0, _sql.Gettingdisease_api(99, 0, AuthKey, Api));
            Assert.Equal(0, _sql.Gettingdisease_api(1, 0, AuthKey, EmptyApi));
            Assert.Empty(MessageBox.Shown);
            // Nothing listens on a fresh free port, so the request fails to connect and exactly
            // one "Invalid Connection" message is shown.
            Assert.Equal(0, _sql.Gettingdisease_api(1, 0, AuthKey, "http://127.0.0.1:" + FreePort() + "/"));
            Assert.Equal(new[] { "Invalid Connection" }, MessageBox.Shown);
            // group_concat still gives only " Old ", so none of the three failures removed or
            // added rows.
            Assert.Equal(" Old ", Row("select group_concat(disease_name) from disease_mas")[0]);

            // A reply row without Type_des makes the insert fail after the old rows were deleted.
            _sql.ExecuteNonQuery(CreateTables[7]);
            // CreateTables[7] is topic_mas.
            _sql.Save("insert into topic_mas values (9,2,' Old ',' Old ',' ')");
            Assert.Equal(0, _sql.GetTopic_api(1, 0, AuthKey, EmptyApi));
            // For this to hold, the delete must be undone when the insert fails.
            Assert.Equal(" Old ", Row("select group_concat(Topic_name) from topic_mas")[0]);
        }

        [Fact]
        public void GetUrl_returns_the_last_UrlMas_row_or_nothing()
        {
            // With no UrlMas table the result is an empty string, not an exception.
            Assert.Equal("", _sql.getUrl());
            _sql.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS UrlMas(websiteurl text,appVersion text)");
            Assert.Equal("", _sql.getUrl());
            _sql.Save("insert into UrlMas values ('http://first/','1'),('http://last/','1')");
            // The row inserted last is returned.
            Assert.Equal("http://last/", _sql.getUrl());
        }

        [Theory]
        [InlineData(null, "")]
        [InlineData("null", "")]
        [InlineData(" dd-MMM-yyyy ", "")]
        [InlineData("day-month-year", "")]
        [InlineData(" O'Neil ", "O`Neil")]
        public void Is_blank_normalises_form_text(string text, string expected)
        {
            // null, the text "null" and the two date placeholders give ""; otherwise the text is
            // trimmed and ' becomes a backquote.
            Assert.Equal(expected, _sql.is_blank(text));
        }

        [Fact]
        public void Helpers_report_tables_counts_and_failures()
        {
            // TableExists is true while t is absent and false once it exists.
            Assert.True(_sql.TableExists("t", _sql.constring));
            Assert.True(_sql.ExecuteNonQuery("create table t (a int)"));
            Assert.False(_sql.TableExists("t", _sql.constring));
            // Save returns the number of affected rows, and 0 when the statement fails;
            // ExecuteNonQuery returns false on failure.
            Assert.Equal(2, _sql.Save("insert into t values (1),(2)"));
            Assert.Equal(0, _sql.Save("insert into missing values (1)"));
            Assert.False(_sql.ExecuteNonQuery("insert into missing values (1)"));

            DataTable previous = _sql.Get_DataTable("select a from t", "t");
            // A failed query gives back the same DataTable object as the previous successful call,
            // not a new empty one.
            Assert.Same(previous, _sql.Get_DataTable("select * from missing", "missing"));
            // Single proves the failed Save and ExecuteNonQuery showed nothing, and that only the
            // failed query reported the SQLite error.
            Assert.Contains("no such table: missing", MessageBox.Shown.Single());
        }
    }
}
