/*
 * Reads and writes the 64-bit view of the Windows registry through advapi32 calls, even from a
 * 32-bit process. OpenOrCreate and Open turn a root hive plus a path into the nested RegistryKey.
 * That class wraps the raw handle, reads and writes string and DWORD values, and closes the handle
 * when disposed. Native return codes other than zero become InvalidOperationException through
 * CheckResult, except where Open and GetStringValue return null instead.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace CALVILIO.POS.Setup.Common;

/// <summary>
/// Operaciones con el registro de Windows de 64 bits
/// </summary>
public class Registry64
{
    [DllImport("advapi32.dll", EntryPoint = "RegCloseKey", CharSet = CharSet.Auto)]
    private static extern int RegCloseKey(nint hKey);

    [DllImport("advapi32.dll", EntryPoint = "RegCreateKeyEx", SetLastError = true, CharSet = CharSet.Auto)]
    private static extern int RegCreateKeyEx(nint hKey, string lpSubKey,
        int Reserved, string lpClass, RegOption dwOptions,
        RegSAM samDesired, nint lpSecurityAttributes, out nint phkResult, out RegResult lpdwDisposition);

    [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", SetLastError = true, CharSet = CharSet.Auto)]
    private static extern int RegOpenKeyEx(nint hKey, string lpSubKey, RegOption dwOptions, RegSAM samDesired, out nint phkResult);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern int RegSetValueEx(nint hKey, [MarshalAs(UnmanagedType.LPStr)] string lpValueName, int
        reserved, RegistryValueKind dwType, nint lpData, int cbData);

    [DllImport("advapi32.dll", EntryPoint = "RegQueryValueExW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int RegQueryValueEx(nint hKey, string lpValueName,
        int lpReserved, out uint lpType, StringBuilder lpData, ref uint lpcbData);

    /// <summary>
    /// Desired registry access (Security Accounts Manager - SAM)
    /// </summary>
    /// <remarks>
    /// all values taken from http://msdn.microsoft.com/en-us/library/windows/desktop/ms724878(v=vs.85).aspx
    /// </remarks>
    [Flags]
    public enum RegSAM
    {
        QueryValue = 0x0001,
        SetValue = 0x0002,
        CreateSubKey = 0x0004,
        EnumerateSubKeys = 0x0008,
        Notify = 0x0010,
        CreateLink = 0x0020,
        WOW64_32Key = 0x0200,
        WOW64_64Key = 0x0100,
        WOW64_Res = 0x0300,
        Read = 0x00020019,
        Write = 0x00020006,
        Execute = 0x00020019,
        AllAccess = 0x000f003f
    }

    /// <summary>
    /// Every key opened by OpenOrCreate asks for full access in the 64-bit view, so the calling
    /// process needs rights to write there.
    /// </summary>
    private const RegSAM SAM_DESIRED = RegSAM.WOW64_64Key | RegSAM.AllAccess;

    [Flags]
    private enum RegOption
    {
        NonVolatile = 0x0,
        Volatile = 0x1,
        CreateLink = 0x2,
        BackupRestore = 0x4,
        OpenLink = 0x8
    }

    private enum RegResult
    {
        CreatedNewKey = 0x00000001,
        OpenedExistingKey = 0x00000002
    }

    /// <summary>
    /// Win32 registry functions return 0 on success; an error code is shown as eight hex digits,
    /// e.g. 5 becomes 0x00000005.
    /// </summary>
    private static void CheckResult(int result, string message)
    {
        if (result != 0)
        {
            throw new InvalidOperationException($"{message}. Código de Error: 0x{result:X8}");
        }
    }

    public static RegistryKey OpenOrCreate(RegistryHive hive, string path)
    {
        // The hive's enum value is passed directly as the predefined root key handle.
        var result = RegCreateKeyEx(new IntPtr((int)hive),
            path,
            0,
            null,
            RegOption.NonVolatile,
            SAM_DESIRED,
            IntPtr.Zero,
            out var ptr,
            out var wasCreated);

        CheckResult(result, $"No se puede abrir la clave {path}");

        return new RegistryKey(ptr);
    }

    public static RegistryKey Open(RegistryHive hive, string path, RegSAM sam = RegSAM.AllAccess)
    {
        // WOW64_64Key is always added to the requested rights, so callers cannot reach the 32-bit
        // view through this method.
        var result = RegOpenKeyEx(new IntPtr((int)hive),
            path,
            RegOption.NonVolatile,
            sam | RegSAM.WOW64_64Key,
            out var ptr);
        // Unlike OpenOrCreate, any failure here, including a missing key or denied access, yields
        // null instead of an exception.
        if (result != 0)
        {
            return null;
        }

        return new RegistryKey(ptr);
    }

    public class RegistryKey(nint hKey) : IDisposable
    {
        /// <summary>
        /// A zero handle is rejected at construction, so every instance owns an open handle until
        /// Dispose closes it.
        /// </summary>
        private readonly nint hKey = hKey == IntPtr.Zero ? throw new ArgumentException("No se puede crear una clave de registro si un handle válido") : hKey;

        public void Dispose()
        {
            if (hKey != IntPtr.Zero)
            {
                RegCloseKey(hKey);
            }
        }

        public string GetStringValue(string name)
        {
            uint bufferSize = 1024;
            var buffer = new StringBuilder((int)bufferSize);
            // The buffer size is passed by reference, and the API may update it with the size of
            // the stored data.
            var result = RegQueryValueEx(hKey, name, 0, out var type, buffer, ref bufferSize);

            if (result == 2)
            {
                // No hay valor para la propiedad
                return null;
            }

            CheckResult(result, $"No se ha podido leer el valor {name}");

            return buffer.ToString();
        }

        public void SetStringValue(string name, string value)
        {
            // cbData counts the characters plus the terminating null of the ANSI copy made below.
            var length = value.Length + 1;
            var valuePtr = Marshal.StringToHGlobalAnsi(value);
            var result = RegSetValueEx(hKey, name, 0, RegistryValueKind.String, valuePtr, length);
            // The unmanaged copy is freed before CheckResult, so it is released even when the
            // write fails.
            Marshal.FreeHGlobal(valuePtr);
            CheckResult(result, $"No se ha podido establecer el valor {name}");
        }

        public void SetValue(string name, int value)
        {
            // The boxed int is pinned so its address stays fixed while the native call reads four
            // bytes from it; the handle is freed before the result is checked.
            var valueHandle = GCHandle.Alloc(value, GCHandleType.Pinned);
            var result = RegSetValueEx(hKey, name, 0, RegistryValueKind.DWord, valueHandle.AddrOfPinnedObject(),
                Marshal.SizeOf(typeof(int)));
            valueHandle.Free();
            CheckResult(result, $"No se ha podido establecer el valor {name}");
        }
    }
}
