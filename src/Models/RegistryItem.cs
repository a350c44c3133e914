/*
 * Holds one startup entry's hive, subkey path, value name, text and list row, and escapes the text
 * for a .reg file.
 */
namespace CleanStartup.Models;

internal class RegistryItem
{
    internal string MainKey { get; set; }
    internal string Key { get; set; }
    internal string Name { get; set; }
    internal string Value { get; set; }
    internal int Position { get; set; }

    internal string GetEscapedValue()
    {
        if (string.IsNullOrEmpty(Value))
        {
            return "";
        }
        // Backslashes are doubled before quotes are escaped, so C:\a"b becomes C:\\a\"b.
        return Value.Replace("\\", "\\\\").Replace("\"", "\\\"");
    }
}
