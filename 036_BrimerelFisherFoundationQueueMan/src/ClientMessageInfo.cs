using System;

namespace BrimerelFisher.Foundation.QueueManager
{
    /// <summary>
    /// Do serialization from DataContractSerializer and NetDataContractSerializer for ClientMessageInfo.
    /// ClientMessageInfo includes a messageLabel for identifer and the message of ClientMessage type.
    /// </summary>
    [Serializable]
    public class ClientMessageInfo
    {
        #region Member variables

        /// <summary>
        /// Set only by the two-argument constructor. The parameterless constructor leaves both null
        /// unless a serializer fills them.
        /// </summary>
        private string _messageLabel;
        private object _message;

        #endregion

        #region Constructor

        /// <summary>
        /// Important here! Working with NetDataContractSerializer!!!
        /// Have to add this constructor, or the exception for no matching constructor from NetDataContractSerializer will be thrown!
        /// </summary>
        public ClientMessageInfo()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="messageLabel">The identifier of this message</param>
        /// <param name="message">A ClientMessage object</param>
        public ClientMessageInfo(string messageLabel, object message)
        {
            // Nothing is validated, so a null label or message is accepted as is.
            _messageLabel = messageLabel;
            _message = message;
        }

        #endregion

        #region Public access

        /// <summary>
        /// To query the unique name of this incoming message that was provided in the constructor
        /// </summary>
        public string MessageLabel
        {
            // Read-only, with no setter, so a serializer has to restore the fields directly.
            get { return _messageLabel;  }
        }

        /// <summary>
        /// To query the message that was provided in the constructor
        /// </summary>
        public object Message
        {
            get { return _message; }
        }        

        #endregion 
    }
}
