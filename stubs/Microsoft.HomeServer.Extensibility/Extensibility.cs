// Stand-in for the Windows Home Server console's extensibility library (Microsoft.HomeServer.Extensibility),
// which can't be had here: only the members the DHCP plug-in implements and the stand-in console calls.
using System;
using System.Windows.Forms;

namespace Microsoft.HomeServer.Extensibility
{
    /// <summary>
    /// What the console offers its plug-ins.
    /// </summary>
    public interface IConsoleServices
    {
        /// <summary>
        /// Opens the console's Settings window on the settings tab with this guid.
        /// </summary>
        void OpenSettings(Guid settingsGuid);
    }

    /// <summary>
    /// A tab that a plug-in adds to the console.
    /// </summary>
    public interface ITabExtender
    {
        Control TabControl { get; }
        string TabText { get; }
        Guid SettingsGuid { get; }
        void Refresh();
    }

    /// <summary>
    /// A tab of the console's main window.
    /// </summary>
    public interface IConsoleTab : ITabExtender
    {
    }

    /// <summary>
    /// A tab of the console's Settings window; OK commits it.
    /// </summary>
    public interface ISettingsExtender : ITabExtender
    {
        bool Commit();
    }

    public interface ITabStatus
    {
    }
}
