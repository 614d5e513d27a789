/*
 * Installs a font by copying it into the Windows fonts folder, loading it with the GDI
 * AddFontResource call and recording it under the machine-wide Fonts registry key. UninstallFont
 * undoes these steps. InstallFont logs each step to FontInstall.log in installPath through
 * UpdateLog and deletes that log at the start of every run; UninstallFont writes no log. Both
 * methods wrap failures in a new exception that names the font.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

public static class FontInstaller
{
    [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
    private static extern int AddFontResource(string lpFileName);

    [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
    private static extern bool RemoveFontResource(string lpFileName);

    /// <summary>
    /// installPath must be an existing writable directory, because the log is written there before
    /// any other check. A missing source file throws FileNotFoundException outside the try, so that
    /// exception is not wrapped.
    /// </summary>
    public static void InstallFont(string sourceFontPath, string fontRegistryName, string installPath)
    {
        // Clear log at start
        if (File.Exists(Path.Combine(installPath, "FontInstall.log")))
            File.Delete(Path.Combine(installPath, "FontInstall.log"));
        UpdateLog("Font Install Started", installPath);
        UpdateLog("Checking font file to install", installPath);

        if (!File.Exists(sourceFontPath))
            throw new FileNotFoundException("Font file not found.", sourceFontPath);

        // Only the source's file name is kept, so a source with the same name as an installed font
        // replaces that font.
        string installedFontPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
            Path.GetFileName(sourceFontPath));

        try
        {
            UpdateLog("Checking existing font", installPath);

            // Remove old version if it exists
            if (File.Exists(installedFontPath))
            {
                UpdateLog("Existing font file found", installPath);

                try
                {
                    // The returned bool is ignored; the catch handles only exceptions thrown by
                    // the call.
                    RemoveFontResource(installedFontPath);
                    UpdateLog("RemoveFontResource completed", installPath);
                }
                catch { UpdateLog("Remove font resource incompleted", installPath); } // In case it's already removed

                File.Delete(installedFontPath);
                UpdateLog("File.Delete completed", installPath);
            }

            UpdateLog("Copying font", installPath);
            File.Copy(sourceFontPath, installedFontPath, true);
            UpdateLog("File.Copy completed", installPath);

            // Load font into Windows
            UpdateLog("Calling AddFontResource", installPath);
            int result = AddFontResource(installedFontPath);
            UpdateLog($"AddFontResource result = {result}", installPath);

            // Write registry entry
            UpdateLog("Writing registry", installPath);
            // AddFontResource returns the number of fonts added, so zero means nothing loaded and
            // the registry write is skipped.
            if (result == 0) throw new Exception("Failed to register font: " + installedFontPath);

            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts", writable: true))
            {
                if (key == null)
                {
                    UpdateLog("Unable to open Fonts registry key.", installPath);
                    throw new Exception("Unable to open Fonts registry key.");
                }
                // The value is named fontRegistryName, and its data is the bare file name relative
                // to the fonts folder.
                key.SetValue(fontRegistryName, Path.GetFileName(installedFontPath), RegistryValueKind.String);
                UpdateLog("Registry updated", installPath);
            }
        }
        catch (Exception ex)
        {
            // Any failure inside the try is logged with full details and then rethrown wrapped.
            UpdateLog($"Failed to install font, {ex}", installPath);
            throw new Exception("Failed to install font '" + sourceFontPath + "'.", ex);
        }
    }

    public static void UninstallFont(string fontFileName, string fontRegistryName)
    {
        string installedFontPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
            fontFileName);

        try
        {
            // If the file is absent, the method returns without touching the registry.
            if (File.Exists(installedFontPath))
            {
                // Remove from memory
                RemoveFontResource(installedFontPath);

                // Remove registry entry
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts", true))
                {
                    // Passing false makes DeleteValue silent when the value is missing, and a null
                    // key skips deletion.
                    key?.DeleteValue(fontRegistryName, false);
                }

                // Delete file
                File.Delete(installedFontPath);
            }
        }
        catch (Exception ex)
        {
            throw new Exception("Failed to uninstall font '" + fontFileName + "'.", ex);
        }
    }

    /// <summary>
    /// AppendAllText creates the log file if it does not exist.
    /// </summary>
    private static void UpdateLog(string message, string installPath)
    {
        // Append message to the log
        File.AppendAllText(Path.Combine(installPath, "FontInstall.log"),
            message + Environment.NewLine);
    }
}
