/*
 * Makes sure the 64-bit registry key for Ágora holds a "dmac" string value, writing a random
 * MAC-like string only when the value is missing or empty. Any failure is logged and rethrown as a
 * generic installation error.
 */
using System;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace CALVILIO.POS.Setup.Common;

public static class DummyMac
{
    private static readonly RandomNumberGenerator Random = RandomNumberGenerator.Create();

    /// <summary>
    /// Crea la clave "dmac" con un valor aleatorio en formato MAC address si no existía aún.
    /// </summary>
    public static void GenerateIfNeeded()
    {
        try
        {
            using var key = Registry64.OpenOrCreate(RegistryHive.LocalMachine, @"Software\CALVILIO Microelectronics\Agora");
            if (string.IsNullOrEmpty(key.GetStringValue("dmac")))
            {
                key.SetStringValue("dmac", CreatePseudoMac());
            }
        }
        catch (Exception ex)
        {
            Util.Log.Fatal("No se ha podido configurar dmac", ex);
            throw new Exception("No hay sido posible iniciar el proceso de instalación de Ágora.");
        }
    }

    private static int Next(this RandomNumberGenerator rng, int min, int max)
    {
        var num = uint.MaxValue;
        // Rejects uint.MaxValue so that num / uint.MaxValue stays strictly below 1 and the result
        // stays below max.
        while (num >= uint.MaxValue)
        {
            var buffer = new byte[4];
            rng.GetBytes(buffer);
            num = BitConverter.ToUInt32(buffer, 0);
        }
        // Scales the random number into [min, max): with min 0 and max 16, num 0 gives 0, and num
        // uint.MaxValue - 1 gives 15.99..., which truncates to 15.
        return (int)(min + ((max - min) * (num / (double)uint.MaxValue)));
    }

    private static string CreatePseudoMac()
    {
        // Produces a literal X followed by eleven random hex digits, grouped in pairs after the
        // first, e.g. X7:3A:0F:C2:9B:E4.
        const string format = "X{0}:{1}{2}:{3}{4}:{5}{6}:{7}{8}:{9}{10}";
        return string.Format(format,
            "0123456789ABCDEF"[Next(Random, 0, 16)],
            "0123456789ABCDEF"[Next(Random, 0, 16)],
            "0123456789ABCDEF"[Next(Random, 0, 16)],
            "0123456789ABCDEF"[Next(Random, 0, 16)],
            "0123456789ABCDEF"[Next(Random, 0, 16)],
            "0123456789ABCDEF"[Next(Random, 0, 16)],
            "0123456789ABCDEF"[Next(Random, 0, 16)],
            "0123456789ABCDEF"[Next(Random, 0, 16)],
            "0123456789ABCDEF"[Next(Random, 0, 16)],
            "0123456789ABCDEF"[Next(Random, 0, 16)],
            "0123456789ABCDEF"[Next(Random, 0, 16)]
        );
    }
}
