/*
 * Describes one selectable conversion file format with its format value, display name, extension
 * filter and an attribute word, plus a combined label for display.
 */
namespace BrimerelFisher.Foundation.FConvert;

public class FConvertFileFormatInfo
{
	private ConvertFileFormat conversionFormat;

	private string conversionFormatName;

	private string extensionFilter;

	private uint directoryAttributes;

	public ConvertFileFormat ConvertFormat
	{
		get
		{
			return conversionFormat;
		}
		set
		{
			conversionFormat = value;
		}
	}

	public string ConvertFormatName
	{
		get
		{
			return conversionFormatName;
		}
		set
		{
			conversionFormatName = value;
		}
	}

	public string ConvertFilter
	{
		get
		{
			return extensionFilter;
		}
		set
		{
			extensionFilter = value;
		}
	}

	public uint ConvertAttributes
	{
		get
		{
			return directoryAttributes;
		}
		set
		{
			directoryAttributes = value;
		}
	}

	/// <summary>
	/// Joins the name and the filter around " Files ", so name "Raw" and filter "*.raw" give "Raw
	/// Files *.raw"; a null part adds nothing.
	/// </summary>
	public string DisplayValue => conversionFormatName + " Files " + extensionFilter;
}
