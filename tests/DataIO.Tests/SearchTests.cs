using System.IO;
using System.Linq;
using FENRALIX;
using Xunit;

namespace DataIO.Tests
{
    public class SearchTests
    {
        private const string Library =
            "Name: Benzene\r\nFormula: C6H6\r\nMW: 78\r\nCAS#: 71-43-2; NIST#: 1\r\nNum Peaks: 3\r\n51 120; 52 160; 78 999;\r\n\r\n" +
            "Name: Caffeine\nFormula: C8H10N4O2\nMW: 194\nPrecursorMZ: 195.0877\nSynon: $:04195.0877\nSynon: Guaranine\n" +
            "Num Peaks: 4\n110.0713 10 \"p\"; 138.0662 200\n195.0877 999 42.0338 5\n\n";

        private static MSP_READ Open()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".MSP");
            File.WriteAllText(path, Library);
            return new MSP_READ(path);
        }

        [Fact]
        public void SpectraAreReadFromAnMspLibraryFile()
        {
            MSP_READ msp = Open();
            Assert.Equal("Benzene", msp.GetSpecName(0));
            Assert.Equal("Caffeine", msp.GetSpecName(1));
            Assert.Null(msp.GetSpecName(2));

            MASS_SPECTRUM ms = new MASS_SPECTRUM();
            AUX_DATA aux = new AUX_DATA();
            Assert.Equal(0, msp.GetSpectrum(1, ms, aux));
            Assert.Equal(4u, ms.num_peaks);
            Assert.Equal(new uint[] { 11007, 13807, 19509, 4203 }, ms.mass.Take(4));
            Assert.Equal(new uint[] { 10, 200, 999, 5 }, ms.abund.Take(4));
            Assert.Equal(19509u, ms.precursor_ion_100mz);
            Assert.Equal(("Caffeine", "C8H10N4O2", 194u), (aux.name, aux.formula, aux.mw));
            Assert.Equal(new[] { "$:04195.0877", "Guaranine" }, aux.synonyms.Split('\0'));
            Assert.Equal("Precursor_m/z", SYNONYM_TAG.syntag_to_str_tag(aux.synonyms));

            Assert.Equal(0, msp.GetSpectrum(0, ms, aux));
            Assert.Equal((3u, 71432, "Benzene"), (ms.num_peaks, aux.casno, aux.name));
        }

        [Fact]
        public void ImportParametersScaleAndFilterThePeaks()
        {
            SPEC_IMPORT_PARMS parms = new SPEC_IMPORT_PARMS(0) { dMzMult = 2, dMzAdd = 1, dIntensityThresholdPercent = 15, bGetSynonyms = false };
            MASS_SPECTRUM ms = new MASS_SPECTRUM();
            AUX_DATA aux = new AUX_DATA();
            Assert.Equal(0, Open().GetSpectrum(0, ms, aux, parms));
            Assert.Equal(new uint[] { 10500, 15700 }, ms.mass.Take(2));
            Assert.Equal(2u, ms.num_peaks);
            Assert.Null(aux.synonyms);
        }

        [Fact]
        public void AMissingFileOrSpectrumGivesAnError()
        {
            MSP_READ missing = new MSP_READ(Path.Combine(Path.GetTempPath(), "missing-" + Path.GetRandomFileName()));
            Assert.Null(missing.GetSpecName(0));
            Assert.NotEqual(0, missing.GetSpectrum(0, new MASS_SPECTRUM(), null));
            Assert.NotEqual(0, Open().GetSpectrum(2, new MASS_SPECTRUM(), null));
        }

        [Fact]
        public void SynonymTagsMapBothWaysThroughTheTable()
        {
            for (int nn = 0; nn < (int)SYNONYM_TAG.SYNTAG_VAL.SYNTAG_LENGTH; nn++)
            {
                int idx = SYNONYM_TAG.syntag_nn_to_idx(nn);
                Assert.Equal(nn, SYNONYM_TAG.idx_to_syntag_nn(idx));
                Assert.Equal(idx, SYNONYM_TAG.str_tag_to_idx(SYNONYM_TAG.syntag_nn_to_str_tag(nn)));
                Assert.Equal(nn, SYNONYM_TAG.get_syntag_nn(SYNONYM_TAG.syn_tag[idx].tag));
            }
            Assert.Equal("Collision_energy", SYNONYM_TAG.syntag_to_str_tag("$:05 35 eV"));
            Assert.Equal(21, SYNONYM_TAG.str_tag_to_idx("precursor m/z"));
        }

        [Fact]
        public void TextThatIsNoTagMapsToNothing()
        {
            Assert.Equal(-1, SYNONYM_TAG.get_syntag_nn("$:31"));
            Assert.Equal(-1, SYNONYM_TAG.get_syntag_nn("$5:01"));
            Assert.Equal("", SYNONYM_TAG.syntag_to_str_tag("Guaranine"));
            Assert.Equal(-1, SYNONYM_TAG.str_tag_to_idx("/_#"));
            Assert.True(SYNONYM_TAG.str_tag_to_idx("Colour") < 0);
        }

        [Fact]
        public void PrecursorsArePlainHundredthsOrPackedFloats()
        {
            Assert.Equal(500.25, SEARCH_IO.PRECUR_MZ_TO_DBL(50025));
            uint packed = SEARCH_IO.dbl_to_f32(500.25);
            Assert.True(SEARCH_IO.IS_PRECURSOR(packed));
            Assert.Equal(500.25, SEARCH_IO.PRECUR_MZ_TO_DBL(packed));
            Assert.Equal(2, SEARCH_IO.f32_dec_places(packed));
        }
    }
}
