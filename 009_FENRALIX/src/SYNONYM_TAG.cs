/*
 * Maps synonym tags of the form "$:nn" to field names and back, using one static table of 31
 * entries that the static constructor builds. The table is sorted alphabetically by its lowercase
 * search key, so a name can be found by binary search. The tag number nn selects an entry through
 * the idx column, which holds the table position of the entry whose number is nn. get_syntag_nn
 * reads the number out of a tag string, and the other static methods use syn_tag to convert among
 * tag numbers, table positions and display names.
 */
using System;
using System.Collections;

namespace FENRALIX
{
	public partial class SYNONYM_TAG
	{
		//	SYNONYM_TAG   - nn = Normalized Name No. 
		//	        Normalized '$:nn' - same format as library.
		public enum SYNTAG_POS : int
		{ 
			/// <summary>
			/// Each value is the position of that field's entry in syn_tag, whose entries are in
			/// ascending srch_tag order: charge is 0 and spectrumtype is 30.
			/// </summary>
			POS_SYNTAG_MSN_PATHWAY = 17, 
			POS_SYNTAG_RETENTION_INDEX = 25, 
			POS_SYNTAG_INCHIKEY = 4, 
			POS_SYNTAG_MODS = 19, 
			POS_SYNTAG_SEQUENCE = 20, 
			POS_SYNTAG_SALT_MIX_CAS = 27, 
			POS_SYNTAG_RELATED_CAS = 24, 
			POS_SYNTAG_KNOWN_IMPURITY = 13, 
			POS_SYNTAG_SALT = 26, 
			POS_SYNTAG_CHARGE = 0, 
			POS_SYNTAG_ION_MW = 11, 
			POS_SYNTAG_ION_FORMULA = 8, 
			POS_SYNTAG_LINK = 14, 
			POS_SYNTAG_AUX = 18, 
			POS_SYNTAG_CONE_VOLTAGE = 5, 
			POS_SYNTAG_MAXIMUM_INTENSITY = 16, 
			POS_SYNTAG_MASS_RANGE = 15, 
			POS_SYNTAG_PRESSURE = 23, 
			POS_SYNTAG_COLLISION_GAS = 2, 
			POS_SYNTAG_ION_MODE = 10, 
			POS_SYNTAG_IONIZATION = 9, 
			POS_SYNTAG_SAMPLE_INLET = 28,	
			POS_SYNTAG_SPECIAL_FRAGMENTATION = 29, 
			POS_SYNTAG_INSTRUMENT = 6,		
			POS_SYNTAG_INSTRUMENT_TYPE = 7, 
			POS_SYNTAG_COLLISION_ENERGY = 1, 
			POS_SYNTAG_PRECURSOR_MZ = 21,
			POS_SYNTAG_PRECURSOR_TYPE = 22, 
			POS_SYNTAG_ION_NAME = 12, 
			POS_SYNTAG_COMPOUND_TYPE = 3, 
			POS_SYNTAG_SPECTRUM_TYPE = 30
		};

		public enum SYNTAG_VAL :int 
		{
			/// <summary>
			/// The other values are the two digits of the "$:nn" tags. SYNTAG_LENGTH is the entry
			/// count and also the first number that get_syntag_nn rejects.
			/// </summary>
			SYNTAG_LENGTH = 31,
			SYNTAG_MSN_PATHWAY = 30, 
			SYNTAG_RETENTION_INDEX = 29, 
			SYNTAG_INCHIKEY = 28, 
			SYNTAG_MODS = 27,
			SYNTAG_SEQUENCE = 26,        
			SYNTAG_SALT_MIX_CAS = 25,
			SYNTAG_RELATED_CAS = 24,
			SYNTAG_KNOWN_IMPURITY = 23, 
			SYNTAG_SALT = 22,        
			SYNTAG_CHARGE = 21,        
			SYNTAG_ION_MW = 20,       
			SYNTAG_ION_FORMULA = 19,   
			SYNTAG_LINK = 18,
			SYNTAG_AUX = 17,   
			SYNTAG_CONE_VOLTAGE = 16,  
			SYNTAG_MAXIMUM_INTENSITY = 15,  
			SYNTAG_MASS_RANGE = 14,    
			SYNTAG_PRESSURE = 13,      
			SYNTAG_COLLISION_GAS = 12, 
			SYNTAG_ION_MODE = 11,
			SYNTAG_IONIZATION = 10,    
			SYNTAG_SAMPLE_INLET = 9,   
			SYNTAG_SPECIAL_FRAGMENTATION = 8,
			SYNTAG_INSTRUMENT = 7,     
			SYNTAG_INSTRUMENT_TYPE = 6,
			SYNTAG_COLLISION_ENERGY = 5,
			SYNTAG_PRECURSOR_MZ = 4,
			SYNTAG_PRECURSOR_TYPE = 3,
			SYNTAG_ION_NAME = 2,
			SYNTAG_COMPOUND_TYPE = 1,
			SYNTAG_SPECTRUM_TYPE = 0	
		} ;




		/// <summary>
		/// This is the minimum length get_syntag_nn requires: the '$', the ':' and two digits.
		/// Characters after the fourth are ignored, so "$:05xyz" still parses as 5.
		/// </summary>
		public const int SYN_TAG_LEN = 4;         /* Sync tags are "$:nn" */

		/// <summary>
		/// The table is indexed two ways: by table position for the tag, srch_tag, str_tag and nn
		/// fields, and by tag number for the idx field.
		/// </summary>
		public static readonly SYNTAG[] syn_tag = new SYNTAG[(int)SYNONYM_TAG.SYNTAG_VAL.SYNTAG_LENGTH];



		/// <summary>
		/// Fills the table in ascending srch_tag order, which the binary search in str_tag_to_idx
		/// depends on. In each entry the digits of tag equal nn. The idx at position k is the
		/// position of the entry numbered k. Adding a field means updating both enums,
		/// SYNTAG_LENGTH, the sort order and this inverse mapping together.
		/// </summary>
		static SYNONYM_TAG()
		{
			///////////////////////////////////////////
			syn_tag[0].tag = "$:21";
			syn_tag[0].srch_tag = "charge";
			syn_tag[0].str_tag = "Charge";
			syn_tag[0].nn = (short)SYNTAG_VAL.SYNTAG_CHARGE;
			// Position 0 holds the idx for number 0, so it points to the spectrum type entry at
			// position 30, not to this charge entry.
			syn_tag[0].idx = (short)SYNTAG_POS.POS_SYNTAG_SPECTRUM_TYPE;
			///////////////////////////////////////////
			syn_tag[1].tag = "$:05";
			syn_tag[1].srch_tag = "collisionenergy";
			syn_tag[1].str_tag = "Collision_energy";
			syn_tag[1].nn = (short)SYNTAG_VAL.SYNTAG_COLLISION_ENERGY;
			syn_tag[1].idx = (short)SYNTAG_POS.POS_SYNTAG_COMPOUND_TYPE;
			///////////////////////////////////////////
			syn_tag[2].tag = "$:12";
			syn_tag[2].srch_tag = "collisiongas";
			syn_tag[2].str_tag = "Collision_gas";
			syn_tag[2].nn = (short)SYNTAG_VAL.SYNTAG_COLLISION_GAS;
			syn_tag[2].idx = (short)SYNTAG_POS.POS_SYNTAG_ION_NAME;
			///////////////////////////////////////////
			syn_tag[3].tag = "$:01";
			syn_tag[3].srch_tag = "compoundtype";
			syn_tag[3].str_tag = "Compound_type";
			syn_tag[3].nn = (short)SYNTAG_VAL.SYNTAG_COMPOUND_TYPE;
			syn_tag[3].idx = (short)SYNTAG_POS.POS_SYNTAG_PRECURSOR_TYPE;
			///////////////////////////////////////////
			syn_tag[4].tag = "$:28";
			syn_tag[4].srch_tag = "inchikey";
			syn_tag[4].str_tag = "InChIKey";
			syn_tag[4].nn = (short)SYNTAG_VAL.SYNTAG_INCHIKEY;
			syn_tag[4].idx = (short)SYNTAG_POS.POS_SYNTAG_PRECURSOR_MZ;
			///////////////////////////////////////////
			syn_tag[5].tag = "$:16";
			syn_tag[5].srch_tag = "insourcevoltage";
			syn_tag[5].str_tag = "In-source_voltage";
			syn_tag[5].nn = (short)SYNTAG_VAL.SYNTAG_CONE_VOLTAGE;
			syn_tag[5].idx = (short)SYNTAG_POS.POS_SYNTAG_COLLISION_ENERGY;
			///////////////////////////////////////////
			syn_tag[6].tag = "$:07";
			syn_tag[6].srch_tag = "instrument";
			syn_tag[6].str_tag = "Instrument";
			syn_tag[6].nn = (short)SYNTAG_VAL.SYNTAG_INSTRUMENT;
			syn_tag[6].idx = (short)SYNTAG_POS.POS_SYNTAG_INSTRUMENT_TYPE;
			///////////////////////////////////////////
			syn_tag[7].tag = "$:06";
			syn_tag[7].srch_tag = "instrumenttype";
			syn_tag[7].str_tag = "Instrument_type";
			syn_tag[7].nn = (short)SYNTAG_VAL.SYNTAG_INSTRUMENT_TYPE;
			syn_tag[7].idx = (short)SYNTAG_POS.POS_SYNTAG_INSTRUMENT;
			///////////////////////////////////////////
			syn_tag[8].tag = "$:19";
			syn_tag[8].srch_tag = "ionformula";
			syn_tag[8].str_tag = "Ion_Formula";
			syn_tag[8].nn = (short)SYNTAG_VAL.SYNTAG_ION_FORMULA;
			syn_tag[8].idx = (short)SYNTAG_POS.POS_SYNTAG_SPECIAL_FRAGMENTATION;
			///////////////////////////////////////////
			syn_tag[9].tag = "$:10";
			syn_tag[9].srch_tag = "ionization";
			syn_tag[9].str_tag = "Ionization";
			syn_tag[9].nn = (short)SYNTAG_VAL.SYNTAG_IONIZATION;
			syn_tag[9].idx = (short)SYNTAG_POS.POS_SYNTAG_SAMPLE_INLET;
			///////////////////////////////////////////
			syn_tag[10].tag = "$:11";
			syn_tag[10].srch_tag = "ionmode";
			syn_tag[10].str_tag = "Ion_mode";
			syn_tag[10].nn = (short)SYNTAG_VAL.SYNTAG_ION_MODE;
			syn_tag[10].idx = (short)SYNTAG_POS.POS_SYNTAG_IONIZATION;
			///////////////////////////////////////////
			syn_tag[11].tag = "$:20";
			syn_tag[11].srch_tag = "ionmw";
			syn_tag[11].str_tag = "Ion_MW";
			syn_tag[11].nn = (short)SYNTAG_VAL.SYNTAG_ION_MW;
			syn_tag[11].idx = (short)SYNTAG_POS.POS_SYNTAG_ION_MODE;
			///////////////////////////////////////////
			syn_tag[12].tag = "$:02";
			syn_tag[12].srch_tag = "ionname";
			syn_tag[12].str_tag = "Ion_name";
			syn_tag[12].nn = (short)SYNTAG_VAL.SYNTAG_ION_NAME;
			syn_tag[12].idx = (short)SYNTAG_POS.POS_SYNTAG_COLLISION_GAS;
			///////////////////////////////////////////
			syn_tag[13].tag = "$:23";
			syn_tag[13].srch_tag = "knownimpurity";
			syn_tag[13].str_tag = "Known_impurity";
			syn_tag[13].nn = (short)SYNTAG_VAL.SYNTAG_KNOWN_IMPURITY;
			syn_tag[13].idx = (short)SYNTAG_POS.POS_SYNTAG_PRESSURE;
			///////////////////////////////////////////
			syn_tag[14].tag = "$:18";
			syn_tag[14].srch_tag = "link";
			syn_tag[14].str_tag = "Link";
			syn_tag[14].nn = (short)SYNTAG_VAL.SYNTAG_LINK;
			syn_tag[14].idx = (short)SYNTAG_POS.POS_SYNTAG_MASS_RANGE;
			///////////////////////////////////////////
			syn_tag[15].tag = "$:14";
			syn_tag[15].srch_tag = "massrange";
			syn_tag[15].str_tag = "Mass_range";
			syn_tag[15].nn = (short)SYNTAG_VAL.SYNTAG_MASS_RANGE;
			syn_tag[15].idx = (short)SYNTAG_POS.POS_SYNTAG_MAXIMUM_INTENSITY;
			///////////////////////////////////////////
			syn_tag[16].tag = "$:15";
			syn_tag[16].srch_tag = "maximumintensity";
			syn_tag[16].str_tag = "Maximum_intensity";
			syn_tag[16].nn = (short)SYNTAG_VAL.SYNTAG_MAXIMUM_INTENSITY;
			syn_tag[16].idx = (short)SYNTAG_POS.POS_SYNTAG_CONE_VOLTAGE;
			///////////////////////////////////////////
			syn_tag[17].tag = "$:30";
			syn_tag[17].srch_tag = "msnpathway";
			syn_tag[17].str_tag = "MSn_pathway";
			syn_tag[17].nn = (short)SYNTAG_VAL.SYNTAG_MSN_PATHWAY;
			syn_tag[17].idx = (short)SYNTAG_POS.POS_SYNTAG_AUX;
			///////////////////////////////////////////
			syn_tag[18].tag = "$:17";
			syn_tag[18].srch_tag = "notes";
			syn_tag[18].str_tag = "Notes";
			syn_tag[18].nn = (short)SYNTAG_VAL.SYNTAG_AUX;
			syn_tag[18].idx = (short)SYNTAG_POS.POS_SYNTAG_LINK;
			///////////////////////////////////////////
			syn_tag[19].tag = "$:27";
			syn_tag[19].srch_tag = "peptidemods";
			syn_tag[19].str_tag = "Peptide_mods";
			syn_tag[19].nn = (short)SYNTAG_VAL.SYNTAG_MODS;
			syn_tag[19].idx = (short)SYNTAG_POS.POS_SYNTAG_ION_FORMULA;
			///////////////////////////////////////////
			syn_tag[20].tag = "$:26";
			syn_tag[20].srch_tag = "peptidesequence";
			syn_tag[20].str_tag = "Peptide_sequence";
			syn_tag[20].nn = (short)SYNTAG_VAL.SYNTAG_SEQUENCE;
			syn_tag[20].idx = (short)SYNTAG_POS.POS_SYNTAG_ION_MW;
			///////////////////////////////////////////
			syn_tag[21].tag = "$:04";
			syn_tag[21].srch_tag = "precursormz";
			syn_tag[21].str_tag = "Precursor_m/z";
			syn_tag[21].nn = (short)SYNTAG_VAL.SYNTAG_PRECURSOR_MZ;
			syn_tag[21].idx = (short)SYNTAG_POS.POS_SYNTAG_CHARGE;
			///////////////////////////////////////////
			syn_tag[22].tag = "$:03";
			syn_tag[22].srch_tag = "precursortype";
			syn_tag[22].str_tag = "Precursor_type";
			syn_tag[22].nn = (short)SYNTAG_VAL.SYNTAG_PRECURSOR_TYPE;
			syn_tag[22].idx = (short)SYNTAG_POS.POS_SYNTAG_SALT;
			///////////////////////////////////////////
			syn_tag[23].tag = "$:13";
			syn_tag[23].srch_tag = "pressure";
			syn_tag[23].str_tag = "Pressure";
			syn_tag[23].nn = (short)SYNTAG_VAL.SYNTAG_PRESSURE;
			syn_tag[23].idx = (short)SYNTAG_POS.POS_SYNTAG_KNOWN_IMPURITY;
			///////////////////////////////////////////
			syn_tag[24].tag = "$:24";
			syn_tag[24].srch_tag = "relatedcas";
			syn_tag[24].str_tag = "Related_CAS#";
			syn_tag[24].nn = (short)SYNTAG_VAL.SYNTAG_RELATED_CAS;
			syn_tag[24].idx = (short)SYNTAG_POS.POS_SYNTAG_RELATED_CAS;
			///////////////////////////////////////////
			syn_tag[25].tag = "$:29";
			syn_tag[25].srch_tag = "retentionindex";
			syn_tag[25].str_tag = "Retention_index";
			syn_tag[25].nn = (short)SYNTAG_VAL.SYNTAG_RETENTION_INDEX;
			syn_tag[25].idx = (short)SYNTAG_POS.POS_SYNTAG_SALT_MIX_CAS;
			///////////////////////////////////////////
			syn_tag[26].tag = "$:22";
			syn_tag[26].srch_tag = "salt";
			syn_tag[26].str_tag = "Salt";
			syn_tag[26].nn = (short)SYNTAG_VAL.SYNTAG_SALT;
			syn_tag[26].idx = (short)SYNTAG_POS.POS_SYNTAG_SEQUENCE;
			///////////////////////////////////////////
			syn_tag[27].tag = "$:25";
			syn_tag[27].srch_tag = "saltmixcas";
			syn_tag[27].str_tag = "Salt/mix_CAS#";
			syn_tag[27].nn = (short)SYNTAG_VAL.SYNTAG_SALT_MIX_CAS;
			syn_tag[27].idx = (short)SYNTAG_POS.POS_SYNTAG_MODS;
			///////////////////////////////////////////
			syn_tag[28].tag = "$:09";
			syn_tag[28].srch_tag = "sampleinlet";
			syn_tag[28].str_tag = "Sample_inlet";
			syn_tag[28].nn = (short)SYNTAG_VAL.SYNTAG_SAMPLE_INLET;
			syn_tag[28].idx = (short)SYNTAG_POS.POS_SYNTAG_INCHIKEY;
			///////////////////////////////////////////
			syn_tag[29].tag = "$:08";
			syn_tag[29].srch_tag = "specialfragmentation";
			syn_tag[29].str_tag = "Special_fragmentation";
			syn_tag[29].nn = (short)SYNTAG_VAL.SYNTAG_SPECIAL_FRAGMENTATION;
			syn_tag[29].idx = (short)SYNTAG_POS.POS_SYNTAG_RETENTION_INDEX;
			///////////////////////////////////////////
			syn_tag[30].tag = "$:00";
			syn_tag[30].srch_tag = "spectrumtype";
			syn_tag[30].str_tag = "Spectrum_type";
			syn_tag[30].nn = (short)SYNTAG_VAL.SYNTAG_SPECTRUM_TYPE;
			syn_tag[30].idx = (short)SYNTAG_POS.POS_SYNTAG_MSN_PATHWAY;
			///////////////////////////////////////////

		}

		private partial class SyntagSrchComparer : IComparer
		{
		}

			/// <summary>
			/// Returns the number written in a "$:dd" tag. It returns -1 when p is shorter than
			/// four characters, lacks the "$:" prefix, has a non-digit in either digit place, or
			/// gives a number of 31 or more. p must not be null, because its Length is read first.
			/// </summary>
			public static int get_syntag_nn ( string p )
			{
				
				int k,j;
				if ( p.Length >= SYN_TAG_LEN && p[0] == '$' && p[1] == ':' )
				{
					// Subtracting '0' turns a digit character into 0 to 9; any other character
					// falls outside that range and is rejected.
					k = p[2] - '0';
					if( k >=0  && k <= 9 ) 
					{
						j = p[3] - '0';
						if( j >=0  && j <= 9 ) 
						{
							// Combines tens and units: "$:21" gives k=2 and j=1, so j becomes 1 +
							// 20 = 21.
							j = j + ( k * 10 );
							// Numbers 31 to 99 parse correctly but fall through to -1.
							if( j < ((int)SYNONYM_TAG.SYNTAG_VAL.SYNTAG_LENGTH )) return j;
						}
					}


				}
				return -1;
			}

			/// <summary>
			/// Reads the idx column by number, giving the table position of the entry numbered nn;
			/// for example, 21 gives 0 (charge). Numbers outside 0 to 30 give -1.
			/// </summary>
			public static int syntag_nn_to_idx( int nn )
			{
				if (( nn >= 0 ) && ( nn <= (int)SYNONYM_TAG.SYNTAG_VAL.SYNTAG_MSN_PATHWAY))
				return syn_tag[nn].idx;
				return -1;
			}

			/// <summary>
			/// Inverse of syntag_nn_to_idx: reads the number of the entry at position idx, so 0
			/// gives 21. Positions outside 0 to 30 give -1.
			/// </summary>
			public static int idx_to_syntag_nn( int idx )
			{
				if (( idx >= 0 ) && ( idx <= (int)SYNONYM_TAG.SYNTAG_VAL.SYNTAG_MSN_PATHWAY ))
				return syn_tag[idx].nn;
		         return -1;
			}

			/// <summary>
			/// Finds a field's table position from its name. The name first goes through
			/// normalize_str_tag, and an empty result gives -1.
			/// </summary>
			public static int str_tag_to_idx( string str_tag )
			{
				SYNTAG t;
				int k;
				String p = normalize_str_tag( str_tag );

				if( p.Length == 0 ) return -1;
                t.tag=null;
				// The probe is matched on srch_tag alone. The other fields are set only so that
				// the struct is fully assigned before C# lets it be passed.
				t.srch_tag = p;
				t.str_tag=null;
				t.nn = 0;
				t.idx = 0;
				
				IComparer myComparer = new SYNONYM_TAG.SyntagSrchComparer();

				// Array.BinarySearch returns the matching position, or a negative number when no
				// entry matches, and that value goes to the caller unchanged. The result is
				// correct only while syn_tag stays sorted in the comparer's order.
				k = Array.BinarySearch( syn_tag, t, myComparer );

				return k;
			}

			/// <summary>
			/// Turns a tag string into its display name. For example, "$:05" gives nn 5,
			/// syn_tag[5].idx is 1, and syn_tag[1].str_tag is "Collision_energy". A string that
			/// get_syntag_nn rejects gives an empty string.
			/// </summary>
			public static string syntag_to_str_tag( string p )
			{
                int nn;
                int idx;

                nn = get_syntag_nn(p);

				if( nn >=0 )
				{
					if( nn >= (int)SYNONYM_TAG.SYNTAG_VAL.SYNTAG_LENGTH )
					{
						idx = -1;
					} 
					else
					{
						// idx is read at the slot for the tag's number and is then used below as a
						// table position.
						idx = syn_tag[nn].idx;
					}

					return syn_tag[idx].str_tag;
				
				}
				return "";
			}
	
			/// <summary>
			/// Does the same lookup as syntag_to_str_tag but starts from the number. For example,
			/// 28 goes through syn_tag[28].idx = 4 to "InChIKey". Numbers outside 0 to 30 give an
			/// empty string.
			/// </summary>
			public static string syntag_nn_to_str_tag( int nn )
			{
				int idx;
				if( ( nn >= 0 ) && ( nn <= (int)SYNONYM_TAG.SYNTAG_VAL.SYNTAG_MSN_PATHWAY ))
				{
					idx = syn_tag[nn].idx;
					return syn_tag[idx].str_tag;
				}
				        return "";
		    } 


	}
}
