// Drives Form1 through its buttons under Xvfb, against Mono's file-backed registry; the test
// command points HOME and MONO_REGISTRY_PATH at a temporary folder.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CleanStartup;
using Microsoft.Win32;
using Xunit;

public class Form1Tests : IDisposable
{
    /// <summary>
    /// Both registry paths are cleared in each hive before every test, so a test sees only the
    /// values it puts there.
    /// </summary>
    private const string Run = @"Software\Microsoft\Windows\CurrentVersion\Run";
    private const string RunOnce = @"Software\Microsoft\Windows\CurrentVersion\RunOnce";
    private readonly Form1 _form = new();

    public Form1Tests()
    {
        foreach (var hive in new[] { Registry.LocalMachine, Registry.CurrentUser })
        {
            // Passing false makes the delete a no-op when the key is absent, as it is on a fresh
            // temporary registry.
            hive.DeleteSubKeyTree(Run, false);
            hive.DeleteSubKeyTree(RunOnce, false);
        }
        // The form is shown so its controls have handles and its button handlers can open modal
        // message boxes.
        _form.Show();
    }

    public void Dispose() => _form.Dispose();

    private static void Put(RegistryKey hive, string key, string name, string value)
    {
        using var subKey = hive.CreateSubKey(key);
        subKey.SetValue(name, value);
    }

    /// <summary>
    /// Reads a private instance field of the form by name, which lets the tests reach designer
    /// controls.
    /// </summary>
    private T Control<T>(string name) =>
        (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);

    private CheckedListBox List => Control<CheckedListBox>("startupItemsCheckList");

    // Presses the button and closes the message box it opens, returning the box's text.
    private string Press(string button)
    {
        string message = null;
        // This is the Windows Forms timer, so Tick runs on the UI thread inside the message box's
        // modal loop while PerformClick is still blocked.
        using var timer = new Timer { Interval = 100 };
        timer.Tick += (_, _) =>
        {
            // ToList takes a snapshot first, because closing a box changes OpenForms during the
            // loop.
            foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                // Reads the text from a private field of the message box form, since the test
                // cannot see it on screen.
                message = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.Close();
            }
        };
        timer.Start();
        Control<Button>(button).PerformClick();
        // Stays null when the click opens no message box.
        return message;
    }

    [Fact]
    public void LoadListsMachineThenUserRunAndRunOnceValues()
    {
        // Values are put in reverse order, so the expected list shows that order follows hive and
        // key, not creation.
        Put(Registry.CurrentUser, RunOnce, "u2", "d");
        Put(Registry.CurrentUser, Run, "u1", "c");
        Put(Registry.LocalMachine, RunOnce, "m2", "b");
        Put(Registry.LocalMachine, Run, "m1", "a");

        Press("button1");

        Assert.Equal(new[] { "m1 - a", "m2 - b", "u1 - c", "u2 - d" }, List.Items.Cast<string>());
    }

    [Fact]
    public void RemoveBacksUpTheHiveAndDeletesOnlyCheckedValues()
    {
        var backupFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WinRegistryBackupForCleaning");
        // The folder is deleted first so that Assert.Single sees only the backup made by this
        // removal.
        if (Directory.Exists(backupFolder)) Directory.Delete(backupFolder, true);
        Put(Registry.LocalMachine, Run, "Machine", "m.exe");
        Put(Registry.CurrentUser, Run, "Demo", @"C:\Tools\demo.exe ""x""");
        Put(Registry.CurrentUser, RunOnce, "Once", "once.exe");
        Press("button1");
        // Index 1 is "Demo - ...": the machine Run value comes first, then the user Run value,
        // then the user RunOnce value.
        List.SetItemChecked(1, true);

        Assert.Equal("All selected items are deleted. Refresh the list.", Press("button2"));

        Assert.Null(Registry.CurrentUser.OpenSubKey(Run).GetValue("Demo"));
        Assert.Equal("once.exe", Registry.CurrentUser.OpenSubKey(RunOnce).GetValue("Once"));
        Assert.Equal("m.exe", Registry.LocalMachine.OpenSubKey(Run).GetValue("Machine"));
        var backup = Assert.Single(Directory.GetFiles(backupFolder));
        // Only the user hive holds a checked row, so only that hive is backed up.
        Assert.EndsWith("_HKEY_CURRENT_USER.reg", backup);
        // The backup holds both keys of the hive, RunOnce before Run, with backslashes and quotes
        // escaped in .reg style.
        Assert.Equal(string.Join(Environment.NewLine,
            "Windows Registry Editor Version 5.00",
            "",
            @"[HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\RunOnce]",
            @"""Once""=""once.exe""",
            "",
            @"[HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Run]",
            @"""Demo""=""C:\\Tools\\demo.exe \""x\""""",
            ""), File.ReadAllText(backup));
    }

    [Fact]
    public void RemoveNeedsALoadedListAndACheckedRow()
    {
        Assert.Equal("Reload the list with items", Press("button2"));

        Put(Registry.CurrentUser, Run, "Demo", "demo.exe");
        Press("button1");
        // Selecting a row does not check it, so removal must refuse and the value must survive.
        List.SelectedIndex = 0;

        Assert.Equal("No items selected!", Press("button2"));
        Assert.Equal("demo.exe", Registry.CurrentUser.OpenSubKey(Run).GetValue("Demo"));
    }

    [Fact]
    public void ResizeEndKeepsTheListFiftyPixelsNarrowerThanTheForm()
    {
        _form.Width = 600;
        // Setting Width does not raise ResizeEnd, so the protected handler is invoked directly:
        // 600 - 50 = 550.
        typeof(Form).GetMethod("OnResizeEnd", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_form, new object[] { EventArgs.Empty });

        Assert.Equal(550, List.Width);
    }
}
