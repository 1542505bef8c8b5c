/*
 * Rewrites a running sequence once its first sample has completed. Initialize stores the user
 * identity and the acquisition server, and SampleComplete later uses both: it fetches the sequence
 * and, if the finished sample is at index 0 of a sequence with more than two samples, runs two
 * insert-and-remove pairs under the stored identity. After every server edit the sequence and
 * sample list are fetched again, so each index refers to the server's current order. The other
 * callbacks do nothing.
 */
using System;
using System.Security.Principal;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.IntamsExtensions
{
  [Serializable]
  public class IntamsProcessorExtension : IExtension
  {
    /// <summary>
    /// Both are set only by Initialize; SampleComplete dereferences the server, so Initialize must
    /// run first.
    /// </summary>
    private IAcquisition m_IAcquisition;
    private WindowsIdentity m_WindowsIdentity;

    private AcquisitionSequence m_sequence;
    private AcquisitionSampleCollection m_samples;
    private string m_instrumentName;
    private Guid m_sequenceId;
    private Guid m_sampleId;

    #region IExtension Members

    private string m_RunState = "Intams Processor";

    string IExtension.RunState {
      get { return m_RunState; }
    }

    void IExtension.Initialize(WindowsIdentity user, IAcquisition server)
    {
      m_WindowsIdentity = user;
      m_IAcquisition = server;
    }

    void IExtension.SampleComplete(string instrumentName, Guid sequenceId, Guid sampleId)
    {

      m_instrumentName = instrumentName;
      m_sequenceId = sequenceId;
      m_sampleId = sampleId;
      m_sequence = m_IAcquisition.GetSequence(instrumentName, sequenceId);
      
      m_samples = m_sequence.AcquisitionSamples;

      int cnt = m_samples.Count;
      // IndexOf gives -1 when the sample is not in the collection, which fails the index 0 test
      // below.
      int rowRunning = m_samples.IndexOf(sampleId); // zero based

      // when the 1st vial finishes, do this illogical sequence changes
      //  - duplicate row-3 and insert after row-1
      //  - delete row-4       
      //  - duplicate row-3 and insert after row-2
      //  - delete row-3      
      if (rowRunning == 0 && cnt > 2) {
        // Impersonation is taken only when an identity was supplied, and the finally block reverts
        // it even if a server call throws.
        WindowsImpersonationContext impersonation = null;
        if (null != m_WindowsIdentity) {
          impersonation = m_WindowsIdentity.Impersonate();
        }
        try {

        // With rows A B C D E, the first pair gives A C' B D E and the second gives A C' B' D E;
        // cnt > 2 ensures index 3 exists at each removal.
        ReloadSequenceAndSamples("prior to any Intams Changes to Sequence");

        AcquisitionSample sample = (AcquisitionSample) m_samples[2].Clone();
        // A fresh Id keeps the copy distinct from its source, whose Id the removals rely on.
        sample.Id = Guid.NewGuid();
        sample.Comment = sample.Comment + ", this is the row that I DUPLICATED from Row 3 (index = 2) and inserted after Row 1 (index = 0)";
        m_IAcquisition.InsertSample(instrumentName, sequenceId, 1, sample);

        ReloadSequenceAndSamples("1st insertion done");

        // remove row 4, it will shift subsequent rows to be row 3
        var oldCmt = m_samples[3].Comment;
        m_samples[3].Comment = oldCmt + " - Idx 3, Row 4, this row is being DELETED";
        Guid idOf4thSample = m_samples[3].Id;
        m_IAcquisition.RemoveSample(instrumentName, sequenceId, idOf4thSample);
        ReloadSequenceAndSamples("Row# 4 (index 3) removed");

        // now Insert the last row, the top 2 rows are prior valid rows 1, 2
        sample = (AcquisitionSample)m_samples[2].Clone();
        sample.Id = Guid.NewGuid();
        sample.Comment = sample.Comment +
          ", MODIFIED, cloned Row# 3 (index = 2) from collection, inserting after Row# 2, original Row was: " + sample.Comment;
        m_IAcquisition.InsertSample(instrumentName, sequenceId, 2, sample);
        ReloadSequenceAndSamples("Inserted modified sample after Row# 2");


        // remove the former Row 3, now shifted to index 3
        oldCmt = m_samples[3].Comment;
        m_samples[3].Comment = oldCmt + " - Idx 3, Row 4, this row is being DELETED";
        var sampleToDeleteFromSeqAt3 = m_samples[3];
        m_IAcquisition.RemoveSample(instrumentName, sequenceId, sampleToDeleteFromSeqAt3.Id);        
        ReloadSequenceAndSamples("Row# 3 DELETED");
        } finally {
          if (null != impersonation) {
            impersonation.Undo();
            impersonation.Dispose();
          }
        }
      }//if        
    }//func

    /// <summary>
    /// Called after each server edit because inserts and removals shift the indices the next step
    /// reads.
    /// </summary>
    private void ReloadSequenceAndSamples(string msg) {
      m_sequence = m_IAcquisition.GetSequence(m_instrumentName, m_sequenceId);      
      m_samples = m_sequence.AcquisitionSamples;
    }

    void IExtension.DataFileCreate(string instrumentName, Guid sequenceId, Guid sampleId) {
    }
    
    void IExtension.SampleStart(string instrumentName, Guid sequenceId, Guid sampleId){}

    void IExtension.SequenceComplete(string instrumentName, Guid sequenceId) {}

    void IExtension.SequenceQueued(string instrumentName, Guid sequenceId) {}

    void IExtension.SequenceStart(string instrumentName, Guid sequenceId) {}
    #endregion
  }
}
