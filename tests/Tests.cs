/*
 * One test per job of the library, then tests of the rules and error paths the jobs rest on.
 * The database, FTP and payment terminal tests use the stand-ins and servers that
 * stubs/start.sh starts; their addresses come from the CYNEVO_* settings it exports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using _cyneVo;
using _cyneVo.Bulk;
using _cyneVo.FormUtils;
using _cyneVo.Searches;
using _cyneVo.TPE;
using _cyneVo.WS.WebModels;
using Newtonsoft.Json;
using static Runner;

/// <summary>
/// Field is a public field rather than a property, so Job13 can check that PropertyName rejects
/// fields. The three Raise forms send an explicit name, the caller's name and a lambda path.
/// </summary>
public class Item : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;
    public string Name { get; set; }
    public int Count { get; set; }
    public Item Child { get; set; }
    public string Field;
    public void Raise(string name) => this.RaisePropertyChanged(PropertyChanged, name);
    public void RaiseName() => this.RaisePropertyChanged(PropertyChanged);
    public void Raise(System.Linq.Expressions.Expression<Func<Item, object>> exp) => this.RaisePropertyChanged<Item>(PropertyChanged, exp);
}

/// <summary>
/// Has the same property names as Item but is a separate type without change notices. It is the
/// target of cross-type copies and a plain object for FormFieldsHistory.
/// </summary>
public class Other
{
    public string Name { get; set; }
    public int Count { get; set; }
}

public static class Tests
{
    static string Conn(string db) => "Data Source=" + Environment.GetEnvironmentVariable("CYNEVO_SQL") + ";Initial Catalog=" + db + ";User ID=sa;Password=test";

    const string Schema = "create table Loja(id INTEGER primary key, nome NVARCHAR(50), loj_CodigoTabelaPrecoServico INT);" +
        "create table Venda(id INTEGER primary key, loja_id INT references Loja(id), valor REAL, nota NVARCHAR(50));" +
        "create table Linha(id INTEGER primary key, venda_id INT references Venda(id), qtd INT)";

    /// <summary>
    /// Tables are dropped children first, Linha then Venda then Loja, so no foreign key blocks a
    /// drop. Extra is dropped too because the copy test creates it. Passing "" creates empty
    /// tables.
    /// </summary>
    static SqlConnection Database(string db, string data)
    {
        var c = new SqlConnection(Conn(db));
        foreach (var table in new[] { "Linha", "Venda", "Loja", "Extra" })
            c.ExecSQL("drop table if exists " + table);
        c.ExecSQL(Schema);
        if (data != "")
            c.ExecSQL(data);
        return c;
    }

    /// <summary>
    /// Rows are joined by ';' and columns by ','. DBNull prints as empty, so "2,Porto," is a row
    /// whose last column is null.
    /// </summary>
    static string Rows(SqlConnection c, string sql) =>
        string.Join(";", c.GetDataTable(sql).AsEnumerable().Select(r => string.Join(",", r.ItemArray)));

    public static void Job01_CopyDatabase_copies_every_table_in_reference_order()
    {
        Database("t1_src", "insert into Loja values (1,'Lisboa',5),(2,'Porto',null); insert into Venda values (1,1,2.5,'a'),(2,2,4,null); insert into Linha values (1,1,3)");
        // The destination starts with old rows in every table. The checks below expect only the
        // source's rows after the transfer.
        var dst = Database("t1_dst", "insert into Loja values (7,'Old',1); insert into Venda values (7,7,1,'old'); insert into Linha values (7,7,1)");
        var copy = new CopyDatabase(Conn("t1_src"), Conn("t1_dst"));
        // The test expects the source tables listed by name in alphabetical order.
        Equal("Linha,Loja,Venda", string.Join(",", copy.GetAllSrcTables().Select(t => t.Name)));
        copy.StartTransfer();
        Equal("1,Lisboa,5;2,Porto,", Rows(dst, "select * from Loja order by id"));
        Equal("1,1,2.5,a;2,2,4,", Rows(dst, "select * from Venda order by id"));
        Equal("1,1,3", Rows(dst, "select * from Linha"));
    }

    public static void Job02_SqlUtils_query_helpers_and_transaction()
    {
        var c = Database("t2", "insert into Loja values (1,'Lisboa',null); insert into Venda values (1,1,2,'x'); insert into Linha values (1,1,1)");
        // Table lookup ignores case, and a missing table returns false rather than throwing.
        Check(c.TableExists("Venda") && c.TableExists("venda") && !c.TableExists("Nope"), "TableExists to find only existing tables, in any case");
        // ExecSQL returns the number of affected rows, here 1.
        Equal(1, c.ExecSQL("update Loja set nome = @n where id = @id", new SqlParameter("@n", "Braga"), new SqlParameter("@id", 1)));
        Equal("Braga", c.GetDBValue<string>("select nome from Loja where id = @id", new SqlParameter("@id", 1)));
        // RefIn lists the tables each table references: Linha references Venda, Venda references
        // Loja, and Loja references none.
        Equal("Linha:Venda;Loja:;Venda:Loja", string.Join(";", c.GetTablesWithRefs().OrderBy(t => t.Name).Select(t => t.Name + ":" + string.Join(",", t.RefIn.Select(r => r.Name)))));
        Equal("Linha", string.Join(",", c.GetTablesNotRef()));
        using (var txn = c.BeginTransaction())
        {
            Check(c.GetTransaction() == txn, "GetTransaction to return the open transaction");
            DBUtils.EmptyTablesRef(c.GetTablesRefs(), "Loja", c);
            // Emptying Loja also emptied Linha, two references away, so EmptyTablesRef follows the
            // whole chain of dependent tables.
            Equal(0, c.GetDBValue<int>("select count(*) from Linha") + c.GetDBValue<int>("select count(*) from Loja"));
            txn.Rollback();
        }
        Check(c.GetTransaction() == null, "no transaction after rollback");
        Equal(1, c.GetDBValue<int>("select count(*) from Loja"));
        // The filter "qtd > 5" matches no row because the only qtd is 1, so the row stays.
        DBUtils.EmptyTable("Linha", c, "qtd > 5");
        Equal(1, c.GetDBValue<int>("select count(*) from Linha"));
    }

    public static void Job03_EncryptRSA_round_trip_keys_and_hash()
    {
        var rsa = new EncryptRSA();
        string secret = rsa.Encrypt("Olá mundo");
        // The default output has no '+', '/' or '=', so it is the URL-safe Base64 form.
        Check(secret.IndexOfAny(new[] { '+', '/', '=' }) < 0, "URL-safe Base64 by default");
        Equal("Olá mundo", rsa.Decrypt(secret));
        var fresh = new EncryptRSA();
        var keys = fresh.GetNewKeys(1024);
        fresh.PublicKey = keys.Public;
        fresh.PrivateKey = keys.Private;
        var imported = new EncryptRSA();
        // The exported keys are imported into a second instance, and the decrypt below checks that
        // the imported key pair matches the generated one.
        imported.SetPublicKey(fresh.GetPublicKey());
        imported.SetPrivateKey(fresh.GetPrivateKey());
        Equal("abc", fresh.Decrypt(imported.Encrypt("abc")));
        Equal(imported.GetPublicKey(), imported.GetPublicKeyFromPrivate(fresh.GetPrivateKey()));
        // The expected lowercase hex digest of "abc".
        Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", EncryptRSA.getValueHashed("abc"));
    }

    public static void Job04_EncryptSAFT_signatures_verify_only_their_message()
    {
        var saft = new EncryptSAFT();
        var keys = saft.GetKeyPair();
        string signature = saft.GetEncSignString("2026-12-24;FT 1/1;12.34");
        Check(saft.VerifySignature(keys.Public, signature, "2026-12-24;FT 1/1;12.34"), "the signature to verify");
        // Changing the message's last digit by one cent is enough to make verification fail.
        Check(!saft.VerifySignature(keys.Public, signature, "2026-12-24;FT 1/1;12.35"), "a changed message to fail");
        byte[] data = { 1, 2, 3 };
        Check(saft.ValidateSha256WithRsa(keys.Public, saft.SignSha256WithRsa(keys.Private, data), data), "Sign/ValidateSha256WithRsa to agree");
    }

    enum Fruit { Orange = 1, Apple = 2, Banana = 3 }

    public static void Job05_EnumExtension_lists_names_with_values()
    {
        // Names come in declaration order, and each value casts to its number.
        Equal("Orange=1,Apple=2,Banana=3", string.Join(",", typeof(Fruit).GetNameValue().Select(n => n.Name + "=" + (int)n.Value)));
        Equal("Orange,Apple,Banana", string.Join(",", EnumExtension.GetNameValue2(typeof(Fruit))));
        // A type that is not an enum throws ArgumentException.
        Throws<ArgumentException>(() => typeof(string).GetNameValue());
    }

    public static void Job06_FTP_upload_keeps_the_bytes()
    {
        string file = Path.Combine(Path.GetTempPath(), "cyneVo-ftp-test.bin");
        // Byte i*7 wraps mod 256. Since 7 and 256 share no factor, the first 256 bytes cover every
        // value from 0 to 255, so any change to line-end or high bytes in transfer would show.
        var bytes = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
        File.WriteAllBytes(file, bytes);
        new FTP().Upload(file, Environment.GetEnvironmentVariable("CYNEVO_FTP"), "cynevo", "cynevo");
        // Reads the uploaded file straight from the FTP server's folder given by CYNEVO_FTP_DIR.
        Check(bytes.SequenceEqual(File.ReadAllBytes(Path.Combine(Environment.GetEnvironmentVariable("CYNEVO_FTP_DIR"), "cyneVo-ftp-test.bin"))), "the same bytes on the server");
        Throws<System.Net.WebException>(() => new FTP().Upload(file, Environment.GetEnvironmentVariable("CYNEVO_FTP"), "cynevo", "wrong"));
    }

    public static void Job07_HTMLFormat_table_rows_and_formats()
    {
        var items = new List<Item> { new Item { Name = "a", Count = 1 }, new Item { Name = null, Count = 2 }, new Item { Name = "c" } };
        string html = HTMLFormat.GetHtmlTable(items, "red", "", new[] { "N", "C" }, i => i.Name, i => i.Count);
        Check(html.Contains("<tr style='background-color:red'>") && html.Contains("<th>N</th><th>C</th>"), "a styled header");
        // Splitting on "<tr >" leaves one piece per data row, because the header row carries a
        // style and does not match.
        var rows = html.Split(new[] { "<tr >" }, StringSplitOptions.None).Skip(1).ToArray();
        Equal(3, rows.Length);
        // Only the second data row, index 1, is shaded, so shading falls on odd indexes counted
        // from zero.
        Check(!rows[0].Contains("#FFF4E8") && rows[1].Contains("background-color:#FFF4E8'><") && !rows[2].Contains("#FFF4E8"), "only even rows shaded");
        // A null Name gives an empty cell, and the Count selector fills the second cell.
        Check(rows[1].Contains("></td>") && rows[0].Contains(">1</td>"), "null as empty cell and values by property");
        Check(!HTMLFormat.GetHtmlTable(items, "", "", new string[0], i => i.Name).Contains("<th>"), "no header without captions");
        Equal("<b>x</b><i>y</i>", string.Format(HTMLFormat.Bold, "x") + string.Format(HTMLFormat.Italic, "y"));
        Check(string.Format(HTMLFormat.Centered, "z").Contains("text-align: center;'>z</div>"), "centered text");
    }

    public static void Job08_RaisePropertyChanged_names_the_property()
    {
        var item = new Item();
        var names = new List<string>();
        // Raising before any handler is attached must not throw. Nothing is recorded because there
        // is no listener yet.
        item.Raise("ignored");
        item.PropertyChanged += (s, e) => names.Add(e.PropertyName);
        item.RaiseName();
        item.Raise(i => i.Name);
        item.Raise(i => i.Count);
        item.Raise(i => i.Child.Name);
        // The plain call reports its caller's name, and lambdas report full property paths such as
        // "Child.Name".
        Equal("RaiseName,Name,Count,Child.Name", string.Join(",", names));
    }

    public static void Job09_ResizeImage_gives_the_requested_size()
    {
        using (var source = new Bitmap(20, 10))
        {
            source.SetResolution(72, 72);
            using (var g = Graphics.FromImage(source))
                g.Clear(Color.Red);
            // Going from 20x10 to 7x33 changes the aspect ratio, so the exact requested size is
            // expected rather than a proportional one.
            using (var resized = source.ResizeImage(7, 33))
            {
                Equal(new Size(7, 33), resized.Size);
                Equal(72f, resized.HorizontalResolution);
                // The middle pixel must keep the source colour, and the 72 dpi resolution must
                // carry over.
                Equal(Color.Red.ToArgb(), resized.GetPixel(3, 16).ToArgb());
            }
        }
    }

    public static void Job10_Logging_reaches_the_configured_file()
    {
        // Logs through the file logger that Runner configured. Its name is "file", as the expected
        // lines show.
        var log = Log5NetLocal.log;
        log.Info("info line");
        log.TraceParameter("ids", new[] { 1, 2 });
        log.Trace("{0}+{1}", 1, 2);
        NTLog.TraceDebug(log, "item", new Other { Name = "n", Count = 3 });
        log.TraceException(new Exception("outer", new Exception("inner")));
        TextWriter writer = new LINQLogger("linq");
        writer.WriteLine("through a writer");
        writer.Write('x');
        log.TraceParameter("names", new[] { "a", null, "b" });
        new LINQLogger("linq").TraceParameter("names", new[] { "a", null, "b" });
        var failure = new Exception("to the event log") { Source = "cyneVo tests" };
        // Mono's file event log refuses the size settings, so there only the second call writes.
        log.TraceExceptionFunctionTime("Job10", failure);
        // Job10 is the name passed along with the exception. The check below looks the message up
        // in the NT_Exception event log.
        log.TraceExceptionFunctionTime("Job10", failure);
        Check(new EventLog("NT_Exception").Entries.Cast<EventLogEntry>().Any(e => e.Message.Contains("to the event log")), "the exception in the event log");
        string text = File.ReadAllText(LogFile);
        // Arrays print as "{ 1 2 }" with null items as "null". Trace formats its arguments, and
        // TraceException writes the inner exception's message.
        foreach (var line in new[] { "INFO file info line", "ids : System.Int32[] = { 1 2 }", "file names : System.String[] = { a null b }", "linq names : System.String[] = { a null b }", "DEBUG file 1+2", "item.Name: n", "inner", "DEBUG linq through a writer" + Environment.NewLine })
            Check(text.Contains(line), "the log to contain " + line);
        // An empty configuration path throws ArgumentException.
        Throws<ArgumentException>(() => NTLog.Configure(""));
    }

    public static void Job11_NTWS_password_only_for_listed_codes()
    {
        Equal("<PASSWORD_PT>", NTWS.GetPasswordWS_By_Login("PT"));
        // Codes match case-sensitively, and unlisted or null codes give an empty string instead of
        // throwing.
        Equal("", NTWS.GetPasswordWS_By_Login("pt"));
        Equal("", NTWS.GetPasswordWS_By_Login(null));
    }

    public static void Job12_PredicateExtensions_combine()
    {
        Predicate<int> positive = x => x > 0, small = x => x < 10;
        Check(positive.And(small)(5) && !positive.And(small)(12) && positive.Or(small)(-3) && !positive.Or(x => x == 0)(-3), "And/Or");
        // An empty OrAll rejects every value and an empty AndAll accepts every value.
        Check(!PredicateExtensions.OrAll(new List<Predicate<int>>())(1) && PredicateExtensions.AndAll(new List<Predicate<int>>())(1), "empty OrAll rejects, empty AndAll accepts");
        Check(PredicateExtensions.OrAll(new[] { positive, x => x == -1 })(-1) && !PredicateExtensions.AndAll(new[] { positive, small })(10), "OrAll/AndAll");
        int calls = 0;
        // Or skips the right-hand predicate when the left one already holds, so calls stays 0.
        positive.Or(x => ++calls > 0)(1);
        Equal(0, calls);
    }

    public static void Job13_PropertyHelper_names_and_copies()
    {
        Equal("Name", PropertyHelper.PropertyName((Item i) => i.Name));
        // A value-type property boxed to object is rejected, as is the public field on the next
        // line.
        Throws<ArgumentException>(() => PropertyHelper.PropertyName((Item i) => (object)i.Count));
        Throws<ArgumentException>(() => PropertyHelper.PropertyName((Item i) => i.Field));
        var src = new Item { Name = "n", Count = 4, Child = new Item() };
        var copy = src.CopyProperties<Item, Other>();
        Equal("n4", copy.Name + copy.Count);
        var same = new Item();
        // Each visited name ends with a newline, hence the trailing comma after the replace.
        Equal("Name,Count,Child,", src.CopyPropertiesTo<Item>(same).Replace(Environment.NewLine, ","));
        // Without the flag only Count, a value type, is copied. Name and Child stay null.
        Check(same.Name == null && same.Child == null && same.Count == 4, "only value types copied");
        src.CopyPropertiesTo<Item>(same, true);
        // With the flag, Child is copied by reference, so both items share one child object.
        Check(same.Name == "n" && same.Child == src.Child, "classes copied with CopyClasses");
        var other = new Other();
        src.CopyPropertiesTo(other, true);
        Equal("n4", other.Name + other.Count);
    }

    public static void Job14_ReplaceQAString_repairs_keyboard_layouts()
    {
        // The leading "[01" and the final "9" are kept as the expected output shows, and the
        // characters between them become digits.
        Equal("[011234567899", QASearchList.ReplaceQAString("[01&é\"'(-è_ç9"));
        Equal("[011234567899", QASearchList.ReplaceQAString("{01!@#$%^&*(9"));
        Equal("-12345678", QASearchList.ReplaceQAString("_&é\"'(-è_"));
        Equal("-12345678", QASearchList.ReplaceQAString("6!@#$%^&*"));
        Equal("1234567890123", QASearchList.ReplaceQAString("1234567890123"));
        // A single unmapped character, here X, leaves the whole string unchanged.
        Equal("[01&é\"'(-X_ç9", QASearchList.ReplaceQAString("[01&é\"'(-X_ç9"));
        Equal("abc", QASearchList.ReplaceQAString("abc"));
    }

    public static void Job15_SearchFactory_types_barcodes()
    {
        // Eight digits give B2BMiniTag_DigiTag, seven give Housse, "#fr" with eight digits gives
        // B2Bepi, nine digits plus 'e' give HousseEPI, nine digits give B2BNom, and empty gives
        // Vide.
        Equal(ESfBarCodeType.B2BMiniTag_DigiTag, SearchFactory.GetSearchType("12345678"));
        Equal(ESfBarCodeType.Housse, SearchFactory.GetSearchType("1234567"));
        Equal(ESfBarCodeType.B2Bepi, SearchFactory.GetSearchType("#fr12345678"));
        Equal(ESfBarCodeType.HousseEPI, SearchFactory.GetSearchType("123456789e"));
        Equal(ESfBarCodeType.B2BNom, SearchFactory.GetSearchType("123456789"));
        Equal(ESfBarCodeType.Vide, SearchFactory.GetSearchType(""));
    }

    public static void Job16_FormFieldsHistory_tracks_changes()
    {
        var history = new FormFieldsHistory();
        var a = new Item { Name = "a" };
        // Other raises no change notices, so IsChanged must detect changes by reading the current
        // values.
        var b = new Other { Count = 1 };
        history.AddNewComponent(a, "Name");
        history.AddNewComponent(b, "Count");
        Check(!history.IsChanged(), "no change yet");
        b.Count = 2;
        Check(history.IsChanged(), "a change");
        b.Count = 1;
        // Putting back the recorded value clears the change, because values are compared and edits
        // are not counted.
        Check(!history.IsChanged(), "no change once the value is back");
        history.Clear();
        // Naming a property the object lacks throws.
        Throws<Exception>(() => history.AddNewComponent(a, "Missing"));
    }

    public static void Job17_Ingenico_transaction_with_the_terminal()
    {
        // The expected LRC for this frame.
        Equal(6, Ingenico.CalculLRC("0100001234"));
        Ingenico.InitSerialPort(Environment.GetEnvironmentVariable("CYNEVO_TPE"));
        Check(Ingenico.SendTransaction(12.34m), "the amount to be sent");
        Check(Ingenico.ValidTransaction(), "the terminal to accept it");
        // The amount is sent as eight-digit cents, and the log shows it as read back.
        Check(File.ReadAllText(LogFile).Contains("montant: 00001234"), "the amount read back");
        Ingenico.InitSerialPort(Environment.GetEnvironmentVariable("CYNEVO_TPE_IDLE"));
        Check(!Ingenico.SendTransaction(1m), "time-out without a terminal");
        // Reads the private static SerialPort field by reflection to check that the port is closed
        // after the time-out.
        Check(!((System.IO.Ports.SerialPort)typeof(Ingenico).GetField("SerialPort", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).IsOpen, "the port closed after the time-out");
        Ingenico.InitSerialPort("/nonexistent/tty");
        // A port that cannot be opened gives false rather than an exception.
        Check(!Ingenico.SendTransaction(1m), "false when the port does not open");
    }

    public static void Job18_NetSequence_counts_per_name()
    {
        // Counters are kept per name: "b" starts at 1 while "a" goes on to 3.
        Equal("1,2,1,3", NetSequence.GetNextValue("a") + "," + NetSequence.GetNextValue("a") + "," + NetSequence.GetNextValue("b") + "," + NetSequence.GetNextValue("a"));
    }

    public static void Job19_WebModels_serialize_to_XML_and_JSON()
    {
        var mailing = new XtMailing { CampaignId = "7", Recipient = new Recipient { Email = "a@b.c" } };
        mailing.Recipient.Personalizations.Add(new Personalization { TagName = "T", Value = "V" });
        var xml = new StringWriter();
        new XmlSerializer(typeof(XtMailing)).Serialize(xml, mailing);
        Check(xml.ToString().Contains("<RECIPIENT>") && xml.ToString().Contains("<PERSONALIZATION>"), "element names");
        var back = (XtMailing)new XmlSerializer(typeof(XtMailing)).Deserialize(new StringReader(xml.ToString()));
        Equal("7 a@b.c V", back.CampaignId + " " + back.Recipient.Email + " " + back.Recipient.Personalizations[0].Value);
        var response = (XtMailingResponse)new XmlSerializer(typeof(XtMailingResponse)).Deserialize(new StringReader(
            "<XTMAILING_RESPONSE><CAMPAIGN_ID>7</CAMPAIGN_ID><EMAILS_SENT>1</EMAILS_SENT><RECIPIENT_DETAIL><EMAIL>a@b.c</EMAIL><SEND_STATUS>0</SEND_STATUS></RECIPIENT_DETAIL></XTMAILING_RESPONSE>"));
        Equal("7 1 a@b.c", response.CampaignId + " " + response.EmailsSent + " " + response.RECIPIENTDETAIL.Email);
        var envelope = new StringWriter();
        new XmlSerializer(typeof(ContactDetailsSendEnvelope)).Serialize(envelope, new ContactDetailsSendEnvelope());
        // An empty envelope still serializes with an empty Body element.
        Check(envelope.ToString().Contains("<Envelope") && envelope.ToString().Contains("<Body />"), "an envelope with a body");
        var sms = JsonConvert.DeserializeObject<ContactSendSMS>(JsonConvert.SerializeObject(new ContactSendSMS { msisdn = "351", url = "u" }));
        Equal("351 u", sms.msisdn + " " + sms.url);
        Equal("a@b.c", JsonConvert.DeserializeObject<XtMailing>(JsonConvert.SerializeObject(mailing)).Recipient.Email);
    }

    public static void Copy_keeps_only_common_columns_and_skips_missing_tables()
    {
        Database("t3_src", "insert into Loja values (1,'L',2); insert into Venda values (1,1,3,'n')");
        var src = new SqlConnection(Conn("t3_src"));
        src.ExecSQL("create table Extra(id INT)");
        var dst = Database("t3_dst", "");
        // The destination's Linha lacks qtd and has a column novo, so only the columns both sides
        // share can be copied.
        dst.ExecSQL("drop table Linha; create table Linha(id INTEGER primary key, venda_id INT references Venda(id), novo NVARCHAR(5))");
        var messages = new List<string>();
        new CopyDatabase(Conn("t3_src"), Conn("t3_dst"), (m, t) => messages.Add(m)).StartTransfer();
        Equal("1,1,3,n", Rows(dst, "select * from Venda"));
        // A source table that the destination lacks is logged as "Extra does not exist" and
        // skipped, and the transfer goes on.
        Check(!dst.TableExists("Extra") && messages.Contains("Extra does not exist"), "a missing table logged and skipped");
    }

    public static void Copy_follows_every_reference_in_one_transaction()
    {
        // A and B reference each other and C references both. The string leaves C's column list
        // open so each database can close it differently.
        const string tables = "create table A(id INTEGER primary key, b_id INT references B(id));" +
            "create table B(id INTEGER primary key, a_id INT references A(id));" +
            "create table C(id INTEGER primary key, a_id INT references A(id), b_id INT references B(id)";
        var src = new SqlConnection(Conn("t5_src"));
        src.ExecSQL(tables + "); insert into A values (1,null); insert into B values (1,1); insert into C values (1,1,1)");
        Equal("A:B;B:A;C:A,B", string.Join(";", src.GetTablesWithRefs().OrderBy(t => t.Name).Select(t => t.Name + ":" + string.Join(",", t.RefIn.Select(r => r.Name)))));
        var dst = new SqlConnection(Conn("t5_dst"));
        dst.ExecSQL(tables + ")");
        new CopyDatabase(Conn("t5_src"), Conn("t5_dst")).StartTransfer();
        // The cycle is copied: A's row with a null b_id goes first, then B, then C.
        Equal("1,;1,1;1,1,1", Rows(dst, "select * from A") + ";" + Rows(dst, "select * from B") + ";" + Rows(dst, "select * from C"));
        var noA = new SqlConnection(Conn("t5_noA"));
        noA.ExecSQL("create table B(id INTEGER primary key, a_id INT); create table C(id INTEGER primary key, a_id INT, b_id INT references B(id))");
        var messages = new List<string>();
        new CopyDatabase(Conn("t5_src"), Conn("t5_noA"), (m, t) => messages.Add(m)).StartTransfer();
        // The destination has no A, so A is logged and skipped, yet C is still copied even though
        // its source references A.
        Check(messages.Contains("A does not exist") && Rows(noA, "select * from C") == "1,1,1", "a missing referenced table logged and skipped");
        var failing = new SqlConnection(Conn("t5_fail"));
        // Adds a required column to C that the source cannot fill, and seeds A with row 9.
        failing.ExecSQL(tables + ", required INT not null); insert into A values (9,null)");
        Throws<CopyDatabaseException>(() => new CopyDatabase(Conn("t5_src"), Conn("t5_fail")).StartTransfer());
        // After the failure A still holds only row 9, so rows already copied were undone and the
        // whole transfer runs in one transaction.
        Equal("9,", Rows(failing, "select * from A"));
    }

    public static void Copy_and_sql_errors_reach_the_caller()
    {
        var c = new SqlConnection(Conn("t4"));
        Throws<SqlException>(() => c.ExecSQL("select * from Missing"));
        Throws<SqlException>(() => new CopyDatabase(Conn("t4"), Conn("t4")).ExecSQLDest("no such statement"));
        // Connects to an unreachable port with a two-second timeout, so StartTransfer reports
        // CopyDatabaseException rather than a raw SqlException.
        var copy = new CopyDatabase("Data Source=127.0.0.1,1;Initial Catalog=x;User ID=sa;Password=p;Connect Timeout=2", Conn("t4"));
        Throws<CopyDatabaseException>(() => copy.StartTransfer());
    }
}
