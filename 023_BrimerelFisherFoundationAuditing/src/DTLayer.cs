using System;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;
using System.Data;
using BrimerelFisher.Foundation.Auditing.SimpleRemoteDataObjects;
 
namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
	/// <summary>
	/// A temporary space for marshalling 
	/// strings from unmanaged blocks
	/// </summary>
	public class TempSpace
	{
		//Temporary storage up to 256 bytes
		private Byte[] m_TempSpace=new Byte[256];
		private int m_dwBuffSizeInBytes;
		private int m_dwUsed;
		private Byte[] m_pszFilename;
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public TempSpace()
		{
			m_dwBuffSizeInBytes = m_TempSpace.Length;
			m_pszFilename = m_TempSpace;
		}
		/// <summary>
		/// Space used
		/// </summary>
		/// <returns></returns>
		public int SpaceUsed() {
			return m_dwUsed;
		}
		/// <summary>
		/// Copy a string into the buffer, terminating it (null)
		/// and return the string copied
		/// </summary>
		/// <param name="parameterSource">the string</param>
		/// <param name="dwInLen">length of block to copy</param>
		/// <returns></returns>
		public string MemoryCopyNullToTerminate(ref Byte[] parameterSource,int dwInLen)
		{
			bool bOutOfSpace=false;
			string szCopied = string.Empty;
			
			// The two extra bytes hold a two-byte zero terminator; checked makes an int overflow
			// throw OverflowException instead of wrapping to a small size.
			int dwSize = checked(dwInLen+2);

			// Once grown, the buffer stays at the larger size for later calls; it never shrinks
			// back to the 256-byte array.
			if (dwSize > m_dwBuffSizeInBytes) {
					// Example: dwInLen 300 gives dwSize 302 and a new buffer of 318 bytes.
					m_dwBuffSizeInBytes = dwSize+16;
					m_pszFilename = new Byte[m_dwBuffSizeInBytes];
		
					if (m_pszFilename == null) {
						m_dwBuffSizeInBytes = m_TempSpace.Length;
						m_pszFilename = m_TempSpace;
						bOutOfSpace = true;
					}
				}
				
			if (!bOutOfSpace) {
				// Records the length of the last copy only; it is not cumulative.
				m_dwUsed = dwInLen;	
				// Throws if parameterSource holds fewer than dwInLen bytes; a negative dwInLen
				// throws as well.
				Array.Copy(parameterSource,m_pszFilename,dwInLen);
				m_pszFilename[dwInLen] = 0;
				m_pszFilename[dwInLen+1] = 0;
				System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
				// The whole buffer is decoded, including bytes left over from earlier, longer
				// copies, so the result must be cut back to dwInLen characters.
				szCopied = enc.GetString(m_pszFilename);
				// ASCII decoding yields one character per byte, so removing from dwInLen drops the
				// terminator and any stale tail.
				szCopied = szCopied.Remove(dwInLen);
			}	
			return szCopied;
		}
	}




	/// <summary>
	/// The implementation class for the remote object
	/// </summary>
	public class ImplementationClass : MarshalByRefObject, ISharedInterface
	{
		#region public members


		/// <summary>
		/// takes the task object and passes it onto the relevant service
		/// </summary>
		/// <param name="record">Custom object that contains transaction info</param>
		/// <returns>string indicating objects state or exceptions message</returns>
		public string DataToTaskQueue(CFRRecordTask record) {
            BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.CFRRecordTask task = record;
            var instance = ServiceManagerClass.GetInstance;
            instance.AddToTaskQueue(task);
            return "DTComplete";
        }
    
        /// <summary>
        /// Asks the service to create a token for the given client
        /// </summary>
        /// <param name="instanceName">Client instance name</param>
        /// <param name="processID">Client process id</param>
        /// <returns>The result reported by the service</returns>
        public bool CreateClientToken(string instanceName,long processID) {
            var inst = ServiceManagerClass.GetInstance;
            return inst.CreateClientToken(ref instanceName, processID);
        }
        /// <summary>
        /// Takes the commit change object and passes to the relevant service
        /// </summary>
        /// <param name="changes">Custom Object</param>
        /// <returns>A string indicating object state</returns>
        public string DataToCommitQueue(CommitChange changes) {
            CommitChange chg = changes;
            var instance = ServiceManagerClass.GetInstance;
            instance.CommitChangeQueue.Enqueue(chg);
            // The change is enqueued before it is acted on, so it is already in the queue when the
            // commit, abort or token removal runs.
            DataCheck(ref chg, instance);
            return "DTComplete";
        }
        private static void DataCheck(ref CommitChange change, ServiceManagerClass obj) {
            // A committed change flagged for token removal only removes the client token and skips
            // commit processing.
            if (change.IsCommitted() && change.IsExecuteRemoveTokenOnly()) {
                obj.RemoveClientToken();
                return;
            }
            if (change.IsCommitted()) {
                obj.ProcessCommitTask(ref change);
                return;
            }

            // Anything not committed is aborted.
            obj.AbortUncommittedTask(ref change);
        }

        /// <summary>
        /// Takes the locked records linklist and passes to the fr interface service
        /// </summary>
        /// <param name="instances">Records Object</param>
        /// <returns>A string indicating the state of the object</returns>
        public string DataToInterfaceQueue(Records instances) {
            var instance = ServiceManagerClass.GetInstance;
            instance.AddValueToArrayInterfaces(instances);
            return "DTComplete";
        }
        
    
        /// <summary>
        /// Passes the data set and table type to the service
        /// to write the uncommitted records
        /// </summary>
        /// <returns></returns>
        public string WriteUncommittedRecords(ref System.Data.DataSet data, Enums.DBServiceTableType type) {
            var instance = ServiceManagerClass.GetInstance;
            instance.WriteUncommittedRecordsEx(ref data, type);
            return "DTComplete";
        }

        #endregion
	}
}
