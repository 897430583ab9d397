/*
 * Adds a DHCP viewer as a tab in the Home Server console. The constructor builds the viewer at the
 * given size, and the tab properties hand the console its label, icon, ordinal and control.
 * Refresh passes data reloads to the viewer.
 */
using System;
using System.Windows.Forms;
using Microsoft.HomeServer.Extensibility;

namespace Microsoft.HomeServer.HomeServerConsoleTab.DHCP
{
    public class HomeServerTabExtender : ITabExtender, IConsoleTab
    {
        private int width;
        private int height;
        private IConsoleServices services;
        /// <summary>
        /// Created once in the constructor and returned by TabControl, so the console always shows
        /// this same instance.
        /// </summary>
        private RalvedorGrant.Net.Dhcp.DhcpViewer.DhcpConsoleViewer tabControl;



        public HomeServerTabExtender(int width, int height, IConsoleServices consoleServices)
        {
            this.width = width;
            this.height = height;
            services = consoleServices;

            tabControl = new RalvedorGrant.Net.Dhcp.DhcpViewer.DhcpConsoleViewer();
            // The size is set only here, from the constructor arguments.
            tabControl.Width = width;
            tabControl.Height = height;
        }

        public string TabText
        {
            get { return "DHCP4WHS"; }
        }

        public System.Drawing.Bitmap TabImage
        {
            get { return Properties.Resources.Dhcp_Icon_v2_1; }
        }

        public Control TabControl
        {
            get { return tabControl; }
        }

        public bool GetHelp()
        {
            return false;
        }

        public Guid SettingsGuid
        {
            // Parses the same fixed string on every read, so each call gives an equal Guid.
            get { return new Guid("{bf405cce-ccbb-46a5-a95f-71fc011874ea}"); }
        }

        public ITabExtender Next
        {
            // Null links no further extender after this one.
            get { return null; }
        }

        public void Prepare()
        {
        }

        public void Refresh()
        {
            // Prepare is empty, so this call to the viewer is the only point where data is loaded.
            tabControl.RefreshData();
        }

        public ITabStatus Status
        {
            get { return null; }
        }

        public int TabOrdinal
        {
            get { return 80; }
        }
    }
}
