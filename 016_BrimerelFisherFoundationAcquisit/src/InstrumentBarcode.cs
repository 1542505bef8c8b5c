/*
 * Pairs a barcode string with its BarcodeStatus; both values are set only by the constructor.
 */
using BrimerelFisher.Foundation.Data;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    class InstrumentBarcode
    {
        public InstrumentBarcode(string barcode, BarcodeStatus status)
        {
            Barcode = barcode;
            Status = status;
        }

        public string Barcode { get; private set; }
        public BarcodeStatus Status { get; private set; }
    }
}
