namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues
{
    /// <summary>
    /// Summary description for Root.
    /// </summary>
    internal interface IRootView
    {
        /// <summary>
        /// Forwards a command by name to the root view.
        /// </summary>
        void OnLaunchCommand(string cmdName);
        string GetMessage(string msgId);
    }
}
