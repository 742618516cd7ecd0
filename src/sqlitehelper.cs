/*
 * Keeps a local SQLite database and refreshes its tables from a web service. Get_DataTable, Save
 * and ExecuteNonQuery each open constring if it is closed, run one statement and close it again in
 * finally. They report failure by message box, 0 or false rather than by throwing. Each *_api
 * method posts the user's id, type and auth_key as JSON to websiteurl plus an endpoint path and
 * parses the JSON reply into a DataTable. It probes the local table, then deletes all its rows and
 * inserts the fetched ones in one transaction, returning 1, 2 or 0. getUrl reads a websiteurl
 * value from UrlMas, and is_blank normalises input text.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Windows;
using System.Net;
using System.Net.Http;
using System.Web;

namespace TORTENOR
{
    /// <summary>
    /// Every method shares constring and the scratch fields below, so each call overwrites state
    /// left by the one before it.
    /// </summary>
    class sqlitehelper
    {
        /// <summary>
        /// The adapter and command are overwritten by Get_DataTable, Save and ExecuteNonQuery;
        /// TableExists and the sync methods declare their own local cmd, which hides this field.
        /// </summary>
        SQLiteDataAdapter adp;
        SQLiteCommand cmd;
        /// <summary>
        /// Each successful Get_DataTable call replaces this with a new table rather than clearing
        /// it, so tables handed out earlier keep their rows.
        /// </summary>
        DataTable dt = new DataTable();
        /// <summary>
        /// Carries Save's result from the try or catch to the single return.
        /// </summary>
        int rowcount;
        /// <summary>
        /// Reset to false at the start of each ExecuteNonQuery call; it is the value that method's
        /// catch returns.
        /// </summary>
        bool _rvalue;
        /// <summary>
        /// One connection object shared by every method below; each method opens it only when it is
        /// Closed and closes it when done, so it normally rests closed between calls.
        /// </summary>
        public SQLiteConnection constring = new SQLiteConnection("Data Source=Formulary.dll");
        /// <summary>
        /// Returns true only when sqlite_master has no table named tableName, and false when one is
        /// found; the name is bound as a parameter, and the given connection is opened here and
        /// closed again before either return.
        /// </summary>
        public bool TableExists(string tableName, SQLiteConnection connection)
        {
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = connection;
                connection.Open();
                // COUNT(*) always yields exactly one row, so ExecuteScalar gives a number here;
                // for example a matching table gives 1, which makes the method return false.
                cmd.CommandText = "SELECT COUNT(*) AS QtRecords FROM sqlite_master WHERE type = 'table' AND name = @name";
                cmd.Parameters.AddWithValue("@name", tableName);
                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                {
                    connection.Close();
                    return false;
                }
                connection.Close();
            }
            return true;
        }
        /// <summary>
        /// Runs qry and returns its result as a DataTable named table_name. Errors are shown in a
        /// message box rather than thrown. On failure the result is whatever dt held from an
        /// earlier call, or an empty table if no call has succeeded yet.
        /// </summary>
        public DataTable Get_DataTable(string qry, string table_name)
        {
            try
            {
                // Opening only when Closed lets an already open connection be reused; the finally
                // below closes it either way.
                if (constring.State == ConnectionState.Closed)
                {
                    constring.Open();
                }
                cmd = new SQLiteCommand(qry, constring);
                // qry is executed here and then again inside Fill below, so any change qry makes
                // to the database is applied twice; a plain SELECT is simply read twice.
                cmd.ExecuteNonQuery();
                // The new table takes table_name as its TableName, so it is a different object
                // from the one any earlier call returned.
                dt = new DataTable(table_name);
                adp = new SQLiteDataAdapter(cmd);
                // Fill adds one column per result column and one DataRow per result row.
                adp.Fill(dt);

            }
            catch (Exception e)
            {
                // ToString includes the stack trace, so the user sees the full exception while the
                // caller sees no error.
                MessageBox.Show(e.ToString());
            }
            finally
            {
                // Checking Open before closing keeps a failed Open from throwing again in finally;
                // either way constring is left closed.
                if (constring.State == ConnectionState.Open)
                {
                    constring.Close();
                }

            }
            return dt;
        }
        /// <summary>
        /// Returns the affected-row count. Exceptions are swallowed, and a failed call returns 0.
        /// </summary>
        public int Save(string qry)
        {
            try
            {
                if (constring.State == ConnectionState.Closed)
                {
                    constring.Open();
                }
                cmd = new SQLiteCommand();
                cmd.CommandText = qry;
                cmd.CommandType = CommandType.Text;
                cmd.Connection = constring;
                // The count of rows changed by the statement, so for example an UPDATE matching 3
                // rows gives 3.
                rowcount = cmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                rowcount = 0;
            }
            finally
            {
                if (constring.State == ConnectionState.Open)
                {
                    constring.Close();
                }

            }
            return rowcount;
        }
        /// <summary>
        /// Runs str, discards any result, and returns true if it finished or false if it threw. The
        /// sync methods pass it a select count(*) probe, so false there means the table could not
        /// be queried, for example because it does not exist.
        /// </summary>
        public bool ExecuteNonQuery(string str)
        {
            // Reset per call so the catch never returns a value left from an earlier call.
            _rvalue = false;
            cmd = new SQLiteCommand();
            try
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = str;
                cmd.Connection = constring;
                if (constring.State == ConnectionState.Closed)
                {
                    constring.Open();
                }

                cmd.ExecuteNonQuery();
                // The return value is fixed before finally runs, so the connection is still closed
                // when the caller gets true.
                return true;
            }
            catch (Exception)
            {
                return _rvalue;
            }
            finally
            {
                if (constring.State == ConnectionState.Open)
                {
                    constring.Close();
                }
            }

        }
        /// <summary>
        /// Downloads disease rows from websiteurl plus api/getDiseasemas/ and replaces disease_mas
        /// with them. Returns 1 when the last insert changed a row, 2 for one exact
        /// protocol-violation message, and 0 for every other outcome, including an empty reply, a
        /// reply that is not a table, or a local table that cannot be queried.
        /// </summary>
        public int Gettingdisease_api(int userid, int user_type, string auth_key, string websiteurl)
        {
            string result = "";
            // A new WebClient per call; UploadString below sends postData as the body of a POST.
            WebClient _webclient = new WebClient();
            try
            {
                // The body is the JSON form of a user_det_apidata holding user_type, auth_key and
                // userid.
                var postData = JsonConvert.SerializeObject(new user_det_apidata { type = user_type, auth_key = auth_key, userid = userid });
                // websiteurl is joined as is, so it needs its trailing slash; without one the
                // endpoint path is glued onto the last part of the base.
                string url = websiteurl + "api/getDiseasemas/";
                // WebClient throws WebException for network failures and non-success HTTP
                // statuses, and the outer catch turns those into a message and a return value.
                result = _webclient.UploadString(url, postData);
                DataTable ans = new DataTable();
                try
                {
                    // The reply must be a JSON array of flat objects, each property becoming a
                    // column and each object a row; anything else throws here and 0 is returned
                    // with no message.
                    ans = JsonConvert.DeserializeObject<DataTable>(result);
                }
                catch (Exception)
                {
                    return 0;
                }
                
                // An empty array leaves disease_mas as it is and returns 0. A literal null reply
                // deserializes to null, so ans.Rows throws and the outer catch shows that message
                // and returns 0.
                if (ans.Rows.Count > 0)
                {
                    // The old rows are deleted inside the insert transaction below, so if an insert
                    // fails the table returns to its old rows.
                    if (ExecuteNonQuery("select count(*) from  disease_mas"))
                    {
                        // Holds only the last insert's row count; with 3 fetched rows it is the
                        // third insert's result, normally 1, which makes the method return 1.
                        int status = 0;
                        // The ExecuteNonQuery probe closed the connection in its finally, so it is
                        // reopened here and stays open for the whole transaction.
                        if (constring.State == ConnectionState.Closed)
                        {
                            constring.Open();
                        }
                        // Commit is reached only after the delete and every insert have run
                        // without throwing.
                        using (var trans = this.constring.BeginTransaction())
                        {
                            // The command is not given trans, but an SQLite transaction covers all
                            // statements on its connection, so the delete and inserts run inside
                            // it.
                            SQLiteCommand cmd = constring.CreateCommand();
                            cmd.CommandText = "Delete from  disease_mas";
                            cmd.ExecuteNonQuery();
                            foreach (DataRow row in ans.Rows)
                            {
                                // The same command is reused for every row, so parameters from the
                                // previous row are cleared and the CommandText set on the first
                                // pass replaces the delete.
                                cmd.Parameters.Clear();
                                // Img1, Img2, Img3 and chapter are written as empty strings for
                                // every row; only the other seven columns come from the reply.
                                cmd.CommandText = "Insert into disease_mas(disease_id,disease_name,disease_treatment,Disease_treat_new,isActive,VersionId,Img1,Img2,Img3,chapter,html_doc) values(@disease_id,@disease_name,@disease_treatment,@Disease_treat_new,@isActive,@VersionId,'' , '' ,'' ,'',@html_doc )";
                                cmd.Parameters.AddWithValue("@disease_id", row["disease_id"]);
                                // Text values get one space on each side, so for example Asthma is
                                // stored as " Asthma " and a DBNull becomes two spaces; disease_id
                                // and VersionId are bound as their raw values.
                                cmd.Parameters.AddWithValue("@disease_name", " " + row["disease_name"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@disease_treatment", " " + row["disease_treatment"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@Disease_treat_new", " " + row["Disease_treat_new"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@isActive", " " + row["isActive"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@VersionId", row["VersionId"]);
                                // html_doc is the only text column stored without padding.
                                cmd.Parameters.AddWithValue("@html_doc", row["html_doc"].ToString());
                                // If the reply lacks any column read above, row[...] throws before
                                // this insert, and the outer catch shows that message and returns
                                // 0.
                                status = cmd.ExecuteNonQuery();
                            }
                            trans.Commit();
                        }

                        if (constring.State == ConnectionState.Open)
                        {
                            constring.Close();
                        }
                        if (status > 0)
                        {
                            return 1;
                        }
                    }

                }
                // Reached when the reply has no rows, the table probe returned false, or the last
                // insert reported 0 rows.
                return 0;
            }
            catch (Exception ex)
            {
                // Only an exception whose Message is exactly this text gives the Wi-Fi prompt and
                // 2; any other WebException shows Invalid Connection and gives 0.
                if (ex.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                {
                    MessageBox.Show("Please Connect to Wifi.");
                    return 2;
                }
                else
                {
                    // Exceptions that are not WebException, such as a SQLite error or a missing
                    // reply column, show their own message.
                    MessageBox.Show(ex is WebException ? "Invalid Connection" : ex.Message);
                    return 0;
                }
            }

        }
        /// <summary>
        /// Same fetch-and-replace flow as Gettingdisease_api, here from api/getGeneric/ into
        /// genericmas, with a 10-second pause before Commit and the connection closed inside the
        /// transaction block.
        /// </summary>
        public int GetGeneric_api(int userid, int user_type, string auth_key, string websiteurl)
        {
            string result = "";
            WebClient _webclient = new WebClient();
            try
            {
                var postData = JsonConvert.SerializeObject(new user_det_apidata { type = user_type, auth_key = auth_key, userid = userid });
                string url = websiteurl + "api/getGeneric/";
                result = _webclient.UploadString(url, postData);
                DataTable ans = new DataTable();
                try
                {
                    ans = JsonConvert.DeserializeObject<DataTable>(result);
                }
                catch (Exception)
                {
                    return 0;
                }
                if (ans.Rows.Count > 0)
                {
                    // The count from this SELECT is discarded; only whether genericmas can be
                    // queried matters.
                    if (ExecuteNonQuery("select count(*) from  genericmas"))
                    {
                        // counts rises once per row inserted, while status keeps only the last
                        // insert's row count.
                        int status = 0,counts=0;
                        if (constring.State == ConnectionState.Closed)
                        {
                            constring.Open();
                        }
                        // Created before BeginTransaction, yet its statements still run inside the
                        // transaction because SQLite transactions belong to the connection.
                        SQLiteCommand cmd = constring.CreateCommand();
                        using (var trans = this.constring.BeginTransaction())
                        {
                           
                            cmd.CommandText = "Delete from  genericmas";
                            cmd.ExecuteNonQuery();
                            foreach (DataRow row in ans.Rows)
                            {
                                cmd.Parameters.Clear();
                                // Img1 to Img3 are written as empty strings; the other 18 columns
                                // are bound from the reply.
                                cmd.CommandText = "Insert into genericmas(Generic_id,generic_name,generic_license,generic_Pk,generic_Pd,generic_DoseDes,generic_dose,generic_adm,generic_contra,generic_preg,generic_BF,generic_side,generic_interactions,generic_poison,generic_uses,isActive,VersionId,Img1,Img2,Img3,html_doc) values(@Generic_id,@generic_name,@generic_license,@generic_Pk,@generic_Pd,@generic_DoseDes,@generic_dose,@generic_adm,@generic_contra,@generic_preg,@generic_BF,@generic_side,@generic_interactions,@generic_poison,@generic_uses,@isActive,@VersionId,'' , '' ,'',@html_doc )";
                                cmd.Parameters.AddWithValue("@Generic_id", row["Generic_id"]);
                                // All fifteen text fields from generic_name to isActive get a
                                // space on each side; Generic_id and VersionId stay raw and
                                // html_doc is unpadded.
                                cmd.Parameters.AddWithValue("@generic_name", " " + row["generic_name"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@generic_license", " " + row["generic_license"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@generic_Pk", " " + row["generic_Pk"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@generic_Pd", " " + row["generic_Pd"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@generic_DoseDes", " " + row["generic_DoseDes"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@generic_dose", " " + row["generic_dose"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@generic_adm", " " + row["generic_adm"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@generic_contra", " " + row["generic_contra"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@generic_preg", " " + row["generic_preg"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@generic_BF", " " + row["generic_BF"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@generic_side", " " + row["generic_side"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@generic_interactions", " " + row["generic_interactions"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@generic_poison", " " + row["generic_poison"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@generic_uses", " " + row["generic_uses"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@isActive", " " + row["isActive"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@VersionId", row["VersionId"]);
                                cmd.Parameters.AddWithValue("@html_doc", row["html_doc"].ToString());
                                status = cmd.ExecuteNonQuery();
                                counts++;
                            }
                            // Blocks the calling thread for 10000 ms, 10 seconds, while the
                            // transaction is still open, so any call that reaches this point takes
                            // at least that long.
                            System.Threading.Thread.Sleep(10000);
                            if (counts == ans.Rows.Count)
                            {
                                // Unlike the other sync methods, the connection is closed here
                                // right after Commit, inside the using block, and no close follows
                                // the block.
                                trans.Commit();
                                if (constring.State == ConnectionState.Open)
                                {
                                    constring.Close();
                                }
                            }
                            else
                            {
                                MessageBox.Show(counts.ToString());
                            }
                           
                        }

                        
                        
                        // As elsewhere, 1 depends only on the last insert having changed a row.
                        if (status > 0)
                        {
                            return 1;
                        }
                    }

                }
                return 0;
            }
            catch (Exception ex)
            {
                if (ex.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                {
                    MessageBox.Show("Please Connect to Wifi.");
                    return 2;
                }
                else
                {
                    MessageBox.Show(ex is WebException ? "Invalid Connection" : ex.Message);
                    return 0;
                }
            }

        }
        /// <summary>
        /// Fetches brand rows from api/getBrand/ and replaces brand_mas, with the same return
        /// values as Gettingdisease_api.
        /// </summary>
        public int GetBrand_api(int userid, int user_type, string auth_key, string websiteurl)
        {
            string result = "";
            WebClient _webclient = new WebClient();
            try
            {
                // Fields are set one at a time here; the serialized body carries the same three
                // values as the initializer form used above.
                user_det_apidata userdet = new user_det_apidata();
                userdet.type = user_type;
                userdet.auth_key = auth_key;
                userdet.userid = userid;

                string url = websiteurl + "api/getBrand/";
                var postData = JsonConvert.SerializeObject(userdet);
                result = _webclient.UploadString(url, postData);
                DataTable ans = new DataTable();
                try
                {
                    ans = JsonConvert.DeserializeObject<DataTable>(result);
                }
                catch (Exception)
                {
                    return 0;
                }
                if (ans.Rows.Count > 0)
                {
                    // A failing probe skips the delete and insert entirely, so brand_mas keeps its
                    // rows and the method returns 0.
                    if (ExecuteNonQuery("select count(*) from  brand_mas"))
                    {
                        int status = 0;
                        if (constring.State == ConnectionState.Closed)
                        {
                            constring.Open();
                        }
                        using (var trans = this.constring.BeginTransaction())
                        {
                            SQLiteCommand cmd = constring.CreateCommand();
                            cmd.CommandText = "Delete from  brand_mas";
                            cmd.ExecuteNonQuery();
                            foreach (DataRow row in ans.Rows)
                            {
                                cmd.Parameters.Clear();
                                // combination_id, Img2 and Img3 get empty strings, while
                                // brand_content, brand_price and Img1 get two spaces each; these
                                // literals are the same for every row.
                                cmd.CommandText = "Insert into brand_mas(brand_id,brand_name,is_combi,generic_id,combination_id,brand_content,manufacturer_id,brand_price,isActive,VersionId,Img1,Img2,Img3,html_doc) values(@brand_id,@brand_name,@is_combi,@generic_id , '' ,'  ',@manufacturer_id,'  ',@isActive,@VersionId ,'  ','','',@html_doc )";
                                cmd.Parameters.AddWithValue("@brand_id", row["brand_id"]);
                                cmd.Parameters.AddWithValue("@brand_name", " " + row["brand_name"].ToString() + " ");
                                // The row value is joined without ToString, which gives the same
                                // text, so for example 1 becomes " 1 " and a DBNull becomes two
                                // spaces.
                                cmd.Parameters.AddWithValue("@is_combi", " " + row["is_combi"] + " ");
                                // generic_id is bound raw, so it keeps the type the JSON parser
                                // gave it rather than becoming padded text.
                                cmd.Parameters.AddWithValue("@generic_id", row["generic_id"]);
                                cmd.Parameters.AddWithValue("@manufacturer_id", " " + row["manufacturer_id"] + " ");
                                cmd.Parameters.AddWithValue("@isActive", " " + row["isActive"] + " ");
                                cmd.Parameters.AddWithValue("@VersionId", row["VersionId"]);
                                cmd.Parameters.AddWithValue("@html_doc", row["html_doc"].ToString());
                                status = cmd.ExecuteNonQuery();
                            }
                            trans.Commit();
                        }


                        if (constring.State == ConnectionState.Open)
                        {
                            constring.Close();
                        }
                        if (status > 0)
                        {
                            return 1;
                        }
                    }

                }
                return 0;
            }
            catch (Exception ex)
            {
                if (ex.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                {
                    MessageBox.Show("Please Connect to Wifi.");
                    return 2;
                }
                else
                {
                    MessageBox.Show(ex is WebException ? "Invalid Connection" : ex.Message);
                    return 0;
                }
            }

        }
        /// <summary>
        /// Fetches presentation rows from api/getBrandsPresentation/ and replaces
        /// brands_presentation, with the same return values as the other sync methods.
        /// </summary>
        public int GetBrandpresn_api(int userid, int user_type, string auth_key, string websiteurl)
        {
            string result = "";
            WebClient _webclient = new WebClient();
            try
            {
                user_det_apidata userdet = new user_det_apidata();
                userdet.type = user_type;
                userdet.auth_key = auth_key;
                userdet.userid = userid;

                string url = websiteurl + "api/getBrandsPresentation/";
                var postData = JsonConvert.SerializeObject(userdet);
                result = _webclient.UploadString(url, postData);
                DataTable ans = new DataTable();
                try
                {
                    ans = JsonConvert.DeserializeObject<DataTable>(result);
                }
                catch (Exception)
                {
                    return 0;
                }
                if (ans.Rows.Count > 0)
                {
                    if (ExecuteNonQuery("select count(*) from  brands_presentation"))
                    {
                        int status = 0;
                        if (constring.State == ConnectionState.Closed)
                        {
                            constring.Open();
                        }
                        using (var trans = this.constring.BeginTransaction())
                        {
                            SQLiteCommand cmd = constring.CreateCommand();
                            // The delete runs only after the reply has parsed with at least one
                            // row, so a bad or empty reply never empties brands_presentation.
                            cmd.CommandText = "Delete from  brands_presentation";
                            cmd.ExecuteNonQuery();
                            foreach (DataRow row in ans.Rows)
                            {
                                cmd.Parameters.Clear();
                                // pres_comp is written as an empty string for every row; this
                                // table has no Img or html_doc columns, so nine columns are
                                // written.
                                cmd.CommandText = "Insert into brands_presentation(pres_id,brand_id,pres_name,pres_price,pres_comp,pres_pack,pres_presentation,isActive,VersionId) values(@pres_id, @brand_id  ,@pres_name,@pres_price, '' ,@pres_pack,@pres_presentation,@isActive, @VersionId)";
                                cmd.Parameters.AddWithValue("@pres_id", row["pres_id"]);
                                cmd.Parameters.AddWithValue("@brand_id", row["brand_id"]);
                                cmd.Parameters.AddWithValue("@pres_name", " " + row["pres_name"] + " ");
                                // pres_price is stored as padded text, so for example 12.5 becomes
                                // " 12.5 " rather than a number.
                                cmd.Parameters.AddWithValue("@pres_price", " " + row["pres_price"] + " ");
                                cmd.Parameters.AddWithValue("@pres_pack", " " + row["pres_pack"] + " ");
                                cmd.Parameters.AddWithValue("@pres_presentation", " " + row["pres_presentation"] + " ");
                                cmd.Parameters.AddWithValue("@isActive", " " + row["isActive"] + " ");
                                cmd.Parameters.AddWithValue("@VersionId", row["VersionId"]);
                                status = cmd.ExecuteNonQuery();
                            }
                            trans.Commit();
                        }

                        if (constring.State == ConnectionState.Open)
                        {
                            constring.Close();
                        }
                        
                        if (status > 0)
                        {
                            return 1;
                        }
                    }

                }
                return 0;
            }
            catch (Exception ex)
            {
                if (ex.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                {
                    MessageBox.Show("Please Connect to Wifi.");
                    return 2;
                }
                else
                {
                    MessageBox.Show(ex is WebException ? "Invalid Connection" : ex.Message);
                    return 0;
                }
            }

        }
        /// <summary>
        /// Fetches drug class rows from api/getDrugClass/ and replaces drugclass, returning 1, 2 or
        /// 0 as the other sync methods do.
        /// </summary>
        public int GetDrugClass_api(int userid, int user_type, string auth_key, string websiteurl)
        {
            string result = "";
            WebClient _webclient = new WebClient();
            try
            {
                user_det_apidata userdet = new user_det_apidata();
                userdet.type = user_type;
                userdet.auth_key = auth_key;
                userdet.userid = userid;

                string url = websiteurl + "api/getDrugClass/";
                var postData = JsonConvert.SerializeObject(userdet);
                result = _webclient.UploadString(url, postData);
                DataTable ans = new DataTable();
                try
                {
                    ans = JsonConvert.DeserializeObject<DataTable>(result);
                }
                catch (Exception)
                {
                    return 0;
                }
                if (ans.Rows.Count > 0)
                {
                    if (ExecuteNonQuery("select count(*) from  drugclass"))
                    {
                        int status = 0;
                        if (constring.State == ConnectionState.Closed)
                        {
                            constring.Open();
                        }
                        using (var trans = this.constring.BeginTransaction())
                        {
                            SQLiteCommand cmd = constring.CreateCommand();
                            cmd.CommandText = "Delete from  drugclass";
                            cmd.ExecuteNonQuery();
                            foreach (DataRow row in ans.Rows)
                            {
                                cmd.Parameters.Clear();
                                // Eight columns: drugClass_id and VersionId raw, drugClass,
                                // drugclass_description and isActive padded, and Img1 to Img3
                                // empty.
                                cmd.CommandText = "Insert into drugclass(drugClass_id,drugClass,drugclass_description,isActive,VersionId,Img1,Img2,Img3) values(@drugClass_id  ,@drugClass,@drugclass_description, @isActive, @VersionId ,'','','' )";
                                cmd.Parameters.AddWithValue("@drugClass_id", row["drugClass_id"]);
                                cmd.Parameters.AddWithValue("@drugClass", " " + row["drugClass"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@drugclass_description", " " + row["drugclass_description"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@isActive", " " + row["isActive"] + " ");
                                cmd.Parameters.AddWithValue("@VersionId", row["VersionId"]);
                                status = cmd.ExecuteNonQuery();
                            }
                            trans.Commit();
                        }


                        if (constring.State == ConnectionState.Open)
                        {
                            constring.Close();
                        }
                        if (status > 0)
                        {
                            return 1;
                        }
                    }

                }
                return 0;
            }
            catch (Exception ex)
            {
                if (ex.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                {
                    MessageBox.Show("Please Connect to Wifi.");
                    return 2;
                }
                else
                {
                    MessageBox.Show(ex is WebException ? "Invalid Connection" : ex.Message);
                    return 0;
                }
            }

        }
        /// <summary>
        /// Fetches rows from api/getVersionCtrl/ and replaces versionctrl, returning 1, 2 or 0 as
        /// the other sync methods do.
        /// </summary>
        public int versnctrl_api(int userid, int user_type, string auth_key, string websiteurl)
        {
            string result = "";
            WebClient _webclient = new WebClient();
            try
            {
                user_det_apidata userdet = new user_det_apidata();
                userdet.type = user_type;
                userdet.auth_key = auth_key;
                userdet.userid = userid;

                string url = websiteurl + "api/getVersionCtrl/";
                var postData = JsonConvert.SerializeObject(userdet);
                result = _webclient.UploadString(url, postData);
                DataTable ans = new DataTable();
                try
                {
                    ans = JsonConvert.DeserializeObject<DataTable>(result);
                }
                catch (Exception)
                {
                    return 0;
                }
                if (ans.Rows.Count > 0)
                {
                    if (ExecuteNonQuery("select count(*) from  versionctrl"))
                    {
                        int status = 0;
                        if (constring.State == ConnectionState.Closed)
                        {
                            constring.Open();
                        }
                        using (var trans = this.constring.BeginTransaction())
                        {
                            SQLiteCommand cmd = constring.CreateCommand();
                            cmd.CommandText = "Delete from  versionctrl";
                            cmd.ExecuteNonQuery();
                            foreach (DataRow row in ans.Rows)
                            {
                                cmd.Parameters.Clear();
                                // All twelve columns come from the reply; only id and version_id
                                // are bound raw and the other ten are padded text.
                                cmd.CommandText = "Insert into versionctrl(Id,version_id,VersionDate,edition_no,update_no,year_no,v_stat,create_dt,create_user,upd_dt,upd_user,del_flag ) values(@id, @version_id,  @VersionDate ,@edition_no ,@update_no,@year_no,@v_stat,@create_dt,@create_user,@upd_dt,@upd_user,@del_flag )";
                                // The row is read by the name id; a DataRow lookup falls back to a
                                // case-insensitive column match, so a reply column named Id also
                                // resolves.
                                cmd.Parameters.AddWithValue("@id", row["id"]);
                                cmd.Parameters.AddWithValue("@version_id", row["version_id"]);
                                // Dates and numbers here become padded text through the value's
                                // ToString; if the JSON parser typed VersionDate as DateTime, that
                                // text follows the current culture's date format.
                                cmd.Parameters.AddWithValue("@VersionDate", " " + row["VersionDate"] + " ");
                                cmd.Parameters.AddWithValue("@edition_no", " " + row["edition_no"] + " ");
                                cmd.Parameters.AddWithValue("@update_no", " " + row["update_no"] + " ");
                                cmd.Parameters.AddWithValue("@year_no", " " + row["year_no"] + " ");
                                cmd.Parameters.AddWithValue("@v_stat", " " + row["v_stat"] + " ");
                                cmd.Parameters.AddWithValue("@create_dt", " " + row["create_dt"] + " ");
                                cmd.Parameters.AddWithValue("@create_user", " " + row["create_user"] + " ");
                                cmd.Parameters.AddWithValue("@upd_dt", " " + row["upd_dt"] + " ");
                                cmd.Parameters.AddWithValue("@upd_user", " " + row["upd_user"] + " ");
                                cmd.Parameters.AddWithValue("@del_flag", " " + row["del_flag"] + " ");
                                status = cmd.ExecuteNonQuery();
                            }
                            trans.Commit();
                        } 
                        if (constring.State == ConnectionState.Open)
                        {
                            constring.Close();
                        }
                        if (status > 0)
                        {
                            return 1;
                        }
                    }

                }
                return 0;
            }
            catch (Exception ex)
            {
                if (ex.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                {
                    MessageBox.Show("Please Connect to Wifi.");
                    return 2;
                }
                else
                {
                    MessageBox.Show(ex is WebException ? "Invalid Connection" : ex.Message);
                    return 0;
                }
            }

        }
        /// <summary>
        /// Fetches manufacturer rows from api/getmanufacturer/ and replaces manufacturer, returning
        /// 1, 2 or 0 as the other sync methods do.
        /// </summary>
        public int GetManufacturer_api(int userid, int user_type, string auth_key, string websiteurl)
        {
            string result = "";
            WebClient _webclient = new WebClient();
            try
            {
                user_det_apidata userdet = new user_det_apidata();
                userdet.type = user_type;
                userdet.auth_key = auth_key;
                userdet.userid = userid;

                string url = websiteurl + "api/getmanufacturer/";
                var postData = JsonConvert.SerializeObject(userdet);
                result = _webclient.UploadString(url, postData);
                DataTable ans = new DataTable();
                try
                {
                    ans = JsonConvert.DeserializeObject<DataTable>(result);
                }
                catch (Exception)
                {
                    return 0;
                }
                if (ans.Rows.Count > 0)
                {
                    if (ExecuteNonQuery("select count(*) from  manufacturer"))
                    {
                        int status = 0;
                        if (constring.State == ConnectionState.Closed)
                        {
                            constring.Open();
                        }
                        using (var trans = this.constring.BeginTransaction())
                        {
                            SQLiteCommand cmd = constring.CreateCommand();
                            cmd.CommandText = "Delete from  manufacturer";
                            cmd.ExecuteNonQuery();
                            foreach (DataRow row in ans.Rows)
                            {
                                cmd.Parameters.Clear();
                                // Seven columns: manufacturer_id and VersionId raw,
                                // manufacturer_name and isActive padded, and Img1 to Img3 empty.
                                cmd.CommandText = "Insert into manufacturer(manufacturer_id,manufacturer_name,isActive,VersionId,Img1,Img2,Img3) values(@manufacturer_id  ,@manufacturer_name, @isActive, @VersionId ,'','','' )";
                                cmd.Parameters.AddWithValue("@manufacturer_id", row["manufacturer_id"]);
                                cmd.Parameters.AddWithValue("@manufacturer_name", " " + row["manufacturer_name"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@isActive", " " + row["isActive"] + " ");
                                cmd.Parameters.AddWithValue("@VersionId", row["VersionId"]);
                                status = cmd.ExecuteNonQuery();
                            }
                            trans.Commit();
                        }
                       
                        if (constring.State == ConnectionState.Open)
                        {
                            constring.Close();
                        }
                        if (status > 0)
                        {
                            return 1;
                        }
                    }

                }
                return 0;
            }
            catch (Exception ex)
            {
                if (ex.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                {
                    MessageBox.Show("Please Connect to Wifi.");
                    return 2;
                }
                else
                {
                    MessageBox.Show(ex is WebException ? "Invalid Connection" : ex.Message);
                    return 0;
                }
            }

        }
        /// <summary>
        /// Fetches rows from api/getGenericDrugClass/ and replaces generic_drugclass, returning 1,
        /// 2 or 0 as the other sync methods do.
        /// </summary>
        public int Getgendrugclass_api(int userid, int user_type, string auth_key, string websiteurl)
        {
            string result = "";
            WebClient _webclient = new WebClient();
            try
            {
                user_det_apidata userdet = new user_det_apidata();
                userdet.type = user_type;
                userdet.auth_key = auth_key;
                userdet.userid = userid;

                string url = websiteurl + "api/getGenericDrugClass/";
                var postData = JsonConvert.SerializeObject(userdet);
                result = _webclient.UploadString(url, postData);
                DataTable ans = new DataTable();
                try
                {
                    ans = JsonConvert.DeserializeObject<DataTable>(result);
                }
                catch (Exception)
                {
                    return 0;
                }
                if (ans.Rows.Count > 0)
                {
                    if (ExecuteNonQuery("select count(*) from  generic_drugclass"))
                    {
                        int status = 0;
                        if (constring.State == ConnectionState.Closed)
                        {
                            constring.Open();
                        }
                        using (var trans = this.constring.BeginTransaction())
                        {
                            SQLiteCommand cmd = constring.CreateCommand();
                            cmd.CommandText = "Delete from  generic_drugclass";
                            cmd.ExecuteNonQuery();
                            foreach (DataRow row in ans.Rows)
                            {
                                cmd.Parameters.Clear();
                                // Id, genericID and VersionId are bound raw, while drugclass and
                                // isActive are stored as padded text.
                                cmd.CommandText = "Insert into generic_drugclass(Id,genericID,drugclass,isActive,VersionId) values(@Id  ,@genericID ,@drugclass, @isActive, @VersionId  )";
                                cmd.Parameters.AddWithValue("@Id", row["Id"]);
                                cmd.Parameters.AddWithValue("@genericID", row["genericID"]);
                                cmd.Parameters.AddWithValue("@drugclass", " " + row["drugclass"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@isActive", " " + row["isActive"] + " ");
                                cmd.Parameters.AddWithValue("@VersionId", row["VersionId"]);
                                status = cmd.ExecuteNonQuery();
                            }
                            trans.Commit();
                        }

                        if (constring.State == ConnectionState.Open)
                        {
                            constring.Close();
                        }
                        if (status > 0)
                        {
                            return 1;
                        }
                    }

                }
                return 0;
            }
            catch (Exception ex)
            {
                if (ex.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                {
                    MessageBox.Show("Please Connect to Wifi.");
                    return 2;
                }
                else
                {
                    MessageBox.Show(ex is WebException ? "Invalid Connection" : ex.Message);
                    return 0;
                }
            }

        }
        /// <summary>
        /// Fetches rows from api/getTopicMas/ and replaces topic_mas, returning 1, 2 or 0 as the
        /// other sync methods do.
        /// </summary>
        public int GetTopic_api(int userid, int user_type, string auth_key, string websiteurl)
        {
            string result = "";
            WebClient _webclient = new WebClient();
            try
            {
                user_det_apidata userdet = new user_det_apidata();
                userdet.type = user_type;
                userdet.auth_key = auth_key;
                userdet.userid = userid;

                string url = websiteurl + "api/getTopicMas/";
                var postData = JsonConvert.SerializeObject(userdet);
                result = _webclient.UploadString(url, postData);
                DataTable ans = new DataTable();
                try
                {
                    ans = JsonConvert.DeserializeObject<DataTable>(result);
                }
                catch (Exception)
                {
                    return 0;
                }
                if (ans.Rows.Count > 0)
                {
                    if (ExecuteNonQuery("select count(*) from  topic_mas"))
                    {
                        int status = 0;
                        if (constring.State == ConnectionState.Closed)
                        {
                            constring.Open();
                        }
                        using (var trans = this.constring.BeginTransaction())
                        {
                            SQLiteCommand cmd = constring.CreateCommand();
                            cmd.CommandText = "Delete from  topic_mas";
                            cmd.ExecuteNonQuery();
                            foreach (DataRow row in ans.Rows)
                            {
                                cmd.Parameters.Clear();
                                // Five columns and no isActive or VersionId; Id and Type are raw,
                                // and the three text fields, including the Topic_htm markup, are
                                // padded.
                                cmd.CommandText = "Insert into topic_mas(Id, Type, Type_des, Topic_name, Topic_htm) values(@Id, @Type, @Type_des, @Topic_name, @Topic_htm  )";
                                cmd.Parameters.AddWithValue("@Id", row["Id"]);
                                cmd.Parameters.AddWithValue("@Type", row["Type"]);
                                cmd.Parameters.AddWithValue("@Type_des", " " + row["Type_des"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@Topic_name", " " + row["Topic_name"].ToString() + " ");
                                cmd.Parameters.AddWithValue("@Topic_htm", " " + row["Topic_htm"].ToString() + " ");
                                status = cmd.ExecuteNonQuery();
                            }
                            trans.Commit();
                        }

                        if (constring.State == ConnectionState.Open)
                        {
                            constring.Close();
                        }
                        if (status > 0)
                        {
                            return 1;
                        }
                    }

                }
                return 0;
            }
            catch (Exception ex)
            {
                if (ex.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                {
                    MessageBox.Show("Please Connect to Wifi.");
                    return 2;
                }
                else
                {
                    MessageBox.Show(ex is WebException ? "Invalid Connection" : ex.Message);
                    return 0;
                }
            }

        }
        /// <summary>
        /// Normalises one input string: null, empty, the literal text null, and the two date-format
        /// placeholders after trimming all give an empty string; anything else has every single
        /// quote turned into a backtick and is then trimmed.
        /// </summary>
        public string is_blank(string blankstr)
        {
            string finalstr = "";
            // The literal null check is case-sensitive, so Null or NULL fall through to the other
            // branches.
            if (blankstr == null || string.IsNullOrEmpty(blankstr) || blankstr == "null")
            {
                finalstr = "";
            }
            else if (blankstr.Trim() == "dd-MMM-yyyy")
            {
                finalstr = "";
            }
            else if (blankstr.Trim() == "day-month-year")
            {
                finalstr = "";
            }
            else
            {
                // For example " it's " becomes "it`s"; a whitespace-only string also reaches this
                // branch and comes back empty.
                finalstr = blankstr.Replace('\'', '`').Trim();
            }
            return finalstr;
        }
        /// <summary>
        /// Returns websiteurl from the last row of UrlMas with every single quote doubled, or an
        /// empty string when the table has no rows.
        /// </summary>
        public string getUrl()
        {
            string str = "";
            string strqry = "select websiteurl from UrlMas";
            // Get_DataTable opens and closes constring itself, so nothing here touches the
            // connection.
            DataTable dt = Get_DataTable(strqry, "UrlMas");
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row overwrites str, so with two rows only the second is kept; doubling
                    // quotes is SQL string-literal escaping, turning a'b into a''b.
                    str = dr["websiteurl"].ToString().Replace("'", "''");
                }
            }
            return str;
        }
    }
}
