/*
 * Short example: runs each of the library's jobs on the input file given on the command line
 * (example/input.txt) and prints the results. The SQL Server stand-in, the FTP server and the
 * payment terminal stand-in are started by example/run.sh through stubs/start.sh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using _cyneVo;
using _cyneVo.Bulk;
using _cyneVo.FormUtils;
using _cyneVo.Searches;
using _cyneVo.TPE;
using _cyneVo.WS.WebModels;
using Newtonsoft.Json;

/// <summary>
/// Reads key=value settings from a file, then runs the library's features one after another against
/// a SQL Server database, an FTP server, a serial payment terminal and local files, printing each
/// result with its step number. Address, Person and Customer are sample data. Customer raises
/// change notices through the library's RaisePropertyChanged, and steps 8 and 16 observe them. Main
/// keeps the settings dictionary and the settings file's folder for use by all steps. The
/// TextWriter logger opened in step 10 is flushed only at the end, just before the log file's lines
/// are counted.
/// </summary>
class Address
{
    public string City { get; set; }
}

class Person
{
    public string Name { get; set; }
    public int Age { get; set; }
}

/// <summary>
/// The Name setter raises a notice carrying the calling member's name, as Job08 in the tests
/// expects for RaiseName. Moved raises one named by the lambda's property path, so listeners
/// receive "Address.City" rather than "City".
/// </summary>
class Customer : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;
    string name;
    public string Name { get => name; set { name = value; this.RaisePropertyChanged(PropertyChanged); } }
    public int Age { get; set; }
    /// <summary>
    /// Address is created with the customer so that Moved can set City on a new Customer without a
    /// null check.
    /// </summary>
    public Address Address { get; set; } = new Address();
    public void Moved(string city)
    {
        Address.City = city;
        this.RaisePropertyChanged<Customer>(PropertyChanged, c => c.Address.City);
    }
}

static class Program
{
    static void Main(string[] args)
    {
        // Keeps lines that contain '=' and do not start with '#'. The key is the text before the
        // first '=' and the value is everything after it, so "a=b=c" gives key "a" and value
        // "b=c". A repeated key makes ToDictionary throw ArgumentException, and any key read below
        // but missing from the file throws KeyNotFoundException.
        var input = File.ReadAllLines(args.Length > 0 ? args[0] : "input.txt")
            .Where(l => l.Contains("=") && !l.StartsWith("#"))
            .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
        // The image in step 9 is resolved against this folder, so its path in the settings is
        // relative to the settings file and not to the working directory.
        string dir = Path.GetDirectoryName(Path.GetFullPath(args.Length > 0 ? args[0] : "input.txt"));
        string text = input["text"];

        // 10. Logging
        var log = Log5NetLocal.Configure(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config"));
        log.Info("Example started");
        log.TraceParameter("text", text);
        NTLog.TraceDebug(log, "customer", new Customer { Name = "Ana", Age = 30 });
        // The logger is used through its TextWriter base type, so any code that writes to a
        // TextWriter can log through it. Its output is only flushed at the end of Main.
        TextWriter writer = new LINQLogger("linq");
        writer.WriteLine("Written through a TextWriter: " + text);

        // 1 and 2. Database copy and SQL helpers against the SQL Server stand-in
        string Conn(string db) => "Data Source=" + input["sql"] + ";Initial Catalog=" + db + ";User ID=sa;Password=example";
        // Venda.loja_id references Loja, so Loja rows must exist before Venda rows that point at
        // them.
        const string schema = "create table Loja(id INTEGER primary key, nome NVARCHAR(50), loj_CodigoTabelaPrecoServico INT);" +
            "create table Venda(id INTEGER primary key, loja_id INT references Loja(id), valor REAL, nota NVARCHAR(50))";
        using (var src = new SqlConnection(Conn("example_src")))
        {
            // The schema is created only when Loja is missing, so the program can run again on the
            // same database.
            if (!src.TableExists("Loja"))
                src.ExecSQL(schema);
            // Venda is emptied before Loja because its rows reference Loja and would block the
            // delete.
            src.ExecSQL("delete from Venda; delete from Loja");
            src.ExecSQL("insert into Loja values (1, @nome, 2)", new SqlParameter("@nome", "Lisboa"));
            // The values go in as parameters, so a setting text containing quotes does not break
            // the statement.
            src.ExecSQL("insert into Venda values (1, 1, @valor, @nota)", new SqlParameter("@valor", 12.5), new SqlParameter("@nota", text));
        }
        // The callback receives a message and a second value and prints both, so skipped tables
        // and errors from the transfer show up in the output.
        var copy = new CopyDatabase(Conn("example_src"), Conn("example_dst"), (m, t) => Console.WriteLine("  log " + t + ": " + m));
        using (var dst = new SqlConnection(Conn("example_dst")))
            if (!dst.TableExists("Loja"))
                copy.ExecSQLDest(schema);
        // Gives the destination an old row. Job01 in the tests expects the transfer to leave only
        // the source's rows.
        copy.ExecSQLDest("delete from Venda; delete from Loja; insert into Loja values (9, 'Old', 1)");
        Console.WriteLine("1. Source tables: " + string.Join(", ", copy.GetAllSrcTables().Select(t => t.Name)));
        copy.StartTransfer();
        using (var dst = new SqlConnection(Conn("example_dst")))
        {
            // The join can only return a row if both Loja and Venda were copied, because each
            // Venda row needs its Loja row.
            foreach (DataRow row in dst.GetDataTable("select l.nome, v.valor, v.nota from Venda v join Loja l on l.id = v.loja_id").Rows)
                Console.WriteLine("1. Copied: " + string.Join(" | ", row.ItemArray));
            // Each reference prints as the referencing table followed by the referenced table.
            // GetTablesNotRef lists the tables that no foreign key points to, which in this schema
            // is Venda.
            Console.WriteLine("2. Tables with refs: " + string.Join(", ", dst.GetTablesRefs().Select(r => r.FK_Table + "->" + r.PK_Table))
                + "; not referenced: " + string.Join(", ", dst.GetTablesNotRef()));
            Console.WriteLine("2. Venda rows: " + dst.GetDBValue<int>("select count(*) from Venda"));
            using (var txn = dst.BeginTransaction())
            {
                // Inside the transaction, EmptyTablesRef empties Loja together with the tables
                // that depend on it, as Job02 expects. The count printed next shows the effect
                // before it is undone.
                DBUtils.EmptyTablesRef(dst.GetTablesRefs(), "Loja", dst);
                Console.WriteLine("2. In transaction: " + (dst.GetTransaction() == txn) + ", Loja rows after EmptyTablesRef: "
                    + dst.GetDBValue<int>("select count(*) from Loja"));
                // Rolling back restores the deleted rows, so the count printed after the block
                // matches the count from before the transaction.
                txn.Rollback();
            }
            Console.WriteLine("2. After rollback: " + dst.GetDBValue<int>("select count(*) from Loja") + " Loja row(s)");
        }

        // 3. RSA
        var rsa = new EncryptRSA();
        string secret = rsa.Encrypt(text);
        Console.WriteLine("3. RSA: " + secret.Substring(0, 20) + "... -> " + rsa.Decrypt(secret) + "; SHA-256: " + EncryptRSA.getValueHashed(text));
        // The public key is derived from the built-in 1024-bit private key, and then that same
        // private key is set, so the encrypt and decrypt on the next lines use a matching pair.
        var other = new EncryptRSA();
        other.SetPublicKey(other.GetPublicKeyFromPrivate(EncryptRSA.Private1024Key));
        other.SetPrivateKey(EncryptRSA.Private1024Key);
        Console.WriteLine("3. 1024-bit PEM keys: " + other.Decrypt(other.Encrypt(text)));

        // 4. Signing
        var saft = new EncryptSAFT();
        string signature = saft.GetEncSignString(text);
        // GetKeyPair returns the key pair that GetEncSignString signed with. Verifying with its
        // public key succeeds for the text and fails once a single "!" is appended.
        var keys = saft.GetKeyPair();
        Console.WriteLine("4. Signature: " + signature.Substring(0, 20) + "... valid: " + saft.VerifySignature(keys.Public, signature, text)
            + ", for other text: " + saft.VerifySignature(keys.Public, signature, text + "!"));

        // 5. Enums
        Console.WriteLine("5. " + string.Join(", ", typeof(e_Message_SendStatus).GetNameValue().Select(n => n.Name + "=" + (int)n.Value)));

        // 6. FTP upload
        string upload = Path.Combine(Path.GetTempPath(), "cyneVo-upload.txt");
        File.WriteAllText(upload, text);
        // Host, user and password come from the settings. A rejected login throws WebException, as
        // Job06 expects, and that ends the program here.
        new FTP().Upload(upload, input["ftp"], input["ftp_user"], input["ftp_password"]);
        Console.WriteLine("6. Uploaded " + Path.GetFileName(upload) + " to ftp://" + input["ftp"]);

        // 7. HTML table
        var people = new List<Customer> { new Customer { Name = string.Format(HTMLFormat.Bold, text), Age = 30 }, new Customer { Name = "Rui", Age = 41 } };
        // Takes one caption and one selector per column. Replace indents every line after the
        // first under the step number.
        Console.WriteLine("7. " + HTMLFormat.GetHtmlTable(people, "#CCC", "", new[] { "Name", "Age" }, c => c.Name, c => c.Age).Replace("\n", "\n   "));

        // 8. Property change notice
        var customer = new Customer();
        // Setting Name prints "Name", and Moved prints the path "Address.City".
        customer.PropertyChanged += (s, e) => Console.WriteLine("8. Changed: " + e.PropertyName);
        customer.Name = text;
        customer.Moved("Porto");

        // 9. Image resize
        string[] size = input["size"].Split('x');
        using (var image = Image.FromFile(Path.Combine(dir, input["image"])))
        using (var resized = image.ResizeImage(int.Parse(size[0]), int.Parse(size[1])))
        {
            string output = Path.Combine(Path.GetTempPath(), "cyneVo-resized.png");
            resized.Save(output);
            Console.WriteLine("9. Resized " + image.Width + "x" + image.Height + " to " + resized.Width + "x" + resized.Height + ": " + output);
        }

        // 11. Web-service password
        Console.WriteLine("11. Password for " + input["country"] + ": " + NTWS.GetPasswordWS_By_Login(input["country"]));

        // 12. Predicates
        var test = PredicateExtensions.AndAll(new List<Predicate<string>> { s => s.Length > 3, s => s.Contains(",") })
            .Or(s => s == "ok");
        Console.WriteLine("12. Long with a comma or 'ok': " + test(text) + ", " + test("ok") + ", " + test("no"));

        // 13. Property helpers
        var copyOf = people[1].CopyProperties<Customer, Customer>();
        var target = new Customer();
        var person = new Person();
        // CopyPropertiesTo returns the names it visited, one per line. Without the flag only value
        // types are copied, so Name prints "(not copied)". With true, string properties are copied
        // into a Person by matching names.
        Console.WriteLine("13. " + PropertyHelper.PropertyName((Customer c) => c.Name) + ": copy " + copyOf.Name + " " + copyOf.Age
            + "; CopyPropertiesTo visited " + people[1].CopyPropertiesTo<Customer>(target).Replace(Environment.NewLine, " ") + "-> Age " + target.Age + ", Name " + (target.Name ?? "(not copied)")
            + "; to a Person with classes: " + people[1].CopyPropertiesTo(person, true).Replace(Environment.NewLine, " ") + "-> " + person.Name + " " + person.Age);

        // 14. Keyboard layout repair
        Console.WriteLine("14. " + input["qa_code"] + " -> " + QASearchList.ReplaceQAString(input["qa_code"]));

        // 15. Barcode search type
        foreach (var code in input["barcodes"].Split(';'))
            Console.WriteLine("15. '" + code + "' -> " + SearchFactory.GetSearchType(code));

        // 16. Form change tracking
        var history = new FormFieldsHistory();
        var field = new Customer { Name = text };
        // Records the current Name value. IsChanged compares the live value with this recorded
        // one, so it stays false until the edit below.
        history.AddNewComponent(field, "Name");
        Console.WriteLine("16. Changed before edit: " + history.IsChanged());
        field.Name = "edited";
        Console.WriteLine("16. Changed after edit: " + history.IsChanged());
        // Clear forgets the watched fields, so IsChanged reports false afterwards even though Name
        // still differs.
        history.Clear();
        Console.WriteLine("16. Changed after Clear: " + history.IsChanged());

        // 17. Payment terminal
        Ingenico.InitSerialPort(input["tpe"]);
        // The invariant culture makes "12.34" parse the same way under any locale.
        decimal amount = decimal.Parse(input["amount"], System.Globalization.CultureInfo.InvariantCulture);
        // The amount is converted to cents and padded to eight digits. For example 12.34 becomes
        // 1234, then "00001234", and the frame is "0100001234". The int cast drops fractions of a
        // cent, so 12.345 also gives 1234.
        Console.WriteLine("17. LRC of 01" + ((int)(amount * 100)).ToString().PadLeft(8, '0') + ": " + Ingenico.CalculLRC("01" + ((int)(amount * 100)).ToString().PadLeft(8, '0')));
        bool sent = Ingenico.SendTransaction(amount);
        // The && means ValidTransaction is only asked when the amount was sent.
        Console.WriteLine("17. Sent " + amount + ": " + sent + ", accepted: " + (sent && Ingenico.ValidTransaction()));
        // Job17 expects SendTransaction to return false on this idle line once it times out,
        // rather than throw.
        Ingenico.InitSerialPort(input["tpe_idle"]);
        Console.WriteLine("17. Sent to a line with no terminal: " + Ingenico.SendTransaction(amount));

        // 18. Sequences
        Console.WriteLine("18. Tickets: " + NetSequence.GetNextValue("ticket") + ", " + NetSequence.GetNextValue("ticket") + "; orders: " + NetSequence.GetNextValue("order"));

        // 19. Web models
        var mailing = new XtMailing { CampaignId = "42", TransactionId = "T1", Recipient = new Recipient { Email = "ana@example.org", BodyType = "html" } };
        mailing.Recipient.Personalizations.Add(new Personalization { TagName = "Name", Value = text });
        var xml = new StringWriter();
        new XmlSerializer(typeof(XtMailing)).Serialize(xml, mailing);
        // Newlines and double spaces are removed so the serialized XML prints on one line.
        Console.WriteLine("19. XML: " + xml.ToString().Replace(Environment.NewLine, "").Replace("  ", ""));
        Console.WriteLine("19. JSON: " + JsonConvert.SerializeObject(new ContactSMS { campaign_uuid = "c-1", contacts = "+351910000000", Email = "ana@example.org" }));
        var envelope = new StringWriter();
        new XmlSerializer(typeof(ContactDetailsSendEnvelope)).Serialize(envelope, new ContactDetailsSendEnvelope());
        Console.WriteLine("19. Envelope: " + envelope.ToString().Replace(Environment.NewLine, "").Replace("  ", ""));

        // Flushing first makes the writer's buffered lines reach the log before the file is read.
        writer.Flush();
        // Throws FileNotFoundException if no example.log exists in the program's folder.
        Console.WriteLine("10. Log file lines: " + File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example.log")).Length);
    }
}
