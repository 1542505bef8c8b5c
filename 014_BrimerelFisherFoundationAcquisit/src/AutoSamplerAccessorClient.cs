using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Timers;

// ReSharper disable CheckNamespace
namespace BrimerelFisher.Foundation.Acquisition
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Client .NET (or WPF/Silverlight) to load a named pipe channel factory
    /// to the AM auto sampler accessor.
    /// Used by interfaces to communicate to the AM auto sampler accessor.
    /// </summary>
    public class AutoSamplerAccessorClient 
    {
        /// <summary>
        /// Constructor for the AutoSamplerAccessorClient.
        /// </summary>
        public AutoSamplerAccessorClient()
        {
            Proxy = new AutoSamplerAccessorClientBase();
        }

        /// <summary>
        /// Gets the proxy.
        /// </summary>
        internal AutoSamplerAccessorClientBase Proxy { get; private set; }

        /// <summary>
        /// Returns true if the instrument has an autosampler.
        /// </summary>
        /// <returns></returns>
        public bool HasAutoSampler()
        {
            return Proxy.HasAutoSampler();
        }

        /// <summary>
        /// Returns the autosampler device name.
        /// </summary>
        /// <returns></returns>
        public string GetAutoSamplerDeviceName()
        {
            return Proxy.GetAutoSamplerDeviceName();
        }

        /// <summary>
        /// Returns true if the autosampler has a tray dialog.
        /// </summary>
        /// <returns></returns>
        public bool HasTrayDialog()
        {
            return Proxy.HasTrayDialog();
        }

        /// <summary>
        /// Returns the autosampler tray names.
        /// </summary>
        /// <returns></returns>
        public string[] GetAutoSamplerTrayNames()
        {
            return Proxy.GetAutoSamplerTrayNames();
        }

        /// <summary>
        /// Gets the injection volume limits.
        /// </summary>
        /// <returns></returns>
        public Limits GetInjectionVolumeLimits()
        {
            return Proxy.GetInjectionVolumeLimits();
        }

        /// <summary>
        /// Gets the default tray name.
        /// </summary>
        /// <returns></returns>
        public string GetAutoSamplerDefaultTrayName()
        {
            return Proxy.GetAutoSamplerDefaultTrayName();
        }

        /// <summary>
        /// Gets the injection volume default.
        /// </summary>
        /// <returns></returns>
        public double GetInjectionVolumeDefault()
        {
            return Proxy.GetInjectionVolumeDefault();
        }

        /// <summary>
        /// Gets the next vial.
        /// </summary>
        /// <param name="currentVial">The current vial.</param>
        /// <param name="trayName">Name of the tray.</param>
        /// <returns></returns>
        public string GetNextAutoSamplerVial(string currentVial, string trayName)
        {
            return Proxy.GetNextAutoSamplerVial(currentVial, trayName);
        }

        /// <summary>
        /// Validates vial xx
        /// </summary>
        /// <param name="vial">The vial.</param>
        /// <param name="trayName">Name of the tray.</param>
        /// <param name="isInAcquisition">If you are in acquisition mode.</param>
        /// <returns></returns>
        public ValidationResult ValidateVial(string vial, string trayName, bool isInAcquisition)
        {
            return Proxy.ValidateVial(vial, trayName, isInAcquisition);
        }

        /// <summary>
        /// Validates the injection volume.
        /// </summary>
        /// <param name="injectionVolume">The injection volume.</param>
        /// <param name="instrumentMethodFileName">Name of the instrument method file.</param>
        /// <returns></returns>
        public string ValidateInjectionVolume(double injectionVolume, string instrumentMethodFileName)
        {
            return Proxy.ValidateInjectionVolume(injectionVolume, instrumentMethodFileName);
        }

        /// <summary>
        /// Closes the channel.
        /// </summary>
        public void Close()
        {
            Proxy.Close();
        }
    }

    internal class AutoSamplerAccessorClientBase : ClientBase<IAutoSamplerAccessor>,IAutoSamplerAccessor
    {
        /// <summary>
        /// 300000 ms is the 5-minute period of the watchdog ping.
        /// </summary>
        private const int WATCHDOGTIMER = 300000;  // 5 minutes holding over

        private bool _isProcessingTick;
        
        private static string Uri
        {
            get
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}/{1}", 
                    AutoSamplerAccesor.Uri, AutoSamplerAccesor.PipeName
                    );
            }
        }
  
        private readonly Timer _watchDog = new Timer(WATCHDOGTIMER);
        
        /// <summary>
        /// The channel uses the shared named-pipe binding with its 30-minute timeouts and maxed
        /// quotas.
        /// </summary>
        public AutoSamplerAccessorClientBase() :
            base(NetNamedPipeBindingHelper.DefaultBinding, new EndpointAddress(new System.Uri(Uri)))
        {
            // The watchdog starts before the first ping, so periodic pings run even if this first
            // call fails. An exception from IsStillAlive here escapes the constructor.
            InitializeTimer();
            IsStillAlive();
        }

        /// <summary>
        /// Returns true if the instrument has an autosampler.
        /// </summary>
        /// <returns></returns>
        public bool HasAutoSampler()
        {
            return Channel.HasAutoSampler();
        }

        /// <summary>
        /// Returns the autosampler device name.
        /// </summary>
        /// <returns></returns>
        public string GetAutoSamplerDeviceName()
        {
            return Channel.GetAutoSamplerDeviceName();
        }

        /// <summary>
        /// Returns true if the autosampler has a tray dialog.
        /// </summary>
        /// <returns></returns>
        public bool HasTrayDialog()
        {
            return Channel.HasTrayDialog();
        }

        /// <summary>
        /// Returns the autosampler tray names.
        /// </summary>
        /// <returns></returns>
        public string[] GetAutoSamplerTrayNames()
        {
            return Channel.GetAutoSamplerTrayNames();
        }

        /// <summary>
        /// Gets the injection volume limits.
        /// </summary>
        /// <returns></returns>
        public Limits GetInjectionVolumeLimits()
        {
            return Channel.GetInjectionVolumeLimits();
        }

        /// <summary>
        /// Gets the default tray name.
        /// </summary>
        /// <returns></returns>
        public string GetAutoSamplerDefaultTrayName()
        {
            return Channel.GetAutoSamplerDefaultTrayName();
        }

        /// <summary>
        /// Gets the injection volume default.
        /// </summary>
        /// <returns></returns>
        public double GetInjectionVolumeDefault()
        {
            return Channel.GetInjectionVolumeDefault();
        }

        /// <summary>
        /// Gets the next vial.
        /// </summary>
        /// <param name="currentVial">The current vial.</param>
        /// <param name="trayName">Name of the tray.</param>
        /// <returns></returns>
        public string GetNextAutoSamplerVial(string currentVial, string trayName)
        {
            return Channel.GetNextAutoSamplerVial(currentVial, trayName);
        }

        /// <summary>
        /// Validates vial xx
        /// </summary>
        /// <param name="vial">The vial.</param>
        /// <param name="trayName">Name of the tray.</param>
        /// <param name="isInAcquisition">If you are in acquisition mode.</param>
        /// <returns></returns>
        public ValidationResult ValidateVial(string vial, string trayName, bool isInAcquisition)
        {
            return Channel.ValidateVial(vial, trayName, isInAcquisition);
        }

        /// <summary>
        /// Validates the injection volume.
        /// </summary>
        /// <param name="injectionVolume">The injection volume.</param>
        /// <param name="instrumentMethodFileName">Name of the instrument method file.</param>
        /// <returns></returns>
        public string ValidateInjectionVolume(double injectionVolume, string instrumentMethodFileName)
        {
            return Channel.ValidateInjectionVolume(injectionVolume, instrumentMethodFileName);
        }

        /// <summary>
        /// Gets a value indicating whether callback channel is still alive.
        /// </summary>
        /// <returns>
        /// When the communications make an impact with the operation, this method will be called and __the answer must be true if connection must be keept alive.__
        /// It is wortwhile to mention that this is a non blocking call, it will return inmediately as it is called in an asynchronous operation.
        /// </returns>
        public bool IsStillAlive()
        {
            // using name pipe so machine name and domain is default
            return Channel.IsStillAlive();
        }

        /// <summary>
        /// Initializes the timer.
        /// </summary>
        private void InitializeTimer()
        {
            // Elapsed fires on a thread pool thread, not on the constructing thread.
            _watchDog.Elapsed += ProcessSessionTick;
            ((ICommunicationObject)this).Closed += (sender, args) => _watchDog.Dispose();
            _watchDog.Enabled = true;
        }

        /// <summary>
        /// Processes Tick for session host process
        /// </summary>
        private void ProcessSessionTick(object sender, System.EventArgs e)
        {
            // Ticks can overlap if a ping takes longer than the interval. This flag is not
            // synchronized, so two ticks that start together can both pass the check.
            if (_isProcessingTick) { return; } //tick is reentrant so if we are already processing a tick, this one can be ignored
            _isProcessingTick = true;

            // The flag is reset even when the ping throws, so later ticks still ping.
            try
            {
                IsStillAlive();
            }
            finally
            {
                _isProcessingTick = false; //remember to reset
            }
        }

    }
}
