namespace HoyhoitLauncher;

internal static class Program
{
    /// <summary>
    /// Windows Forms dialogs such as the folder picker need a single-threaded apartment.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        // These must run before any window is created or they have no effect.
#if NET
        Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new MainForm());
    }
}
