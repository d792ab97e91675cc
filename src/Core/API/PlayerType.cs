namespace Core.API
{
    /// <summary>
    /// Who plays a seat now: this device, another device over the network, or the computer.
    /// </summary>
    public enum PlayerType
    {
        Local,
        Proxy,
        AI,
    }
}
