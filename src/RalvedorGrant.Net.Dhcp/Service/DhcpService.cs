using System;
using System.IO.Ports;
using System.Net.Sockets;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;


namespace RalvedorGrant.Net.Dhcp.Service
{
    public class DhcpService : ServiceBase
    {
        private System.ComponentModel.IContainer components;
        private DhcpServer server;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // DhcpService
            // 
            this.ServiceName = "DHCP4WHS";

        }

        #endregion

        public DhcpService()
        {
            InitializeComponent();
        }
      
        protected override void OnStart(string[] args)
        {
            server = new DhcpServer();
            server.ServerShuttingDown += new EventHandler(server_ServerShuttingDown);
            // Starts listening without blocking, so OnStart can return to the service controller.
            server.ListenAsync();

            base.OnStart(args);
        }

        void server_ServerShuttingDown(object sender, EventArgs e)
        {
            // Blocks the thread that raised the event for 2.5 seconds before stopping the service;
            // Stop then runs OnStop, which calls StopListening on this same server.
            Thread.Sleep(2500);
            Stop();
        }

        protected override void OnStop()
        {
            // Null when OnStart never ran or the DhcpServer constructor threw.
            if (server != null)
            {
                server.StopListening();
            }
            base.OnStop();            
        }
    }
}
