namespace Mars.quariVia.Core.Help
{
    /// <summary>
    /// The help window and the error report.
    /// </summary>
    public interface IHelpService : IService
    {
        void ShowHelpContent();

        void SendErrorReport();
    }

    /// <summary>
    /// Checks for a newer version.
    /// </summary>
    public interface IUpdaterService : IService
    {
        void CheckUpdate(bool silent);
    }

    /// <summary>
    /// The About window.
    /// </summary>
    public interface IAboutService : IService
    {
        void Show();
    }
}
