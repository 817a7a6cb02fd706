namespace DranoTra.Ets.Sdk
{
  using System.Globalization;
  using DranoTra.Ets.Sdk.Network;
  using DranoTra.Ets.Sdk.Project;

  /// <summary>
  /// Root of the host's document model. It opens device and network management connections and
  /// starts unloads.
  /// </summary>
  public interface IRoot : IDomObject
  {
    CultureInfo PresentationLanguage { get; }

    CultureInfo ProductLanguage { get; }

    /// <summary>
    /// Opens a management connection to one device. The caller disposes it.
    /// </summary>
    IDeviceManagement CreateDeviceManagement(IDevice device, bool connectionless = false);

    /// <summary>
    /// Opens network management on a line, or on the current interface when line is null.
    /// </summary>
    INetworkManagement CreateNetworkManagement(ILine line);

    bool StartUnload(IDevice device, bool fullUnload);
  }
}
