/*
 * Receives callback messages for device user-control requests and turns each one into a static
 * event that subscribers handle. Every operation first checks its payload, then reads the request
 * id from ResponseContext.Current and raises either a success event or an error event, depending
 * on whether an ExceptionDetail came with the message. The download operation also writes each
 * received assembly into DefaultDeviceUserControlClientStorage before it reports. Because the
 * events are static, every subscriber sees every response and must match on the request id.
 */
using System;
using System.Linq;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Collections.Generic;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// With a single instance context, one service object handles every incoming call, so all
    /// operations share the same inherited storage path.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class  DeviceUserControlResponseService : NetMsmqBindingHelper, IDeviceUserControlResponse
    {
        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// when nothing has subscribed.
        /// </summary>
        public static event EventHandlerTemplate<string, UserControlAssemblySignature[]> ServerUserControlSignaturListSent = (userControlIdentifier, userControlAssemblySignatures) => { };
        public static event EventHandlerTemplate<string> SendServerUserControlSignaturListError = (userControlIdentifier) => { };
        public static event EventHandlerTemplate<string, string[]> DownloadDeviceUserControlsCompleted = (requestId, identifiers) => { };
        public static event EventHandlerTemplate<string> DownloadDeviceUserControlsError = (requestId) => { };
        public static event EventHandlerTemplate<string, string[]> UserControlAssembliesValidationCompleted = (requestId, identifiers) => { };
        public static event EventHandlerTemplate<string> UserControlAssembliesValidationError = (requestId) => { };
        public static event EventHandlerTemplate<string, string, string> ResponseRaised = (requestId, userControlIdentifier, eventMessage) => { };
        public static event EventHandlerTemplate<string> ResponseError = (requestId) => { };
        public static event EventHandlerTemplate<string, string> EventRaised = (userControlIdentifier, eventMessage) => { };
        public static event EventHandlerTemplate<string, string> RegistrationConfirmed = (requestId, clientId) => { };
        public static event EventHandlerTemplate<string> RegistrationError = (requestId) => { };
        public static event EventHandlerTemplate<string, string> UnregistrationConfirmed = (requestId, clientId) => { };
        public static event EventHandlerTemplate<string> UnregistrationError = (requestId) => { };

        /// <summary>
        /// Operations do not require a transaction scope, so the file writes in the download
        /// handler do not run inside a transaction.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void OnEvent(string userControlIdentifier, string eventMessage, ExceptionDetail error)
        {   
            // A message missing either its text or its identifier is dropped without any event.
            if (string.IsNullOrEmpty(eventMessage) || string.IsNullOrEmpty(userControlIdentifier))
            {
                return;
            }

            // This operation has no error event, so a message that carries an error is ignored.
            if (error== null)
            {
                EventRaised(userControlIdentifier, eventMessage);
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public void OnDownloadDeviceUserControls(UserControlAssembly[] userControlAssemblies, ExceptionDetail error)
        {
            // An empty or null list raises the error event only when an error came with it;
            // otherwise no event is raised.
            if (userControlAssemblies == null || userControlAssemblies.Length == 0)
            {
                if (error != null)
                {
                    DownloadDeviceUserControlsError(ResponseContext.Current.RequestId);
                }
                return;
            }

            List<string> downloadedUserControlIdentifiers = new List<string>();

            foreach (var item in userControlAssemblies)
            {
                // Path.GetFileName keeps only the last path segment, so a name such as "sub\a.dll"
                // becomes "a.dll", does not match, and is skipped. Files are therefore written
                // only directly inside the storage folder, and skipped items are not reported.
                if (Path.GetFileName(item.AssemblyName) != item.AssemblyName)
                {
                    continue;
                }

                // If the old file cannot be deleted, for example because it is in use, the new
                // bytes are not written. Its identifier is still added to the list below.
                var deleteFileError = false;

                if (File.Exists(Path.Combine(DefaultDeviceUserControlClientStorage, item.AssemblyName)))
                {
                    try
                    {
                        File.Delete(Path.Combine(DefaultDeviceUserControlClientStorage, item.AssemblyName));
                    }
                    catch (Exception)
                    {
                        deleteFileError = true;
                    }
                }

                if (!deleteFileError)
                {
                    FileSerializer.ToFile(Path.Combine(DefaultDeviceUserControlClientStorage, item.AssemblyName), item.Stream);
                    // The creation time is set only after the file has been written, so the copy
                    // on disk carries the server's date rather than the time of the download.
                    File.SetCreationTime(Path.Combine(DefaultDeviceUserControlClientStorage, item.AssemblyName), item.CreationDate);
                }

                downloadedUserControlIdentifiers.Add(item.Identifier);
            }

            // Files are written whether or not an error came with the message. The error only
            // decides which event is raised afterwards.
            var requestId = ResponseContext.Current.RequestId;

            if (error == null)
            {
                DownloadDeviceUserControlsCompleted(requestId, downloadedUserControlIdentifiers.ToArray());
            }
            else
            {
                DownloadDeviceUserControlsError(requestId);
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public void OnUserControlAssembliesValidated(string[] userControlIdentifiers, ExceptionDetail error)
        {
            // An empty or null list ends the call with no event, even when an error is present.
            if (userControlIdentifiers == null || userControlIdentifiers.Length == 0)
            {
                return;
            }

            var requestId = ResponseContext.Current.RequestId;

            if (error == null)
            {
                UserControlAssembliesValidationCompleted(requestId, userControlIdentifiers);
            }
            else
            {
                UserControlAssembliesValidationError(requestId);
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public void OnResponseReceived(string userControlIdentifier, string eventMessage, ExceptionDetail error)
        {
            // Only the message is checked; the user-control identifier may be null or empty and is
            // passed on as it is.
            if (string.IsNullOrEmpty(eventMessage))
            {
                return;
            }

            var requestId = ResponseContext.Current.RequestId;

            if (error == null)
            {
                ResponseRaised(requestId, userControlIdentifier, eventMessage);
            }
            else
            {
                ResponseError(requestId);
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public void OnSendServerUserControlSignaturList(UserControlAssemblySignature[] userControlAssemblySignatures, ExceptionDetail error)
        {
            if (userControlAssemblySignatures == null || userControlAssemblySignatures.Length == 0)
            {
                return;
            }

            var requestId = ResponseContext.Current.RequestId;

            if (error == null)
            {
                // The request id is passed as the event's first argument.
                ServerUserControlSignaturListSent(requestId, userControlAssemblySignatures);
            }
            else
            {
                SendServerUserControlSignaturListError(requestId);
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public void OnRegisetered(string clientId, ExceptionDetail error)
        {
            // As with downloads, a missing client id reports an error only when an error came with
            // the message; otherwise the call ends silently.
            if (string.IsNullOrEmpty(clientId))
            {
                if (error != null)
                {
                    RegistrationError(ResponseContext.Current.RequestId);
                }
                return;
            }

            var requestId = ResponseContext.Current.RequestId;

            if (error == null)
            {
                RegistrationConfirmed(requestId, clientId);
            }
            else
            {
                RegistrationError(requestId);
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public void OnUnregisetered(string clientId, ExceptionDetail error)
        {
            // Unlike registration, a missing client id never raises UnregistrationError, even when
            // an error came with the message.
            if (string.IsNullOrEmpty(clientId))
            {
                return;
            }

            var requestId = ResponseContext.Current.RequestId;

            if (error == null)
            {
                UnregistrationConfirmed(requestId, clientId);
            }
            else
            {
                UnregistrationError(requestId);
            }
        }
    }
}
