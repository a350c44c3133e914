/*
 * Lists the values under the Run and RunOnce keys of the local machine and current user hives in a
 * checked list, and deletes the checked ones from the registry. Loading fills the list and
 * _registryItems in step, so a row's position in the list is its index in _registryItems; the
 * delete handler and HasCheckedItemIn both depend on that. Before anything is deleted, each
 * hive that has a checked entry is exported to a timestamped .reg file. If an export fails, the
 * run stops before any value is removed.
 */
namespace CleanStartup;

using CleanStartup.Models;
using Microsoft.Win32;
using System.Text;

public partial class Form1 : Form
{
    /// <summary>
    /// Root key names as returned by RegistryKey.ToString, such as HKEY_LOCAL_MACHINE; they are
    /// compared with RegistryItem.MainKey to pick the hive for deletes and backups.
    /// </summary>
    private string LocalMachine { get; set; }
    private string CurrentUser { get; set; }

    /// <summary>
    /// One entry per list row, in the same order as startupItemsCheckList.Items; it is cleared and
    /// refilled on every load.
    /// </summary>
    private readonly List<RegistryItem> _registryItems = new();

    private const string Run = @"Software\Microsoft\Windows\CurrentVersion\Run";
    private const string RunOnce = @"Software\Microsoft\Windows\CurrentVersion\RunOnce";

    public Form1()
    {
        InitializeComponent();
        try
        {
            LocalMachine = Registry.LocalMachine.ToString();
            CurrentUser = Registry.CurrentUser.ToString();
        }
        catch (Exception)
        {
            MessageBox.Show("Could not load registry items. Restart as Administrator?");
            Application.Exit();
        }
    }

    /// <summary>
    /// Rebuilds the list from scratch in a fixed order: machine Run, machine RunOnce, user Run,
    /// user RunOnce. OpenSubKey returns null for a missing key, which LoadItemsOfRegistryKey
    /// ignores; it closes each key that it reads.
    /// </summary>
    private void button1_Click(object sender, EventArgs e)
    {
        startupItemsCheckList.Items.Clear();
        _registryItems.Clear();
        LoadItemsOfRegistryKey(Registry.LocalMachine.OpenSubKey(Run));
        LoadItemsOfRegistryKey(Registry.LocalMachine.OpenSubKey(RunOnce));
        LoadItemsOfRegistryKey(Registry.CurrentUser.OpenSubKey(Run));
        LoadItemsOfRegistryKey(Registry.CurrentUser.OpenSubKey(RunOnce));
    }

    private void LoadItemsOfRegistryKey(RegistryKey key)
    {
        if (key == null) return;
        foreach (var itemName in key.GetValueNames())
        {
            if (itemName == null) continue;
            // A value that reads as null is shown and stored as an empty string.
            var value = key.GetValue(itemName) == null ? string.Empty : key.GetValue(itemName).ToString();
            startupItemsCheckList.Items.Add($"{itemName} - {value}");
            // key.ToString() gives the full path, and splitting it at the first backslash turns
            // HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Run into MainKey
            // HKEY_CURRENT_USER and a Key equal to the Run constant, which DoBackup compares
            // against ignoring case, as the path may come back in another case.
            var mainKey = key.ToString().Substring(0, key.ToString().IndexOf("\\"));
            var subKey = key.ToString().Substring(key.ToString().IndexOf("\\") + 1);
            // Position is the row just added, so it equals this item's index in _registryItems.
            _registryItems.Add(new RegistryItem { MainKey = mainKey, Key = subKey, Name = itemName, Value = value, Position = startupItemsCheckList.Items.Count - 1 });
        }
        key.Close();
    }

    private void Form1_ResizeEnd(object sender, EventArgs e)
    {
        // Keeps the list 50 pixels narrower than the form after each resize.
        startupItemsCheckList.Width = this.Width - 50;
    }

    private void button2_Click(object sender, EventArgs e)
    {
        if (!_registryItems.Any())
        {
            MessageBox.Show("Reload the list with items");
            return;
        }
        if (startupItemsCheckList.CheckedItems.Count == 0)
        {
            MessageBox.Show("No items selected!");
            return;
        }
        // Both hives are backed up before any deletion. A hive with no checked entry is skipped,
        // because && stops when HasCheckedItemIn returns false.
        if (HasCheckedItemIn(LocalMachine) && !DoBackup(LocalMachine))
        {
            MessageBox.Show($"Back-up of {LocalMachine} failed. No changes made.");
            return;
        }
        if (HasCheckedItemIn(CurrentUser) && !DoBackup(CurrentUser))
        {
            MessageBox.Show($"Back-up of {CurrentUser} failed. No changes made.");
            return;
        }
        // index advances once per row, checked or not, so _registryItems[index] is always the
        // entry behind the current row.
        var index = 0;
        foreach (var items in startupItemsCheckList.Items)
        {
            if (!startupItemsCheckList.GetItemChecked(index))
            {
                index++;
                continue;
            }

            var registryItem = _registryItems[index];
            if (registryItem is not null)
            {
                if (registryItem.MainKey == CurrentUser)
                {
                    using var currentUserKey = Registry.CurrentUser.OpenSubKey(registryItem.Key, true);
                    // A failed delete ends the whole run: values already deleted stay deleted, and
                    // later checked rows are left untouched.
                    try
                    {
                        currentUserKey.DeleteValue(registryItem.Name);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Could not delete {CurrentUser}\\{registryItem.Key}, item {registryItem.Name}.\r\nError message: {ex.Message}");
                        return;
                    }
                }
                else if (registryItem.MainKey == LocalMachine)
                {
                    try
                    {
                        using var localMachineKey = Registry.LocalMachine.OpenSubKey(registryItem.Key, true);
                        localMachineKey.DeleteValue(registryItem.Name);
                    }
                    catch (Exception ex)
                    { 
                        MessageBox.Show($"Could not delete {LocalMachine}\\{registryItem.Key}, item {registryItem.Name}.\r\nError message: {ex.Message}");
                        return;
                    }
                }
            }
            index++;
        }
        MessageBox.Show("All selected items are deleted. Refresh the list.");
    }

    /// <summary>
    /// Walks the rows with the same index pairing as the delete loop. It returns true at the first
    /// checked row whose entry belongs to the given hive, and false if none does.
    /// </summary>
    private bool HasCheckedItemIn(string location)
    {
        var index = 0;
        foreach (var items in startupItemsCheckList.Items)
        {
            if (!startupItemsCheckList.GetItemChecked(index))
            {
                index++;
                continue;
            }

            var registryItem = _registryItems[index];
            if (registryItem.MainKey == location)
            {
                return true;
            }
            index++;
        }
        return false;
    }

    /// <summary>
    /// Writes a .reg file for the hive under the WinRegistryBackupForCleaning folder in application
    /// data. It returns true only when the file exists afterwards and reads back exactly as built;
    /// a missing folder or any exception while writing or checking yields false.
    /// </summary>
    private bool DoBackup(string location)
    {
        var appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        if (string.IsNullOrEmpty(appDataFolder))
        {
            return false;
        }
        var backupFolder = Path.Combine(appDataFolder, "WinRegistryBackupForCleaning");
        if (!Directory.Exists(backupFolder))
        {
            Directory.CreateDirectory(backupFolder);
            Thread.Sleep(1000);
            if (!Directory.Exists(backupFolder))
            {
                return false;
            }
        }

        // The export holds every loaded entry of the hive, checked or not. It has a RunOnce
        // section followed by a Run section, and each value is written as a quoted string using
        // GetEscapedValue.
        var regBuilder = new StringBuilder();
        regBuilder.AppendLine("Windows Registry Editor Version 5.00");
        regBuilder.AppendLine("");

        regBuilder.AppendLine($"[{location}\\{RunOnce}]");
        foreach (var item in _registryItems)
        {
            if (item.MainKey.Equals(location) && item.Key.Equals(RunOnce, StringComparison.OrdinalIgnoreCase))
            {
                regBuilder.AppendLine($"\"{item.Name}\"=\"{item.GetEscapedValue()}\"");
            }
        }
        regBuilder.AppendLine("");

        regBuilder.AppendLine($"[{location}\\{Run}]");
        foreach (var item in _registryItems)
        {
            if (item.MainKey.Equals(location) && item.Key.Equals(Run, StringComparison.OrdinalIgnoreCase))
            {
                regBuilder.AppendLine($"\"{item.Name}\"=\"{item.GetEscapedValue()}\"");
            }
        }

        try
        {
            // The file name is the current time as yyyy-MM-dd-HH-mm-ss, an underscore and the hive
            // name, so each export ends in _HKEY_LOCAL_MACHINE.reg or _HKEY_CURRENT_USER.reg.
            var backupFile = Path.Combine(backupFolder, $"{DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss")}_{location}.reg");
            File.WriteAllText(backupFile, regBuilder.ToString());
            Thread.Sleep(1000);
            if (!File.Exists(backupFile))
            {
                return false;
            }
            // Comparing the text read back with the built text confirms the content, not just that
            // the file exists.
            if (File.ReadAllText(backupFile) != regBuilder.ToString())
            {
                return false;
            }
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }
}
