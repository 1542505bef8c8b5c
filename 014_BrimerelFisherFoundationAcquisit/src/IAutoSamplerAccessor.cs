namespace BrimerelFisher.Foundation.Acquisition
{
    using System.ServiceModel;

    /// <summary>
    /// Autosampler accessor
    /// </summary>
    [ServiceContract]
    public interface IAutoSamplerAccessor
    {
        /// <summary>
        /// Operation to verify if an autosampler has been instantiated.
        /// </summary>
        /// <returns>true if an autosampler exists; false if none exist.</returns>
        /// <exception cref="AutoSamplerFault">AutoSamplerFault</exception>
        [OperationContract]
        [FaultContract(typeof(AutoSamplerFault))]
        bool HasAutoSampler();

        /// <summary>
        /// Operation to retrieve the autosampler device name as in the Instrument Configuration
        /// </summary>
        /// <returns>Autosampler device name.</returns>
        /// <exception cref="AutoSamplerFault">AutoSamplerFault</exception>
        [OperationContract]
        [FaultContract(typeof(AutoSamplerFault))]
        string GetAutoSamplerDeviceName();

        /// <summary>
        /// Operation to verify if the autosampler has tray dialog or not.
        /// </summary>
        /// <returns>true if a tray dialog exists; false if none exists.</returns>
        /// <exception cref="AutoSamplerFault">AutoSamplerFault</exception>
        [OperationContract]
        [FaultContract(typeof(AutoSamplerFault))]
        bool HasTrayDialog();

        /// <summary>
        /// Operation to retrieve the name of the autosampler default tray.
        /// </summary>
        /// <returns>Autosampler default tray name.</returns>
        /// <exception cref="AutoSamplerFault">AutoSamplerFault</exception>
        [OperationContract]
        [FaultContract(typeof(AutoSamplerFault))]
        string GetAutoSamplerDefaultTrayName();

        /// <summary>
        /// Operation to retrieve the autosampler default injection volume.
        /// </summary>
        /// <returns>double: Autosampler default injection volume.</returns>
        /// <exception cref="AutoSamplerFault">AutoSamplerFault</exception>
        [OperationContract]
        [FaultContract(typeof(AutoSamplerFault))]
        double GetInjectionVolumeDefault();

        /// <summary>
        /// Operation to retrieve the name of the next autosampler vial.
        /// </summary>
        /// <param name="currentVial">strong: Current vial name.</param>
        /// <param name="trayName">strong: Current tray name.</param>
        /// <returns>strong: The next vial name in series</returns>
        /// <exception cref="AutoSamplerFault">AutoSamplerFault</exception>
        [OperationContract]
        [FaultContract(typeof(AutoSamplerFault))]
        string GetNextAutoSamplerVial(string currentVial, string trayName);

        /// <summary>
        /// Operation to retrieve the autosampler injection volume limits.
        /// </summary>
        /// <returns>double, double: Minimum and maximum autosampler injection volume limits</returns>
        /// <exception cref="AutoSamplerFault">AutoSamplerFault</exception>
        [OperationContract]
        [FaultContract(typeof(AutoSamplerFault))]
        Limits GetInjectionVolumeLimits();

        /// <summary>
        /// Operation to verify if a vial name is valid.
        /// </summary>
        /// <param name="vial">strog: Vialname to be validated.</param>
        /// <param name="trayName">strong: Tray name.</param>
        /// <param name="isInAcquisition">bool: true-in acquisition; false-not in acquisition</param>
        /// <returns>strong: The vial name</returns>
        /// <exception cref="AutoSamplerFault">AutoSamplerFault</exception>
        [OperationContract]
        [FaultContract(typeof(AutoSamplerFault))]
        ValidationResult ValidateVial(string vial, string trayName, bool isInAcquisition);

        /// <summary>
        /// Operation to verify if an injection volume is valid against the autosampler injection volume limits.
        /// </summary>
        /// <param name="injectionVolume">double: Injection volume to be verfied.</param>
        /// <param name="instrumentMethodFileName">string: Instrument method file name.</param>
        /// <returns>string: Validated injection volume may be correcte or empty string, engine pass in empterstring to
        /// adjust the InjectVolume inside the with the default volume value.</returns>
        /// <exception cref="AutoSamplerFault">AutoSamplerFault</exception>
        [OperationContract]
        [FaultContract(typeof(AutoSamplerFault))]
        string ValidateInjectionVolume(double injectionVolume, string instrumentMethodFileName);

        /// <summary>
        /// Operation to retrieve the names of the autosampler trays.
        /// </summary>
        /// <returns>Collection of strings: A collection containing the autosampler tray names.</returns>
        /// <exception cref="AutoSamplerFault">AutoSamplerFault</exception>
        [OperationContract]
        [FaultContract(typeof(AutoSamplerFault))]
        string[] GetAutoSamplerTrayNames();

        /// <summary>
        /// Operation to verify the autosampler service is still active.
        /// </summary>
        /// <returns>bool: returns true if still connected</returns>
        /// <exception cref="AutoSamplerFault">AutoSamplerFault</exception>
        [OperationContract]
        [FaultContract(typeof(AutoSamplerFault))]
        bool IsStillAlive();

    }   // End of IAutoSamplerAccessor

}
