using System;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.Foundation.Data;
using BrimerelFisher.Foundation.Utilities;

namespace BrimerelFisher.Foundation.Acquisition
{
	/// <summary>
	/// A class that extends BrimerelFisher.Foundation.ClientMessage.Sample for use by Acquisition
	/// </summary>
	[Serializable]
	public sealed class AcquisitionSample : Sample
	{
		/// <summary>
		/// New instances start as Pending; the setter below is bypassed here, so this default needs
		/// no enum check.
		/// </summary>
		private SampleStatus _status = SampleStatus.Pending;

		/// <summary>
		/// Acquisition-specific error store
		/// </summary>
		private readonly List<string> _errors = new List<string> { };

		/// <summary>
		/// Constructor
		/// </summary>
		public AcquisitionSample()
		{
		}

		/// <summary>
		/// Convenience constructor
		/// </summary>
		/// <param name="instrumentMethodFileName">instrument method file name</param>
		public AcquisitionSample( string instrumentMethodFileName ) : base( instrumentMethodFileName ) { }

		/// <summary>
		/// Convenience constructor
		/// </summary>
		/// <param name="instrumentMethodFileName">instrument method file name</param>
		/// <param name="vial">vial</param>
		/// <param name="injectionVolume">injection volume</param>
		public AcquisitionSample( string instrumentMethodFileName, string vial, double injectionVolume ) : base( instrumentMethodFileName, vial, injectionVolume ) { }

		/// <summary>
		/// Upcast constructor
		/// </summary>
		/// <param name="sample">sample</param>
		public AcquisitionSample( Sample sample )
			: base( sample, sample.Id )
		{
		}

		/// <summary>
		/// Static constructor for a new Acquisition sample from an XmlSerializationWcfString containing a <see cref="T:AcquisitionSample"/>
		/// </summary>
		/// <param name="serializedWcfDataContract">xml text</param>
		/// <returns>new <see cref="AcquisitionSample"/></returns>
		public static AcquisitionSample Create( string serializedWcfDataContract )
		{
			// Null or empty XML yields a null sample rather than an exception, so callers must
			// check the result for null.
			if ( string.IsNullOrEmpty( serializedWcfDataContract ) )
			{
				return null;
			}
			// The full raw file name is not read back; it follows from Path and RawFileName.
			DataContractAcquisitionSample dcSample = DataContractSerializationHelper.FromXml<DataContractAcquisitionSample>( serializedWcfDataContract );

			// Status is assigned through its property setter, so an undefined enum value in the
			// XML is rejected by Validation.CheckEnum.
			AcquisitionSample sample = new AcquisitionSample
			                           	{
			                           		Id = dcSample.Id,
			                           		Barcode = dcSample.Barcode,
			                           		BarcodeStatus = dcSample.BarcodeStatus,
			                           		CalibrationFileName = dcSample.CalibrationFileName,
			                           		Comment = dcSample.Comment,
			                           		DilutionFactor = dcSample.DilutionFactor,
			                           		InjectionVolume = dcSample.InjectionVolume,
			                           		InstrumentMethodFileName = dcSample.InstrumentMethodFileName,
			                           		IsShutDownMethod = dcSample.IsShutDownMethod,
			                           		IsStartUpMethod = dcSample.IsStartUpMethod,
			                           		IstdAmount = dcSample.IstdAmount,
			                           		Level = dcSample.Level,
			                           		Path = dcSample.Path,
			                           		ProcessingMethodFileName = dcSample.ProcessingMethodFileName,
			                           		RawFileName = dcSample.RawFileName,
			                           		Revision = dcSample.Revision,
			                           		SampleId = dcSample.SampleId,
			                           		SampleName = dcSample.SampleName,
			                           		SampleType = dcSample.SampleType,
			                           		SampleVolume = dcSample.SampleVolume,
			                           		SampleWeight = dcSample.SampleWeight,
			                           		Status = dcSample.Status,
			                           		Vial = dcSample.Vial,
			                           	};
			// UserText entries are copied by position, but at most 20 are taken; a list of 25
			// entries keeps indices 0 to 19 and drops the rest.
			int iText;
			for ( iText = 0; iText < dcSample.UserText.Count; iText++ )
			{
				// The cap of 20 keeps the index within the base UserText array that the indexer
				// writes into.
				if ( 20 <= iText )
				{
					break;
				}
				// Errors are never serialized, so a sample rebuilt from XML always starts with
				// HasError false.
				sample.UserText[ iText ] = dcSample.UserText[ iText ];
			}

			return sample;
		}

		/// <summary>
		/// Serializable content
		/// </summary>
		public string SerializedWcfDataContract
		{
			get
			{
				// Derived values such as RequiresRun, RequiresAcquisition and HasError are written
				// as snapshots; Create does not read them back.
				DataContractAcquisitionSample dcSample = new DataContractAcquisitionSample
				                                         	{
				                                         		Barcode = Barcode,
				                                         		BarcodeStatus = BarcodeStatus,
				                                         		CalibrationFileName = CalibrationFileName,

				                                                Comment = Comment,

				                                         		RequiresRun = RequiresRun,
				                                                RequiresInjection = RequiresInjection,
				                                                RequiresAcquisition= RequiresAcquisition,
				                                         		Status = Status,
				                                         		HasError = HasError,

				                                         		DilutionFactor = DilutionFactor,
				                                         		Id = Id,
				                                         		InjectionVolume = InjectionVolume,
				                                         		InstrumentMethodFileName = InstrumentMethodFileName,
				                                         		IsShutDownMethod = IsShutDownMethod,
				                                         		IsStartUpMethod = IsStartUpMethod,
				                                         		IstdAmount = IstdAmount,
				                                         		Level = Level,
				                                         		Path = Path,
				                                         		ProcessingMethodFileName = ProcessingMethodFileName,
				                                         		RawFileName = RawFileName,
				                                         		RawFileNameFull = RawFileNameFull,
				                                         		Revision = Revision,
				                                         		SampleId = SampleId,
				                                         		SampleName = SampleName,
				                                         		SampleType = SampleType,
				                                         		SampleVolume = SampleVolume,
				                                         		SampleWeight = SampleWeight,
				                                         		Vial = Vial,
				                                         	};
				int iText;
				// Empty or null user texts are skipped, so non-empty entries are compacted; texts
				// at indices 0 and 3 come back from Create at indices 0 and 1.
				for ( iText = 0; iText < UserText.Length; iText++ )
				{
					if ( !string.IsNullOrEmpty( UserText[ iText ] ) )
					{
						dcSample.UserText.Add( UserText[ iText ] );
					}
				}
				
				return DataContractSerializationHelper.ToXml( dcSample );
			}
		}

		/// <summary>
		/// Determine whether the sample need to be run
		/// </summary>
		/// <remarks>Consider it has StartUpMethod or ShutDownMethod.</remarks>
		public bool RequiresRun
		{
			get
			{
				// A startup or shutdown method row runs even without a raw file name, since only
				// acquisition depends on RawFileName.
				return RequiresAcquisition || IsStartUpMethod || IsShutDownMethod;
			}
		}

		/// <summary>
		/// Determine whether the sample needs an injection
		/// </summary>
		public bool RequiresInjection
		{
			get
			{
				// Always true, so RequiresAcquisition depends only on whether RawFileName is set.
				return true;
			}
		}

		/// <summary>
		/// Determine whether the sample needs data acquisition
		/// </summary>
		public bool RequiresAcquisition
		{
			get
			{
				return this.RequiresInjection && !string.IsNullOrEmpty( this.RawFileName );
			}
		}

		/// <summary>
		/// Sample execution status
		/// </summary>
		public SampleStatus Status
		{
			get
			{
				return _status;
			}
			set
			{
				// Rejects values outside the SampleStatus enum before they are stored.
				Validation.CheckEnum( value, typeof ( SampleStatus ) );
				_status = value;
			}
		}

		/// <summary>
		/// Sample error status
		/// </summary>
		public bool HasError
		{
			get
			{
				// True as soon as one error is appended; errors are never removed.
				return 0 < _errors.Count;
			}
		}

		/// <summary>
		/// Get all the errors related to the sample
		/// </summary>
		public string[] GetErrors()
		{
			// Returns a copy, so callers cannot change the stored error list through the array.
			return _errors.ToArray();
		}

		/// <summary>
		/// Append a new error
		/// </summary>
		/// <param name="errorText"></param>
		public void AppendError( string errorText )
		{
			// Null or duplicate texts are stored as given; each call adds one entry.
			_errors.Add( errorText );
		}
	}
}
