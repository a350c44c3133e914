/*
 * The application configuration that Program.Main applies before the first form is created.
 */
namespace CleanStartup;

internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }
}
