/*
 * Passes the command-line arguments to FontInstaller to install or uninstall a font, and turns the
 * outcome into an exit code: 0 on success, 1 when anything throws, with the message on stderr, and
 * 2 for a bad command.
 */
using System;

/// <summary>Installs or uninstalls one font from the command line.</summary>
public static class Program
{
    public static int Main(string[] args)
    {
        try
        {
            // The argument count must match the verb exactly, so "install a.ttf Name" with no log
            // folder prints the usage line.
            if (args.Length == 4 && args[0] == "install")
                FontInstaller.InstallFont(args[1], args[2], args[3]);
            else if (args.Length == 3 && args[0] == "uninstall")
                FontInstaller.UninstallFont(args[1], args[2]);
            else
            {
                Console.Error.WriteLine("usage: FontInstallerExample install FONTFILE \"REGISTRY NAME\" LOGFOLDER | uninstall FONTFILENAME \"REGISTRY NAME\"");
                return 2;
            }
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex.Message);
            return 1;
        }
    }
}
