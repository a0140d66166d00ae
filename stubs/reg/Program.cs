using Microsoft.Win32;
using System;
using System.IO;
using System.Text;

namespace reg
{
    /// <summary>
    /// Stand-in for Windows' reg.exe, for "export" alone, so that RegistryUtil.ExportRegistry runs
    /// on Linux under Mono. Usage: reg.exe export "KEY" "FILE" /y. It writes the key and every
    /// subkey below it, read through Microsoft.Win32.Registry, as .reg text.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // Windows' reg.exe also has query, add and other operations and treats /y as optional;
            // this stub takes only the four-argument export form ending in /y and returns 1
            // otherwise.
            if (args.Length != 4 || !args[0].Equals("export", StringComparison.OrdinalIgnoreCase) || !args[3].Equals("/y", StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine("ERROR: Invalid syntax. Usage: reg.exe export \"KEY\" \"FILE\" /y");
                return 1;
            }
            string[] parts = args[1].Split(new[] { '\\' }, 2);
            RegistryKey root = GetRoot(parts[0].ToUpperInvariant());
            RegistryKey key = root == null ? null : parts.Length == 1 ? root : root.OpenSubKey(parts[1]);
            if (key == null)
            {
                Console.Error.WriteLine("ERROR: The system was unable to find the specified registry key or value.");
                return 1;
            }
            var text = new StringBuilder("Windows Registry Editor Version 5.00\r\n");
            WriteKey(text, root.Name + (parts.Length == 1 ? "" : "\\" + parts[1].TrimEnd('\\')), key);
            File.WriteAllText(args[2], text.ToString(), Encoding.Unicode);
            return 0;
        }

        static RegistryKey GetRoot(string name)
        {
            switch (name)
            {
                case "HKEY_LOCAL_MACHINE": case "HKLM": return Registry.LocalMachine;
                case "HKEY_CURRENT_USER": case "HKCU": return Registry.CurrentUser;
                case "HKEY_USERS": case "HKU": return Registry.Users;
                case "HKEY_CLASSES_ROOT": case "HKCR": return Registry.ClassesRoot;
                default: return null;
            }
        }

        // The key's section, then each subkey's, depth first.
        static void WriteKey(StringBuilder text, string path, RegistryKey key)
        {
            text.Append("\r\n[" + path + "]\r\n");
            foreach (string name in key.GetValueNames())
            {
                object value = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                RegistryValueKind kind = key.GetValueKind(name);
                text.Append(name == "" ? "@" : Quote(name)).Append('=');
                // All kinds but string and dword come out as plain hex:, where reg.exe writes
                // hex(2):, hex(7): or hex(b): for expandable strings, multi-strings and qwords.
                if (kind == RegistryValueKind.String)
                    text.Append(Quote((string)value));
                else if (kind == RegistryValueKind.DWord)
                    text.Append("dword:" + ((int)value).ToString("x8"));
                else
                    text.Append("hex:" + BitConverter.ToString(GetBytes(value)).Replace('-', ',').ToLowerInvariant());
                text.Append("\r\n");
            }
            foreach (string name in key.GetSubKeyNames())
            {
                using (RegistryKey sub = key.OpenSubKey(name))
                {
                    WriteKey(text, path + "\\" + name, sub);
                }
            }
        }

        static string Quote(string s)
        {
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        // The value as the registry stores it: UTF-16 strings ending in a null, or the raw bytes.
        static byte[] GetBytes(object value)
        {
            if (value is byte[] bytes) return bytes;
            if (value is long number) return BitConverter.GetBytes(number);
            string s = value is string[] lines ? string.Join("\0", lines) + "\0" : Convert.ToString(value);
            return Encoding.Unicode.GetBytes(s + "\0");
        }
    }
}
