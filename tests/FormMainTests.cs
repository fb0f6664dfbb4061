/*
 * Tests FormMain by running a real instance on an STA thread of its own and reading its private
 * controls through reflection, with no UI automation library. Each test's constructor moves to the
 * program's folder, deletes the log and empties the registry key store after saving its values.
 * Dispose restores those values and the InstallInfo.xml content read when the test object was
 * built. Modal dialogs are answered by a Windows Forms timer in Answering, so a click that opens a
 * dialog can return and be checked.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Syncfusion.Licensing;
using Xunit;

// The tests share the key store, the working directory and the clipboard.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives a real FormMain, started from the program's own folder, against the key store of the
/// LicenseManager stand-in; each test stores its own keys and puts the store back afterwards.
/// </summary>
public class FormMainTests : IDisposable
{
    private const string StoreKey = @"Software\LicenseKeyStore";
    private const string NoKeysFound = "No product unlock keys were located";
    private const string ValidKeyMessage = "Please enter the valid ";
    private static readonly string startFolder = AppDomain.CurrentDomain.BaseDirectory;
    /// <summary>
    /// Resolved from the test binaries' folder. The file must already exist, because the field
    /// below reads it for every test, and a missing file throws before any test runs.
    /// </summary>
    private static readonly string installInfo = Path.Combine(startFolder, "../../Utilities/InstallInfoGenerator/InstallInfo.xml");
    private readonly string savedInstallInfo = File.ReadAllText(installInfo);
    private readonly Dictionary<string, object> savedKeys = new Dictionary<string, object>();

    public FormMainTests()
    {
        // The log and the generator's output use relative paths, so every test starts in the
        // program's folder.
        Environment.CurrentDirectory = startFolder;
        File.Delete("LicenseManager.log");
        using (RegistryKey store = Registry.CurrentUser.CreateSubKey(StoreKey))
            foreach (string name in store.GetValueNames())
            {
                // Saved values are put back by Dispose, so stored keys survive a test run.
                savedKeys[name] = store.GetValue(name);
                store.DeleteValue(name);
            }
    }

    public void Dispose()
    {
        // Resets the folder first, so the restore below does not depend on where FormMain left the
        // current directory.
        Environment.CurrentDirectory = startFolder;
        File.WriteAllText(installInfo, savedInstallInfo);
        using (RegistryKey store = Registry.CurrentUser.CreateSubKey(StoreKey))
        {
            // Removes whatever the test added before the saved keys are written back.
            foreach (string name in store.GetValueNames())
                store.DeleteValue(name);
            foreach (KeyValuePair<string, object> saved in savedKeys)
                store.SetValue(saved.Key, saved.Value);
        }
    }

    /// <summary>
    /// Every test key gets the same value in the store's "version,PLATFORM" format. Only the value
    /// names act as keys.
    /// </summary>
    private static void Store(params string[] keys)
    {
        using (RegistryKey store = Registry.CurrentUser.CreateSubKey(StoreKey))
            foreach (string key in keys)
                store.SetValue(key, "1.0.0.*,WINDOWSFORMS");
    }

    private static string[] StoredKeys()
    {
        using (RegistryKey store = Registry.CurrentUser.CreateSubKey(StoreKey))
            return store.GetValueNames();
    }

    /// <summary>
    /// Opens FormMain as Main does and runs the test against it on a UI (STA) thread of its own.
    /// </summary>
    private static void WithForm(Action<FormMain> test)
    {
        // An exception thrown on the UI thread would not reach xUnit. It is kept here and rethrown
        // after Join, with its original stack trace.
        Exception failure = null;
        Thread thread = new Thread(() =>
        {
            try
            {
                using (FormMain form = new FormMain())
                {
                    form.Show();
                    test(form);
                }
            }
            catch (Exception ex)
            {
                failure = ex;
            }
        });
        // STA is required for the clipboard and for modal Windows Forms dialogs.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        if (failure != null)
            ExceptionDispatchInfo.Capture(failure).Throw();
    }

    private static T Control<T>(Form form, string name)
    {
        // A renamed field makes GetField return null, so the test fails with a
        // NullReferenceException.
        return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    /// <summary>
    /// Runs the click while a timer answers each dialog it opens: the input dialog gets the typed
    /// text, a message box the answer. Returns the texts of the message boxes shown.
    /// </summary>
    private static List<string> Answering(Action click, string typed, DialogResult answer)
    {
        // Filled on the UI thread and read only after click returns, so it needs no locking.
        List<string> messages = new List<string>();
        List<Form> answered = new List<Form>();
        using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
        {
            // A click that shows a modal dialog runs the dialog's own message loop, and this tick
            // fires inside that loop every 100 ms.
            timer.Tick += delegate
            {
                // Taken as a copy, because answering a dialog can close it or open another while
                // the loop runs.
                foreach (Form dialog in Application.OpenForms.Cast<Form>().ToList())
                {
                    // A dialog that is closing can still be listed on the next tick. The answered
                    // list keeps it from being answered twice.
                    if (dialog is FormMain || !dialog.Visible || answered.Contains(dialog))
                        continue;
                    answered.Add(dialog);
                    if (dialog is InputForm)
                    {
                        Control<TextBox>(dialog, "txtKey").Text = typed;
                        // Posted, so the OK handler and any message box it opens run after this
                        // tick returns rather than inside it.
                        dialog.BeginInvoke((Action)Control<Button>(dialog, "btnOk").PerformClick);
                    }
                    else
                    {
                        messages.Add(Control<string>(dialog, "msgbox_text"));
                        // Setting DialogResult on a modal form closes it with that result.
                        dialog.DialogResult = answer;
                    }
                }
            };
            timer.Start();
            // Blocks until every dialog the click opened has closed. With no dialog it returns at
            // once and the list stays empty.
            click();
        }
        return messages;
    }

    private static string[] Listed(FormMain form)
    {
        ListBox list = Control<ListBox>(form, "listVwKeys");
        string[] items = new string[list.Items.Count];
        list.Items.CopyTo(items, 0);
        return items;
    }

    private static string Status(FormMain form)
    {
        return Control<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text;
    }

    [Fact]
    public void StartWithNoKeysShowsPlaceholderAndClearsOldLog()
    {
        // Shows that a log from an earlier run is removed by starting the form.
        File.WriteAllText("LicenseManager.log", "from an earlier run");
        WithForm(form =>
        {
            // With an empty store the list holds one placeholder line, and the buttons that act on
            // keys stay disabled.
            Assert.Equal(new[] { NoKeysFound }, Listed(form));
            Assert.False(Control<Button>(form, "btnCopyKeys").Enabled);
            Assert.False(Control<Button>(form, "btnRemove").Enabled);
            Assert.Equal("Ready", Status(form));
        });
        Assert.False(File.Exists("LicenseManager.log"));
    }

    [Fact]
    public void StoredKeysAreListedWithDetailsAndCopied()
    {
        Store("@FirstTestKey=", "@SecondTestKey=");
        WithForm(form =>
        {
            string[] listed = Listed(form);
            // Compared as a set because the test does not fix the order in which stored keys are
            // listed.
            Assert.Equal(new[] { "@FirstTestKey=", "@SecondTestKey=" }, new SortedSet<string>(listed));
            ListBox list = Control<ListBox>(form, "listVwKeys");
            TextBox details = Control<TextBox>(form, "txtDetails");
            Assert.Equal(0, list.SelectedIndex);
            Assert.Equal("Unlock Key - " + listed[0], details.Text);
            list.SelectedIndex = 1;
            Assert.Equal("Unlock Key - " + listed[1], details.Text);

            Control<Button>(form, "btnCopyKeys").PerformClick();
            // Each key is copied in list order, followed by CRLF, including the last one.
            Assert.Equal(listed[0] + "\r\n" + listed[1] + "\r\n", Clipboard.GetText());
            Assert.Equal("Keys Copied.", Status(form));
        });
    }

    [Fact]
    public void CopyKeysRefusesEntriesThatAreNotKeyShaped()
    {
        // A stored name that does not look like a key ("@...=" here) is not copied, so the
        // clipboard keeps its earlier text.
        Store("not a key");
        WithForm(form =>
        {
            Clipboard.SetText("untouched");
            Control<Button>(form, "btnCopyKeys").PerformClick();
            Assert.Equal("untouched", Clipboard.GetText());
            Assert.Equal("No Keys Found", Status(form));
        });
    }

    [Fact]
    public void RemoveKeyAsksThenRemovesTheSelectedKeyAndRunsTheGenerator()
    {
        Store("@FirstTestKey=", "@SecondTestKey=");
        // This content has no Platform element, so the Platform checked at the end can only come
        // from the generator run that removal triggers.
        File.WriteAllText(installInfo, "<InstallInfo><CurrentTargetFrameworkVersion>4.8</CurrentTargetFrameworkVersion></InstallInfo>");
        WithForm(form =>
        {
            Button remove = Control<Button>(form, "btnRemove");
            string selected = Listed(form)[0];
            // Answering No leaves both keys stored. The only message is the confirmation question.
            List<string> asked = Answering(remove.PerformClick, null, DialogResult.No);
            Assert.Equal(new[] { "Are you sure you want to remove this License key?" }, asked);
            Assert.Equal(2, StoredKeys().Length);

            // After Yes no second message box appears. The check below then shows that the list
            // was reloaded from the store.
            asked = Answering(remove.PerformClick, null, DialogResult.Yes);
            Assert.Single(asked);
            Assert.DoesNotContain(selected, StoredKeys());
            Assert.Equal(StoredKeys(), Listed(form));
            Assert.Equal("Key Removed.", Status(form));
        });
        XmlDocument doc = new XmlDocument();
        doc.Load(installInfo);
        Assert.Equal(ConfigurationManager.AppSettings["Platform"], doc.SelectSingleNode("InstallInfo/Platform").InnerText);
    }

    [Fact]
    public void DeleteKeyOnTheListRemovesTheSelectedKeyWithoutAsking()
    {
        Store("@FirstTestKey=", "@SecondTestKey=");
        WithForm(form =>
        {
            ListBox list = Control<ListBox>(form, "listVwKeys");
            string selected = Listed(form)[0];
            // OnKeyUp is protected, so the Delete key is delivered through reflection. No dialog
            // is expected, so the answer given is never used.
            MethodInfo onKeyUp = typeof(Control).GetMethod("OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance);
            List<string> asked = Answering(() => onKeyUp.Invoke(list, new object[] { new KeyEventArgs(Keys.Delete) }), null, DialogResult.OK);
            Assert.Empty(asked);
            Assert.Equal(StoredKeys(), Listed(form));
            Assert.DoesNotContain(selected, StoredKeys());
            Assert.Equal("Key Removed.", Status(form));
        });
    }

    [Fact]
    public void AddKeyRefusesEachBadKeyWithItsMessageAndStoresNothing()
    {
        Store("@StoredTestKey=");
        WithForm(form =>
        {
            Button add = Control<Button>(form, "btnAdd");
            // Empty input gets the valid-key message, but input of spaces alone closes with no
            // message at all.
            Assert.StartsWith(ValidKeyMessage, Answering(add.PerformClick, "", DialogResult.OK).Single());
            Assert.Empty(Answering(add.PerformClick, "   ", DialogResult.OK));
            // Surrounding spaces are trimmed before the duplicate check, so this matches the
            // stored key.
            Assert.Equal(new[] { "Given key is already registered" }, Answering(add.PerformClick, " @StoredTestKey= ", DialogResult.OK));
            Assert.StartsWith(ValidKeyMessage, Answering(add.PerformClick, "NotKeyShaped", DialogResult.OK).Single());
            // A key of the right shape that the licence check does not accept.
            Assert.StartsWith(ValidKeyMessage, Answering(add.PerformClick, "@MadeUpTestKey=", DialogResult.OK).Single());
        });
        // None of the attempts above may change the store.
        Assert.Equal(new[] { "@StoredTestKey=" }, StoredKeys());
    }

    [Fact]
    public void FailedRemovalShowsTheErrorAndLogsItInTheStartingFolder()
    {
        Store("@FirstTestKey=");
        // Without InstallInfo.xml the removal is expected to end in the generic error message,
        // shown after the confirmation.
        File.Delete(installInfo);
        WithForm(form =>
        {
            List<string> shown = Answering(Control<Button>(form, "btnRemove").PerformClick, null, DialogResult.Yes);
            Assert.Equal("An unknown error occured when performing the requested operation", shown.Last());
        });
        // Read by full path, so the check does not depend on the current directory when the form
        // closed.
        Assert.Contains("Error Details", File.ReadAllText(Path.Combine(startFolder, "LicenseManager.log")));
    }
}
