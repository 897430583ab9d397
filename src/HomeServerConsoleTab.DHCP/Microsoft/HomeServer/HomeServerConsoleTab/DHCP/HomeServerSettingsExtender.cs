/*
 * Adds a DHCP settings page to the home server console's settings dialog. The constructor builds
 * the page at the given size and stores the console services. The host reads the tab's GUID, text,
 * image and ordinal from fixed property values. Refresh reloads the page's data, and Commit saves
 * its scope.
 */
using System;
using Microsoft.HomeServer.Extensibility;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.HomeServer.HomeServerConsoleTab.Properties;

namespace Microsoft.HomeServer.HomeServerConsoleTab.DHCP
{
    public class HomeServerSettingsExtender : ISettingsExtender
    {
        private RalvedorGrant.Net.Dhcp.DhcpViewer.DhcpSettingsPage tabControl;
        private IConsoleServices services;
        
        /// <summary>
        /// The size is set only once, when the extender is built.
        /// </summary>
        public HomeServerSettingsExtender(int width, int height, IConsoleServices consoleServices)
        {
            this.tabControl = new RalvedorGrant.Net.Dhcp.DhcpViewer.DhcpSettingsPage();
            this.tabControl.Width = width;
            this.tabControl.Height = height;
            this.services = consoleServices;
        }

        #region ISettingsExtender Members

        public Control TabControl
        {
            get { return tabControl; }
        }

        /// <summary>
        /// Commit always reports success, so any failure from SaveScope reaches the caller only as
        /// an exception.
        /// </summary>
        public bool Commit()
        {
            tabControl.SaveScope();
            return true;
        }

        #endregion


        public Guid SettingsGuid
        {
            // Each call parses the same literal, so every returned Guid is equal even though a new
            // instance is made.
            get { return new Guid("{bf6d0c22-803a-4bf8-9337-0d81191c09ee}"); }
        }

        public string TabText
        {
            get { return "DHCP4WHS"; }
        }

        public Bitmap TabImage
        {
            get { return Resources.Dhcp_Icon_v2_1; }
        }

        #region ITabExtender Members

        public bool GetHelp()
        {
            return false;
        }

        public ITabExtender Next
        {
            get { return null; }
        }

        public void Prepare()
        { }

        /// <summary>
        /// The page itself reloads its data.
        /// </summary>
        public void Refresh()
        {
            this.tabControl.RefreshData();
        }

        public ITabStatus Status
        {
            get { return null; }
        }

        public int TabOrdinal
        {
            get { return 80; }
        }
        #endregion
    }
}
