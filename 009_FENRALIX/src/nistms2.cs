using System;

namespace FENRALIX
{
/// <summary>
/// There are no explicit values here, so each request's number is its position in the list.
/// Inserting or reordering members changes the number of every request that follows.
/// </summary>
public enum MSSEARCH_TYPE
{
	NISTMS_INIT_SRCH,							// initialize search structure for next time
	NISTMS_CLOSE_SRCH,							// release storage in search structure
	NISTMS_GET_SPECTRUM_SRCH,					// get peaks, number of peaks from src
	NISTMS_GET_STRUCTURE_SRCH,					// get structure from src
	NISTMS_GET_SYNONYMS_SRCH,					// return pointer to synonyms structure
	NISTMS_NAME_SRCH,							
	NISTMS_CASNO_SRCH,							// return hit structures with search specified
	NISTMS_ID_SRCH,								// in search structure
	NISTMS_ANYPEAK_INIT_SRCH,					// initialize Any Peak search
	NISTMS_ANYPEAK_ONE_PEAK_SRCH,				// specify one Any Peak parameter
	NISTMS_ANYPEAK_GET_HITS_SRCH,				// Get results from Any Peak
	NISTMS_INC_FIRST_NAME_SRCH,					// Do first incremental NAME search
	NISTMS_INC_NEXT_NAME_SRCH,					// Do next incremental NAME search		
	NISTMS_INC_PREV_NAME_SRCH,					// Do previous incremental NAME search	
    NISTMS_INC_GET_NAME_KEY,					// Return current incremental NAME search key used
    NISTMS_MW_SRCH,								// MW search
    NISTMS_REP_SRCH,							// Replicate search
    NISTMS_FORMULA_SRCH,						// Molecular Formula search
    NISTMS_SEQ_ID_SRCH,							// Sequential Id number peptide search
	NISTMS_SCREEN_SRCH,							// User screen past search
	NISTMS_COMPARE_SPECTRA_SRCH,				// Spectra compare search
	NISTMS_BUILD_HITLIST_SRCH,					// Just build hitlist
	NISTMS_NO_PRE_SRCH,							// No preequisites search	
	NISTMS_ADD_TO_LIBRARY_SRCH,					// Add to libary method	
	NISTMS_DELETE_FROM_LIBRARY_SRCH,			// Delete from library method
	NISTMS_INDEX_LIBRARY_NAMES,					// Index library names for fast name searches
	NISTMS_CREATE_LIBRARY,						// Create a library or replace a library
	NISTMS_CL_BR_EST,							// Estimate maximum number of Br and Cl
	NISTMS_MW_EST,								// Estimates molecular weight from peak info
	NISTMS_SUBSTR_SRCH,							// do a substructure search on library
	NISTMS_MW_ESTIMATION_2,						// 2nd try mw estimation
	NISTMS_OPEN_MOLFILE,						// open molfile for writing
	NISTMS_CLOSE_MOLFILE,						// close molfile for writing
	NISTMS_SCAN_USER_STRU_SRCH,					// search user library structures using StndMolfileToAbbr
	NISTMS_STRU_SRCH,							// do a structure search on library
	NISTMS_INDEX_USER_STRU,						// index structures in user lib
	NISTMS_STRING_TO_ASCII,						// converts the string to ascii characters
	NISTMS_STRING_TO_GREEK,						// converts the string to greek characters
	NISTMS_SET_VERSION,							// Sets version for second library
	NISTMS_DECODE_MODS,							// Decodes the modifications in mods field to a readable format
	NISTMS_MAKE_MOLFILE,						// Make molfile from library catalog entry device driver
	NISTMS_ALT2AROM,							// Convert alternating double bonds to aromatic bonds
	NISTMS_MARK_LIBS,							// Mark libraries so the searches don't look in them
	NISTMS_MARK_ALL_LIBS,						// Mark all libs except library <library>
	NISTMS_INDEX_LIBRARY_EXACT_MASS,			// Index the library for exact mass searches
	NISTMS_EXACT_MASS_SRCH,						// Do an exact mass search
	NISTMS_GET_EXACT_MASS_LIMITS,				// Find lower and upper mass limits for highest abundance molecular ions
	NISTMS_EXACT_MZ_TO_INT_PEAKS,				// Find all the int masses in the library that match the input masses
	NISTMS_CASNO_SRCH2,							// CAS # search without asterisk checking
	NISTMS_NISTNO_SRCH,							// PELSALIO # search
	NISTMS_INDEX_USER_LIBRARY_RI				// Index library file for retention index information
};
/// <summary>
/// The values are set explicitly. WRITE_MSGLINE_ is 0 even though it is listed last.
/// </summary>
public enum IQ_VERB_CLI
{
		TEST_CANCEL_ = 1,
		SET_CURSOR_BUSY_ = 2,
		SET_CURSOR_NORMAL_ = 3,
		DISPLAY_PROGRESS_ = 4,
		WRITE_MSGLINE_ = 0
};
/// <summary>
/// Like MSSEARCH_TYPE, the numbers come from declaration order, starting at ANY_PEAK = 0.
/// </summary>
public enum PEAK_TYPE
{
	ANY_PEAK,								// a peak that any peak search runs into
	LOSS_PEAK,								// loss peak = relevant neutral fragment
	MAXMASS_PEAK,							// largest mass peak (not necessarily M+)
	AM2_PEAK,								// peak-minus-two mass peak
	RANK_PEAK,								// high-intensity ranked peak type search
	EXACT_MASS_PEAK							// exact mass mode
};

/// <summary>
/// Takes a raw pointer, so it can only be declared and invoked from unsafe code.
/// </summary>
internal unsafe delegate void NISTMS_callback(tagIQ* pIQ);


/*    synonyms.h */
public struct MSP_ONE_SPEC_INFO
{
	public string			SpecName;
	public int				SpecOffset;
};

/// <summary>
/// nn is the tag number and idx is an array position in syn_tag. Both are short, because neither
/// goes above 30.
/// </summary>
public struct SYNTAG
{
	public string tag;
	public string srch_tag;
	public string str_tag;
	public short nn;
	public short idx;
}

/// <summary>
/// How iqLong and iqProgress are read depends on iqVerb. The message arrives as a char array rather
/// than a string.
/// </summary>
public delegate int SearchCallBack(
	IQ_VERB_CLI   iqVerb,            			// Type of message
	Int32         iqLong,            			// A long value, depends on verb
	Int32         iqProgress,		   			// Progress data, depends on verb
	char[]     iqMsg              			// A message string
);
}
