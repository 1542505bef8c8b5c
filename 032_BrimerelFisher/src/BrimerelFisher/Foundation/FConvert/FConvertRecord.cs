/*
 * Holds the state of one file conversion as plain settable fields: source and destination names,
 * paths and formats, a status, an error text and number, and flags for remote locations and
 * command-line processing. No accessor validates or derives anything, so readers see exactly the
 * last value written, and the code that fills a record decides whether its fields agree.
 */
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.FConvert;

public class FConvertRecord
{
	private string sourceName;

	private string sourcePath;

	private string destinationName;

	private string destinationPath;

	/// <summary>
	/// The error text and errorId are independent fields, so setting one leaves the other
	/// unchanged.
	/// </summary>
	private string recordError;

	private ConversionStatus objectStatus;

	private ConvertFileFormat sourceFormat;

	private ConvertFileFormat destinationFormat;

	private bool isSourceRemote;

	private bool isDestinationRemote;

	private bool isCommandLineProcessing;

	private int reserved;

	private int errorId;

	public string RecordSourceName
	{
		get
		{
			return sourceName;
		}
		set
		{
			sourceName = value;
		}
	}

	public string RecordSourcePath
	{
		get
		{
			return sourcePath;
		}
		set
		{
			sourcePath = value;
		}
	}

	public string RecordDestinationName
	{
		get
		{
			return destinationName;
		}
		set
		{
			destinationName = value;
		}
	}

	public string RecordDestinationPath
	{
		get
		{
			return destinationPath;
		}
		set
		{
			destinationPath = value;
		}
	}

	public string RecordError
	{
		get
		{
			return recordError;
		}
		set
		{
			recordError = value;
		}
	}

	public ConversionStatus RecordStatus
	{
		get
		{
			return objectStatus;
		}
		set
		{
			objectStatus = value;
		}
	}

	public ConvertFileFormat RecordSourceFormat
	{
		get
		{
			return sourceFormat;
		}
		set
		{
			sourceFormat = value;
		}
	}

	public ConvertFileFormat RecordDestinationFormat
	{
		get
		{
			return destinationFormat;
		}
		set
		{
			destinationFormat = value;
		}
	}

	public bool CheckSourceRemote
	{
		// The U1 attributes marshal this boolean as a single byte in both directions when the
		// accessor is called across an unmanaged boundary, rather than as a wider default boolean
		// form.
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return isSourceRemote;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			isSourceRemote = value;
		}
	}

	public bool CheckDestinationRemote
	{
		// Uses the same one-byte boolean marshaling as CheckSourceRemote.
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return isDestinationRemote;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			isDestinationRemote = value;
		}
	}

	public bool CheckCommandLineParsing
	{
		// Uses the same one-byte boolean marshaling, and the property reads and writes
		// isCommandLineProcessing.
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return isCommandLineProcessing;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			isCommandLineProcessing = value;
		}
	}

	public int Reserved
	{
		get
		{
			return reserved;
		}
		set
		{
			reserved = value;
		}
	}

	public int ErrorNumber
	{
		get
		{
			return errorId;
		}
		set
		{
			errorId = value;
		}
	}
}
