using System;
using Microsoft.Win32;

namespace CALVILIO.POS.Setup.Common;

/// <summary>
/// Operaciones con el registro de Windows de 32 bits
/// </summary>
public static class Registry32
{
    /// <summary>
    /// Abre una clave de registro
    /// </summary>
    /// <param name="hive">HKEY_LOCAL_MACHINE, por ejemplo</param>
    /// <param name="subKey">la ruta de la clave</param>
    /// <param name="writable">true si se pretende escribir en ella</param>
    public static RegistryKey Open(RegistryHive hive, string subKey, bool writable = false)
    {
        // Forces the 32-bit view even from a 64-bit process. Returns null when the key does not
        // exist.
        return RegistryKey.OpenBaseKey(hive, RegistryView.Registry32).OpenSubKey(subKey, writable);
    }

    /// <summary>
    /// Crea una clave de registro
    /// </summary>
    /// <param name="hive">HKEY_LOCAL_MACHINE, por ejemplo</param>
    /// <param name="subKey">la ruta de la clave</param>
    public static RegistryKey Create(RegistryHive hive, string subKey)
    {
        // Opens the key if it exists, otherwise creates it together with missing parents.
        return RegistryKey.OpenBaseKey(hive, RegistryView.Registry32).CreateSubKey(subKey);
    }

    /// <summary>
    /// Obtiene el valor actual del propiedad.
    /// </summary>
    public static T GetValue<T>(RegistryHive hive, string subKey, string name, T defaultValue = default)
    {
        using var registryKey = Open(hive, subKey);
        if (registryKey == null)
        {
            return defaultValue;
        }

        // Returns defaultValue when the key or the value is missing. A stored string "5" read as
        // int gives 5; a value that cannot be converted throws.
        return (T)Convert.ChangeType(registryKey.GetValue(name, defaultValue), typeof(T));
    }

    /// <summary>
    /// Establece el valor de una propiedad
    /// </summary>
    /// <param name="name">el nombre de la propierdad</param>
    /// <param name="value">el nuevo valor</param>
    public static void SetValue(RegistryHive hive, string subKey, string name, object value)
    {
        // The key path is created if needed. The registry kind follows the CLR type: int is stored
        // as DWord, string as String.
        using var registryKey = Create(hive, subKey);
        registryKey.SetValue(name, value);
    }
}
