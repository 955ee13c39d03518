/*
 * Exposes remote communication settings as bindable properties, each backed by a parameter proxy.
 * InitializeParameters binds every proxy to a parameter path, adds it to ParameterSet and attaches
 * change handlers. Most handlers enable Apply when a change arrives as an Apply change. For server
 * or client address, port and mode settings they also set the matching reinitialize flag to 1. Any
 * other change type makes them raise a property notification. The client remote IP is held as four
 * integers: each Ip setter rebuilds the dotted string and writes it to its proxy, and an incoming
 * remote IP is split back into the four parts. AcquireServices registers the view model with the
 * options manager, and VerifyOptionState reads the RemotingAsClient option.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using Lornevia.ScreenManagement.WindowManager.FormBase;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;

namespace Lornevia.RemotingServices.RemoteClientMMI
{
  public class RemoteInstallationViewModel : FormBaseViewModel, IOptionProvider
  {
    private const string AvailableIPAddressesString = "AvailableIPAddresses";

    private int[] ip = new int[] { 0, 0, 0, 0 };

    private Visibility localPortVisibility;
    /// <summary>
    /// Starts as Hidden, while the other two visibilities start at the enum default, Visible.
    /// </summary>
    private Visibility commModeVisibility = Visibility.Hidden;
    private Visibility remoteVisibility;

    /// <summary>
    /// Each proxy is bound to its parameter path in InitializeParameters, and the public properties
    /// read and write through these proxies.
    /// </summary>
    private StringParameterProxy serverApplicationName = new StringParameterProxy();
    private StringParameterProxy serverApplicationDescription = new StringParameterProxy();
    private IntParameterProxy serverApplicationID = new IntParameterProxy();

    private StringParameterProxy serverBrowseLocalIP = new StringParameterProxy();
    private IntParameterProxy serverBrowsePort = new IntParameterProxy();

    private StringParameterProxy clientBrowseLocalIP = new StringParameterProxy();
    /// <summary>
    /// Holds the port as a string, so the integer form shown to bindings is cached separately in
    /// clientRemotePort.
    /// </summary>
    private StringParameterProxy clientBrowseRemotePort = new StringParameterProxy();
    private StringParameterProxy clientBrowseRemoteIP = new StringParameterProxy();

    private IntParameterProxy clientBrowseCommunicationMode = new IntParameterProxy();

    /// <summary>
    /// The handlers set this client flag to 1 when a client address, port or mode change is
    /// applied, and it is cleared to 0 when a remote IP value is loaded; no handler is attached to
    /// it.
    /// </summary>
    private IntParameterProxy clientReinitializeRemotingCommunication = new IntParameterProxy();

    private StringParameterProxy availableIPs = new StringParameterProxy();

    /// <summary>
    /// Refilled from the comma-separated availableIPs value each time that parameter changes.
    /// </summary>
    private ObservableCollection<string> localIPAlternatives = new ObservableCollection<string>();

    /// <summary>
    /// The handlers set this flag to 1 when a server local IP or port change is applied.
    /// </summary>
    private IntParameterProxy serverReinitializeRemotingCommunication = new IntParameterProxy();

    private int clientRemotePort;

    /// <summary>
    /// Stays null when the service provider offers no options manager; VerifyOptionState checks for
    /// that.
    /// </summary>
    IOptionsManager optionManager;
    private bool remotingAsClientOption;

    public RemoteInstallationViewModel()
      : base()
    {
    }


    #region FormBaseViewModel implementation
    //-----------------------------------------------------------------
    protected override void AcquireServices(IServiceProvider serviceProvider, object[] parameters)
    {
      FindServer();

      // The as cast yields null if the service is missing or of another type, and registration is
      // then skipped.
      optionManager = serviceProvider.GetService(typeof(IOptionsManager)) as IOptionsManager;
      if (optionManager != null)
        optionManager.RegisterOptionProvider(this);

      base.AcquireServices(serviceProvider, parameters);
    }
    //-----------------------------------------------------------------
    protected override void InitializeParameters()
    {
      // Each proxy is initialized with its path and added to the set before any handler is
      // attached or ParameterSet.Subscribe is called.
      ParameterSet.Add(availableIPs.Initialize("RemoteCommandDispatcher/AvailableIPAddresses"));

      ParameterSet.Add(serverApplicationID.Initialize("RemoteCommandDispatcher/BrowseInfoProvider/ApplicationID"));
      ParameterSet.Add(serverBrowsePort.Initialize("RemoteCommandDispatcher/RemotingBasePort"));
      ParameterSet.Add(serverBrowseLocalIP.Initialize("RemoteCommandDispatcher/RemotingLocalIP"));
      ParameterSet.Add(serverApplicationName.Initialize("RemoteCommandDispatcher/BrowseInfoProvider/ApplicationName"));
      ParameterSet.Add(serverApplicationDescription.Initialize("RemoteCommandDispatcher/BrowseInfoProvider/ApplicationDescription"));

      ParameterSet.Add(clientBrowseRemotePort.Initialize("RemoteApplicationManager/ApplicationBrowser/RemotePort"));
      ParameterSet.Add(clientBrowseRemoteIP.Initialize("RemoteApplicationManager/ApplicationBrowser/RemoteIP"));
      ParameterSet.Add(clientBrowseLocalIP.Initialize("RemoteApplicationManager/ApplicationBrowser/LocalIP"));
      ParameterSet.Add(clientBrowseCommunicationMode.Initialize("RemoteApplicationManager/ApplicationBrowser/CommMode"));

      // The two reinitialize flags are registered so they can be written, but they get no change
      // handlers.
      ParameterSet.Add(serverReinitializeRemotingCommunication.Initialize("RemoteCommandDispatcher/ReinitializeCommunication"));
      ParameterSet.Add(clientReinitializeRemotingCommunication.Initialize("RemoteApplicationManager/ApplicationBrowser/ReinitializeCommunication"));

      // Handlers are attached before ParameterSet.Subscribe, so they are in place for every change
      // event raised from then on.
      availableIPs.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(availableIPs_ValueChangeEvent);

      serverApplicationName.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(serverApplicationName_ValueChangeEvent);
      serverApplicationDescription.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(serverApplicationDescription_ValueChangeEvent);
      serverApplicationID.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(serverApplicationID_ValueChangeEvent);

      serverBrowseLocalIP.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(serverBrowseLocalIP_ValueChangeEvent);
      serverBrowsePort.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(serverBrowsePort_ValueChangeEvent);

      clientBrowseLocalIP.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(clientBrowseLocalIP_ValueChangeEvent);
      clientBrowseRemoteIP.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(clientBrowseRemoteIP_ValueChangeEvent);
      clientBrowseRemotePort.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(clientBrowseRemotePort_ValueChangeEvent);
      clientBrowseCommunicationMode.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(clientBrowseCommunicationMode_ValueChangeEvent);

      ParameterSet.Subscribe(ServerApplicationPrefix);
      base.InitializeParameters();
    }
    //----------------------------------------------
    void serverApplicationName_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
    {
      // An Apply change only enables the Apply button; any other change raises a notification so
      // bound controls read the getter again.
      switch (args.changeType)
      {
        case ParameterProxy.ChangeType.Apply:
          ApplyIsEnabled = true;
          break;
        default:
          Notify("ApplicationName");
          break;
      }
    }
    //----------------------------------------------
    void serverApplicationDescription_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
    {
      switch (args.changeType)
      {
        case ParameterProxy.ChangeType.Apply:
          ApplyIsEnabled = true;
          break;
        default:
          Notify("ApplicationDescription");
          break;
      }
    }
    //----------------------------------------------
    void serverApplicationID_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
    {
      switch (args.changeType)
      {
        case ParameterProxy.ChangeType.Apply:
          ApplyIsEnabled = true;
          break;
        default:
          Notify("ApplicationID");
          break;
      }
    }
    //----------------------------------------------
    void serverBrowseLocalIP_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
    {
      switch (args.changeType)
      {
        case ParameterProxy.ChangeType.Apply:
          ApplyIsEnabled = true;
          // Changing the server address also requests that server communication be reinitialized.
          serverReinitializeRemotingCommunication.SetValue(1);
          break;
        default:
          Notify("ServerLocalIP");
          break;
      }
    }
    //----------------------------------------------
    void serverBrowsePort_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
    {
      switch (args.changeType)
      {
        case ParameterProxy.ChangeType.Apply:
          ApplyIsEnabled = true;
          serverReinitializeRemotingCommunication.SetValue(1);
          break;
        default:
          // The value goes through ToString before Convert.ToInt32, so a boxed 8080 and the text
          // "8080" both give 8080; non-numeric text throws FormatException.
          ServerLocalPort = Convert.ToInt32(args.parameterValue.ToString());
          Notify("ServerLocalPort");
          break;
      }
    }
    //----------------------------------------------
    void clientBrowseLocalIP_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
    {
      switch (args.changeType)
      {
        case ParameterProxy.ChangeType.Apply:
          ApplyIsEnabled = true;
          // Client-side settings set the client reinitialize flag instead of the server one.
          clientReinitializeRemotingCommunication.SetValue(1);
          break;
        default:
          Notify("ClientLocalIP");
          break;
      }
    }
    //----------------------------------------------
    void clientBrowseRemotePort_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
    {
      switch (args.changeType)
      {
        case ParameterProxy.ChangeType.Apply:
          ApplyIsEnabled = true;
          clientReinitializeRemotingCommunication.SetValue(1);
          break;
        default:
          // No Notify call here, because the ClientRemotePort setter caches the number, writes it
          // back as text and raises the notification itself.
          ClientRemotePort = Convert.ToInt32(args.parameterValue.ToString());
          break;
      }
    }
    //----------------------------------------------
    void clientBrowseCommunicationMode_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
    {
      switch (args.changeType)
      {
        case ParameterProxy.ChangeType.Apply:
          ApplyIsEnabled = true;
          clientReinitializeRemotingCommunication.SetValue(1);
          break;
        default:
          Notify("CommunicationMode");
          break;
      }

    }
    //----------------------------------------------
    void availableIPs_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
    {
      // The value is split on commas with no trimming: "a,b" gives two entries, and an empty value
      // gives one empty entry. This runs for every change type, including Apply.
      string[] ips = args.parameterValue.ToString().Split(new char[] { ',' });

      // The list is cleared first so it mirrors only the latest value.
      localIPAlternatives.Clear();
      foreach (string s in ips)
      {
        localIPAlternatives.Add(s);
      }
    }
    //----------------------------------------------
    void clientBrowseRemoteIP_ValueChangeEvent(object sender, ParameterProxy.ValueChangeEventArgs args)
    {
      switch (args.changeType)
      {
        case ParameterProxy.ChangeType.Apply:
          ApplyIsEnabled = true;
          clientReinitializeRemotingCommunication.SetValue(1);
          break;
        default:

          string[] ips = args.parameterValue.ToString().Split(new char[] { '.' });

          // Each Ip setter writes the rebuilt address back to clientBrowseRemoteIP, so this block
          // makes four writes to that proxy.
          Ip1 = int.Parse(ips[0]);
          Ip2 = int.Parse(ips[1]);
          Ip3 = int.Parse(ips[2]);
          Ip4 = int.Parse(ips[3]);

          // After those writes, the client reinitialize flag is reset to 0 and Apply is disabled.
          clientReinitializeRemotingCommunication.SetValue(0);
          ApplyIsEnabled = false;
          break;
      }
    }

    private string GetAddress()
    {
      string address = "";
      bool first = true;
      foreach (int i in ip)
      {
        if (first)
          first = false;
        else
          address += '.';
        address += i;
      }
      return address;
    }


    #endregion

    #region Public properties
    //-----------------------------------------------------------------
    public string ApplicationName
    {
      get { return serverApplicationName.GetValue(); }
      set { serverApplicationName.SetValue(value); }
    }
    //-----------------------------------------------------------------
    public string ApplicationDescription
    {
      get { return serverApplicationDescription.GetValue(); }
      set { serverApplicationDescription.SetValue(value); }
    }
    //-----------------------------------------------------------------
    public int ApplicationID
    {
      get { return serverApplicationID.GetValue(); }
      set { serverApplicationID.SetValue(value); }
    }
    //-----------------------------------------------------------------
    public string ServerLocalIP
    {
      get { return serverBrowseLocalIP.GetValue(); }
      set { serverBrowseLocalIP.SetValue(value); }
    }

    /// <summary>
    /// Always returns the same instance, which is refilled in place so bound lists see the Clear
    /// and Add calls.
    /// </summary>
    public ObservableCollection<string> LocalIPAlternatives
    {
      get { return localIPAlternatives; }
    }
    //-----------------------------------------------------------------
    public int ServerLocalPort
    {
      get { return serverBrowsePort.GetValue(); }
      set { serverBrowsePort.SetValue(value); }
    }

    //-----------------------------------------------------------------
    public string ClientRemoteIP
    {
      get { return clientBrowseRemoteIP.GetValue(); }
      set { clientBrowseRemoteIP.SetValue(value); }
    }
    //-----------------------------------------------------------------
    public int ClientRemotePort
    {
      // Returns the cached integer, not the proxy's text.
      get { return clientRemotePort; }
      set
      {
        clientRemotePort = value;
        // The number is stored as text in the string proxy, and a notification is raised whether
        // or not the proxy exists.
        if (clientBrowseRemotePort != null)
          clientBrowseRemotePort.SetValue(clientRemotePort.ToString());

        Notify("ClientRemotePort");
      }
    }
    //-----------------------------------------------------------------
    public string ClientLocalIP
    {
      get { return clientBrowseLocalIP.GetValue(); }
      set { clientBrowseLocalIP.SetValue(value); }
    }
    //--------------------------------------------------------------
    public int CommunicationMode
    {
      get { return clientBrowseCommunicationMode.GetValue(); }
      set
      {
        // Unlike the other proxy-backed setters, this one notifies directly instead of relying on
        // the proxy's change event.
        clientBrowseCommunicationMode.SetValue(value);
        Notify("CommunicationMode");
      }
    }
    //-----------------------------------------------------------------
    public int Ip1
    {
      get { return ip[0]; }
      set
      {
        // Each of the four Ip setters updates one part, then writes the whole rebuilt address to
        // the remote IP proxy.
        ip[0] = value;
        clientBrowseRemoteIP.SetValue(GetAddress());
        Notify("Ip1");
      }
    }
    //-----------------------------------------------------------------
    public int Ip2
    {
      get { return ip[1]; }
      set
      {
        ip[1] = value;
        clientBrowseRemoteIP.SetValue(GetAddress());
        Notify("Ip2");
      }
    }
    //-----------------------------------------------------------------
    public int Ip3
    {
      get { return ip[2]; }
      set
      {
        ip[2] = value;
        clientBrowseRemoteIP.SetValue(GetAddress());
        Notify("Ip3");
      }
    }
    //-----------------------------------------------------------------
    public int Ip4
    {
      get { return ip[3]; }
      set
      {
        ip[3] = value;
        clientBrowseRemoteIP.SetValue(GetAddress());
        Notify("Ip4");
      }
    }
    //-----------------------------------------------------------------
    public string Title { get; set; }
    //-----------------------------------------------------------------
    public Visibility LocalPortVisibility
    {
      get { return localPortVisibility; }
      set
      {
        localPortVisibility = value;
        Notify("LocalPortVisibility");
      }
    }
    //-----------------------------------------------------------------
    public Visibility CommModeVisibility
    {
      get { return commModeVisibility; }
      set
      {
        commModeVisibility = value;
        Notify("CommModeVisibility");
      }
    }
    //-----------------------------------------------------------------
    public Visibility RemoteVisibility
    {
      get { return remoteVisibility; }
      set
      {
        remoteVisibility = value;
        Notify("RemoteVisibility");
      }
    }

    public bool RemotingAsClientOption
    {
      // A plain flag with no change notification, set only through VerifyOptionState or by
      // callers.
      get { return remotingAsClientOption; }
      set { remotingAsClientOption = value; }
    }
    #endregion
    #region IOptionProvider Members

    public void VerifyOptionState()
    {
      // With no options manager, the flag keeps its previous value, which is false unless set
      // elsewhere.
      if (optionManager != null)
      {
        RemotingAsClientOption = optionManager.RequestOptionState("RemotingAsClient");
      } 
    }

    #endregion
  }
}
