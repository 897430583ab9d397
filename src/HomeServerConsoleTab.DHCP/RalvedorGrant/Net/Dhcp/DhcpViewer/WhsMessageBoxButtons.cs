namespace RalvedorGrant.Net.Dhcp.DhcpViewer
{
    /// <summary>
    /// Message box buttons that can be used in a WhsMessageBox
    /// </summary>
    public enum WhsMessageBoxButtons
    {
        /// <summary>
        /// OK button only
        /// </summary>
        OK,
        /// <summary>
        /// A Finish and a Cancel button
        /// </summary>
        FinishCancel
    }
}
