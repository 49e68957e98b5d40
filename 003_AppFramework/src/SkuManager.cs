/*
 * Resolves a SKU string once, in the static constructor, from a read-only key under
 * HKEY_LOCAL_MACHINE, and exposes it through Sku.
 */
using Microsoft.Win32;
using System;
using Syromex.AppFramework.Foundation;

internal static class SkuManager
{
    private const string RegistryKeyPath = "Software\\WafCX";

    private static string sku;

    static SkuManager()
    {
        SkuManager.sku = "sku-ween";
        try
        {
            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\WafCX", false))
            {
                if (registryKey != null)
                {
                    string text = registryKey.GetValue(string.Empty) as string;
                    // The key's default value is tried first; only if it is empty is the value
                    // named by WAF.ProductCode read.
                    if (string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(WAF.ProductCode))
                    {
                        text = (registryKey.GetValue(WAF.ProductCode) as string);
                    }
                    if (!string.IsNullOrEmpty(text))
                    {
                        SkuManager.sku = text;
                    }
                }
            }
        }
        catch (Exception exception)
        {
            // Any exception is logged and the built-in default string stays in place.
            Logger.Error("SkuManager", exception);
        }
    }

    public static string Sku
    {
        get
        {
            return SkuManager.sku;
        }
    }
}
