namespace BrimerelFisher.Foundation.AcquisitionService
{
    using System;
    using System.Collections;
    using System.Linq;

    using BrimerelFisher.Foundation.Configuration;
    using BrimerelFisher.Foundation.Devices;

    /// <summary>
    /// Contains instances of available <see cref="DeviceEx"/>'s for
    /// configuration verification.
    /// </summary>
    /// <remarks>Ownership passes to the caller of prior to any change and 
    /// needs to Dispose the control (given the caller is choosing to 
    /// modify as part of configuration verification.
    /// </remarks>
    internal class DeviceExCollection : ReadOnlyCollectionBase, IDisposable
    {
        /// <summary>
        /// Builds one DeviceEx for each DeviceInfo entry, using its name and null. The collection
        /// owns these until it is disposed.
        /// </summary>
        public DeviceExCollection(InstrumentInfo instrumentInfo)
        {
            foreach (DeviceEx device in
                instrumentInfo.DeviceInfo
                    .Select(deviceInfo => new DeviceEx(deviceInfo.Name, null))
                    .Where(device => device != null))
            {
                InnerList.Add(device);
            }
        }

        /// <summary>
        /// Called when the <see cref="DeviceExCollection"/> instance is freed,
        /// also known as a finalizer, destructor, or finalize method.  This method
        /// allows <see cref="DeviceExCollection"/> the opportunity to free the
        /// resources.
        /// </summary>
        ~DeviceExCollection()
        {
            // The finalizer passes false, so devices are disposed only by an explicit Dispose.
            this.Dispose(false);
        }

        /// <summary>
        /// Gets an item at the specified index.
        /// </summary>
        /// <param name="index">
        /// Index position of the desired item.
        /// </param>
        public DeviceEx this[int index] => (DeviceEx)this.InnerList[index];

        /// <summary>
        /// Gets the item with the specified name.
        /// </summary>
        /// <param name="deviceName">
        /// Name of the device that we are looking for.
        /// </param>
        public DeviceEx this[string deviceName] => ((IEnumerable)this.InnerList).Cast<DeviceEx>().FirstOrDefault(x => x.Name == deviceName);

        /// <summary>
        /// Compares names exactly and case-sensitively. With duplicate names it returns the first
        /// match. It returns -1 when nothing matches or the collection is empty.
        /// </summary>
        public int IndexOf(string deviceName)
        {
            for (int i = 0; i < this.InnerList.Count; i++)
            {
                DeviceEx device = (DeviceEx)this.InnerList[i];
                if (device.Name == deviceName)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Dispose of this instance.
        /// </summary>
        /// <param name="disposing">
        /// Indicates if this method was called from the dispose or finalize.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (DeviceEx device in this.InnerList)
                {
                    if (device != null)
                    {
                        // Each disposal is wrapped on its own, so one failing device is logged and
                        // the rest are still disposed.
                        try
                        {
                            device.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Acquisition.Tracing.WriteLine(Acquisition.Tracing.Severity.Warning, $"{nameof(DeviceExCollection)}.{nameof(Dispose)}()", ex.Message);
                        }
                    }
                }

                // The list is emptied after disposal, so both indexers stop returning disposed
                // devices and Count becomes 0.
                this.InnerList.Clear();
            }
        }

        /// <summary>
        /// Releases all resources used by the DeviceExCollection class.
        /// </summary>
        public void Dispose()
        {
            // Suppressing finalization stops the finalizer from running again after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
            this.Dispose(true);
        }
    }
}
