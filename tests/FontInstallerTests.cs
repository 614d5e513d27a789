/*
 * Runs FontInstaller against the real fonts folder and the machine-wide Fonts registry key. Each
 * test instance gets a fresh temp directory and a GUID-based font name, so runs never collide. The
 * constructor writes a small source file, and Dispose removes the installed copy, the registry
 * value and the temp directory. The tests check the copied file, a registry value holding only the
 * file name, and FontInstall.log in the log folder.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

public class FontInstallerTests : IDisposable
{
    const string FontsKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts";
    static readonly string FontsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
    readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    readonly string name = "FontInstallerTest " + Guid.NewGuid();
    readonly string source, installed;

    public FontInstallerTests()
    {
        // Windows always has these; Mono's stand-ins may not yet.
        Directory.CreateDirectory(FontsFolder);
        Registry.LocalMachine.CreateSubKey(FontsKey).Dispose();
        Directory.CreateDirectory(dir);
        source = Path.Combine(dir, name + ".ttf");
        installed = Path.Combine(FontsFolder, name + ".ttf");
        File.WriteAllBytes(source, new byte[] { 0, 1, 0, 0, 0, 0 });
    }

    public void Dispose()
    {
        // Neither delete throws when its target is absent, so cleanup also works after an
        // uninstall or a failed install.
        File.Delete(installed);
        using (var key = Registry.LocalMachine.OpenSubKey(FontsKey, true))
            key.DeleteValue(name, false);
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Returns null when the value is absent, which the tests use to prove that nothing was
    /// registered.
    /// </summary>
    static object Value(string name)
    {
        using (var key = Registry.LocalMachine.OpenSubKey(FontsKey))
            return key.GetValue(name);
    }

    string Log() => File.ReadAllText(Path.Combine(dir, "FontInstall.log"));

    [Fact]
    public void InstallsThenUninstalls()
    {
        FontInstaller.InstallFont(source, name, dir);
        Assert.True(File.Exists(installed));
        Assert.Equal(name + ".ttf", Value(name));
        Assert.Contains("AddFontResource result = 1", Log());
        Assert.EndsWith("Registry updated" + Environment.NewLine, Log());

        // Uninstall takes the bare file name rather than the source path.
        FontInstaller.UninstallFont(name + ".ttf", name);
        Assert.False(File.Exists(installed));
        Assert.Null(Value(name));
    }

    [Fact]
    public void ReinstallUnloadsAndReplacesTheOldCopy()
    {
        FontInstaller.InstallFont(source, name, dir);
        FontInstaller.InstallFont(source, name, dir);
        Assert.StartsWith("Font Install Started", Log());
        // The log shows the old copy being unloaded directly before its file is deleted.
        Assert.Contains("RemoveFontResource completed" + Environment.NewLine + "File.Delete completed", Log());
        Assert.Equal(name + ".ttf", Value(name));
    }

    [Fact]
    public void MissingSourceThrowsUnwrappedAndLogsNoFailure()
    {
        File.Delete(source);
        // The missing file surfaces as its own exception type, and the log holds no failure entry.
        Assert.Throws<FileNotFoundException>(() => FontInstaller.InstallFont(source, name, dir));
        Assert.DoesNotContain("Failed", Log());
    }

    [Fact]
    public void FileThatIsNoFontFailsWrappedAndWritesNoValue()
    {
        File.WriteAllText(source, "not a font");
        // Assert.Throws needs the exact type Exception, and the real cause is carried in
        // InnerException.
        var ex = Assert.Throws<Exception>(() => FontInstaller.InstallFont(source, name, dir));
        Assert.StartsWith("Failed to register font", ex.InnerException.Message);
        Assert.Contains("AddFontResource result = 0", Log());
        Assert.Null(Value(name));
    }
}
