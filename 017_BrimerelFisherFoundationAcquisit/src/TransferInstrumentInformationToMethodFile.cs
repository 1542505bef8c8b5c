/*
 * Writes a sample's external instrument method information into a method file, and builds device
 * name and description lists that include those entries. The file path is fixed at construction.
 * StoreToMethod writes one section per information entry through an instrument method writer and
 * then saves the file. GetDeviceNameAndDescriptions merges the registered names and descriptions
 * with the names of the same entries.
 */
using System;
using System.IO;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Foundation.Data;

namespace BrimerelFisher.Foundation.AcquisitionUtilities
{
    public class TransferInstrumentInformationToMethodFile
    {
        /// <summary>
        /// Target method file path; it is set once in the constructor and used by every
        /// StoreToMethod call.
        /// </summary>
        private readonly string _filePath;

        /// <summary>
        /// A null or empty path is rejected with ArgumentNullException, whose text is looked up
        /// from the assembly's resources.
        /// </summary>
        public TransferInstrumentInformationToMethodFile(string methodFile)
        {
            //
            // Validate the input.
            //
            if (string.IsNullOrEmpty(methodFile))
            {
                System.Resources.ResourceManager resManager =
                    new System.Resources.ResourceManager(
                        "BrimerelFisher.Foundation.AcquisitionUtilities.Properties.Resources",
                        System.Reflection.Assembly.GetExecutingAssembly());
                throw new System.ArgumentNullException(
                    resManager.GetString("TransferInstrumentInformationToMethodFileCtorBadParemeter"),
                    resManager.GetString("TransferInstrumentInformationToMethodFileCtor"));
            }

            _filePath = methodFile;
        }

        /// <summary>
        /// This will store the things like comments, external method information to the method file.
        /// </summary>
        /// <param name="sample">An AcquisitionSample.</param>
        /// <returns>True if no errors are encountered or false otherwise.</returns>
        public bool StoreToMethod(Sample sample)
        {
            //
            // ensure all inputs are non-null.
            //
            if (null == sample)
            {
                System.Resources.ResourceManager resManager =
                    new System.Resources.ResourceManager(
                        "BrimerelFisher.Foundation.AcquisitionUtilities.Properties.Resources",
                        System.Reflection.Assembly.GetExecutingAssembly());
                throw new System.ArgumentNullException(
                    resManager.GetString("TransferInstrumentInformationToMethodFileStoreToMethodBadParemeter"),
                    resManager.GetString("TransferInstrumentInformationToMethodFileStoreToMethod"));
            }

            // apiReturnValue tracks writer creation, saving and exceptions, while returnValue
            // tracks per-section write errors; both must stay true for the call to report success.
            var apiReturnValue = true;
            var returnValue = true;

            var infoArray = sample.GetExternalInstrumentMethodInformationArray();
            // With no entries the writer is never created, and the method returns true without
            // touching the file.
            if (0 < infoArray.Length)
            {
                try
                {
                    var instMethWriter = InstrumentMethodWriterFactory.CreateInstrumentMethodWriter(_filePath);
                    // A writer that reports an error when created ends the call with false before
                    // any section is written.
                    if (instMethWriter.HasError)
                    {
                        return false;
                    }

                    // Each entry's binary data is written into a fresh stream and stored as a
                    // section with its Text and Name. A non-empty error string marks failure, but
                    // later sections are still written.
                    foreach (var externalMethodInfo in infoArray)
                    {
                        using (var buffer = new MemoryStream())
                        {
                            externalMethodInfo.GetBinaryData(buffer);
                            var err = instMethWriter.WriteSection(buffer.ToArray(), externalMethodInfo.Text, externalMethodInfo.Name);
                            if (!String.IsNullOrEmpty(err))
                            {
                                returnValue = false;
                            }
                        }
                    }

                    // Save runs even after section errors, so sections that were written without
                    // error are still saved.
                    apiReturnValue = instMethWriter.Save();
                }
                catch (Exception)
                {
                    apiReturnValue = false;
                }
            }

            // For example, two sections where one returns an error and Save succeeds give false.
            // Clean sections with a failed Save also give false.
            return apiReturnValue ? returnValue : false;
        }

        /// <summary>
        /// Reads the entries from the sample on each call, so the output reflects the sample's
        /// current external method information. Registered names and descriptions are copied in
        /// their original order.
        /// </summary>
        public void GetDeviceNameAndDescriptions(
            string[] registeredNames,
            string[] registeredDescriptions,
            Sample sample,
            bool okToAddExtraNames,
            out string[] names,
            out string[] descriptions)
        {
            if (null == sample || null == registeredNames || null == registeredDescriptions)
            {
                System.Resources.ResourceManager resManager =
                    new System.Resources.ResourceManager(
                        "BrimerelFisher.Foundation.AcquisitionUtilities.Properties.Resources",
                        System.Reflection.Assembly.GetExecutingAssembly());
                throw new System.ArgumentNullException(
                    resManager.GetString("TransferInstrumentInformationToMethodGetDeviceNameAndDescriptionsBadParameter"),
                    resManager.GetString("TransferInstrumentInformationToMethodGetDeviceNameAndDescriptions"));
            }

            var infoArray = sample.GetExternalInstrumentMethodInformationArray();
            var numDesc = registeredDescriptions.Length;
            var numNames = registeredNames.Length;
            // For example, 3 registered names, 2 descriptions and 2 entries with okToAddExtraNames
            // true give names of length 5 and descriptions of length 4. With it false, both
            // outputs are plain copies of the inputs.
            var numExtraNames = okToAddExtraNames ? infoArray.Length : 0;

            names = new string[numExtraNames + numNames];
            descriptions = new string[numExtraNames + numDesc];

            for (var i = 0; i < numNames; i++)
            {
                names[i] = registeredNames[i];
            }

            if (okToAddExtraNames)
            {
                for (var i = 0; i < numExtraNames; i++)
                {
                    // Extra names are appended after the registered ones, in entry order.
                    names[i + numNames] = infoArray[i].Name;
                }
            }

            for (var i = 0; i < numDesc; i++)
            {
                descriptions[i] = registeredDescriptions[i];
            }

            if (okToAddExtraNames)
            {
                for (var i = 0; i < numExtraNames; i++)
                {
                    // Extra descriptions take each entry's Name and are appended after the
                    // registered descriptions, in the same entry order.
                    descriptions[i + numDesc] = infoArray[i].Name;
                }
            }
        }
    }
}
