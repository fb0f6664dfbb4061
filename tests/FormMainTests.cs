using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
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
    private readonly string startFolder = AppDomain.CurrentDomain.BaseDirectory;
    private readonly Dictionary<string, object> savedKeys = new Dictionary<string, object>();

    public FormMainTests()
    {
        Environment.CurrentDirectory = startFolder;
        using (RegistryKey store = Registry.CurrentUser.CreateSubKey(StoreKey))
            foreach (string name in store.GetValueNames())
            {
                savedKeys[name] = store.GetValue(name);
                store.DeleteValue(name);
            }
    }

    public void Dispose()
    {
        Environment.CurrentDirectory = startFolder;
        using (RegistryKey store = Registry.CurrentUser.CreateSubKey(StoreKey))
        {
            foreach (string name in store.GetValueNames())
                store.DeleteValue(name);
            foreach (KeyValuePair<string, object> saved in savedKeys)
                store.SetValue(saved.Key, saved.Value);
        }
    }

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
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        if (failure != null)
            ExceptionDispatchInfo.Capture(failure).Throw();
    }

    private static T Control<T>(Form form, string name)
    {
        return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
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
        File.WriteAllText("LicenseManager.log", "from an earlier run");
        WithForm(form =>
        {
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
            Assert.Equal(new[] { "@FirstTestKey=", "@SecondTestKey=" }, new SortedSet<string>(listed));
            ListBox list = Control<ListBox>(form, "listVwKeys");
            TextBox details = Control<TextBox>(form, "txtDetails");
            Assert.Equal(0, list.SelectedIndex);
            Assert.Equal("Unlock Key - " + listed[0], details.Text);
            list.SelectedIndex = 1;
            Assert.Equal("Unlock Key - " + listed[1], details.Text);

            Control<Button>(form, "btnCopyKeys").PerformClick();
            Assert.Equal(listed[0] + "\r\n" + listed[1] + "\r\n", Clipboard.GetText());
            Assert.Equal("Keys Copied.", Status(form));
        });
    }

    [Fact]
    public void CopyKeysRefusesEntriesThatAreNotKeyShaped()
    {
        Store("not a key");
        WithForm(form =>
        {
            Clipboard.SetText("untouched");
            Control<Button>(form, "btnCopyKeys").PerformClick();
            Assert.Equal("untouched", Clipboard.GetText());
            Assert.Equal("No Keys Found", Status(form));
        });
    }
}
