namespace DranoTra.Ets.Sdk
{
  using System.ComponentModel;
  using System.Globalization;
  using DranoTra.Ets.Sdk.Network;
  using DranoTra.Ets.Sdk.Project;

  /// <summary>
  /// Wraps the SDK root. It is the only source of DeviceManagementAdapter and
  /// NetworkManagementAdapter.
  /// </summary>
  public class RootAdapter : IRoot
  {
    #region Constructor

    public RootAdapter(global::Knx.Ets.Sdk.Root _root)
    {
      this.m_root = _root;
    }

    #endregion Constructor

    #region Member Functions

    public global::Knx.Ets.Sdk.Root RawObject
    {
      get { return this.m_root; }
    }

    public string Id
    {
      get { return this.m_root.Id; }
    }

    /// <summary>
    /// The root is its own root, so this returns this adapter.
    /// </summary>
    public IRoot Root
    {
      get { return this; }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public CultureInfo PresentationLanguage
    {
      get { return this.m_root.PresentationLanguage; }
    }

    public CultureInfo ProductLanguage
    {
      get { return this.m_root.ProductLanguage; }
    }

    /// <summary>
    /// device must be a DeviceAdapter. Each call opens a new management object, which the caller
    /// disposes.
    /// </summary>
    public IDeviceManagement CreateDeviceManagement(IDevice device, bool connectionless = false)
    {
      return new DeviceManagementAdapter(this.m_root.CreateDeviceManagement(((DeviceAdapter)device).RawObject, connectionless));
    }

    /// <summary>
    /// line may be null and is then passed on as null. Any other line must be a LineAdapter.
    /// </summary>
    public INetworkManagement CreateNetworkManagement(ILine line)
    {
      return new NetworkManagementAdapter(this.m_root.CreateNetworkManagement((line as LineAdapter)?.RawObject));
    }

    /// <summary>
    /// device must be a DeviceAdapter.
    /// </summary>
    public bool StartUnload(IDevice device, bool fullUnload)
    {
      return this.m_root.StartUnload(((DeviceAdapter)device).RawObject, fullUnload);
    }

    #endregion Member Functions

    #region Member Variables

    private global::Knx.Ets.Sdk.Root m_root;

    #endregion
  }
}
