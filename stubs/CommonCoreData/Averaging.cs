// Stand-in for the instrument maker's data library (BrimerelFisher.CommonCore.Data): averaging and
// background subtraction of a raw file's scans. Only the members the suite calls.
using System;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;

namespace BrimerelFisher.CommonCore.Data.Extensions
{
    /// <summary>
    /// Averages the profiles of the selected device's scans: the points of all the scans, in mass
    /// order, make one mass while they lie within the tolerance of its first point; its intensity
    /// is their sum over the number of scans. The average's statistics are the first scan's, with
    /// its own total ion current. A failed average is null.
    /// </summary>
    public static class RawDataExtensions
    {
        /// <summary>
        /// The file's mass resolution as the tolerance, its filter mass precision as the precision.
        /// </summary>
        public static MassOptions DefaultMassOptions(this IRawDataPlus rawData)
        {
            return new MassOptions { Tolerance = rawData.RunHeaderEx.MassResolution, Precision = rawData.RunHeaderEx.FilterMassPrecision };
        }

        /// <summary>
        /// Null when there are no scans or one is not in the file.
        /// </summary>
        public static Scan AverageScans(this IRawDataPlus rawData, List<int> scanNumbers, MassOptions options, FtAverageOptions ftOptions)
        {
            RunHeader runHeader = rawData.RunHeaderEx;
            if (scanNumbers == null || scanNumbers.Count == 0 || scanNumbers.Any(number => number < runHeader.FirstSpectrum || number > runHeader.LastSpectrum))
            {
                return null;
            }
            var points = new List<KeyValuePair<double, double>>();
            ScanStatistics first = null;
            foreach (int number in scanNumbers)
            {
                var statistics = new ScanStatistics();
                SegmentedScan profile = rawData.GetSegmentedScanFromScanNumber(number, statistics);
                first = first ?? statistics;
                points.AddRange(profile.Positions.Zip(profile.Intensities, (mass, intensity) => new KeyValuePair<double, double>(mass, intensity)));
            }
            var masses = new List<double>();
            var intensities = new List<double>();
            double start = double.NaN;
            int count = 0;
            foreach (KeyValuePair<double, double> point in points.OrderBy(point => point.Key))
            {
                if (count == 0 || point.Key - start > options.Tolerance)
                {
                    masses.Add(0);
                    intensities.Add(0);
                    start = point.Key;
                    count = 0;
                }
                count++;
                masses[masses.Count - 1] += (point.Key - masses[masses.Count - 1]) / count;
                intensities[intensities.Count - 1] += point.Value / scanNumbers.Count;
            }
            return Result(first, masses.Select(mass => Math.Round(mass, options.Precision)).ToArray(), intensities.ToArray());
        }

        /// <summary>
        /// The scans that start within the time range and match the filter (all when it is null).
        /// </summary>
        public static Scan AverageScansInTimeRange(this IRawDataPlus rawData, double startTime, double endTime, IScanFilter filter,
            MassOptions options, FtAverageOptions ftOptions)
        {
            return rawData.AverageScans(ScansIn(rawData, new Range(startTime, endTime), filter?.Filter), options, ftOptions);
        }

        /// <summary>
        /// The average of the scans less the average of the background scans at the same masses
        /// (within the tolerance), never below zero.
        /// </summary>
        public static Scan AverageAndSubtractScans(this IRawDataPlus rawData, List<int> scanNumbers, List<int> backgroundScanNumbers,
            MassOptions options, FtAverageOptions ftOptions)
        {
            Scan average = rawData.AverageScans(scanNumbers, options, ftOptions);
            Scan background = rawData.AverageScans(backgroundScanNumbers, options, ftOptions);
            if (average == null || background == null)
            {
                return null;
            }
            double[] masses = average.SegmentedScan.Positions;
            SegmentedScan subtrahend = background.SegmentedScan;
            double[] intensities = masses.Select((mass, index) => Math.Max(0, average.SegmentedScan.Intensities[index] -
                subtrahend.Positions.Select((backgroundMass, at) => Math.Abs(backgroundMass - mass) <= options.Tolerance ? subtrahend.Intensities[at] : 0).Sum())).ToArray();
            return Result(average.ScanStatistics, masses, intensities);
        }

        public static Scan AverageAndSubtractScans(this IRawDataPlus rawData, Range timeRange, IList<Range> backgroundTimeRanges, IScanFilter filter,
            MassOptions options, FtAverageOptions ftOptions)
        {
            return rawData.AverageAndSubtractScans(timeRange, backgroundTimeRanges, filter?.Filter, options, ftOptions);
        }

        public static Scan AverageAndSubtractScans(this IRawDataPlus rawData, Range timeRange, IList<Range> backgroundTimeRanges, string filter,
            MassOptions options, FtAverageOptions ftOptions)
        {
            return rawData.AverageAndSubtractScans(ScansIn(rawData, timeRange, filter),
                (backgroundTimeRanges ?? new Range[0]).SelectMany(range => ScansIn(rawData, range, filter)).Distinct().OrderBy(number => number).ToList(),
                options, ftOptions);
        }

        private static List<int> ScansIn(IRawDataPlus rawData, Range timeRange, string filter)
        {
            RunHeader runHeader = rawData.RunHeaderEx;
            return Enumerable.Range(runHeader.FirstSpectrum, Math.Max(0, runHeader.LastSpectrum - runHeader.FirstSpectrum + 1)).Where(number =>
            {
                double startTime = rawData.GetScanStatsForScanNumber(number).StartTime;
                return timeRange.Low <= startTime && startTime <= timeRange.High &&
                       (string.IsNullOrEmpty(filter) || string.Equals(rawData.GetScanEventForScanNumber(number).Filter, filter, StringComparison.OrdinalIgnoreCase));
            }).ToList();
        }

        private static Scan Result(ScanStatistics statistics, double[] masses, double[] intensities)
        {
            return new Scan
            {
                ScanStatistics = new ScanStatistics { ScanNumber = statistics.ScanNumber, StartTime = statistics.StartTime, TIC = intensities.Sum() },
                SegmentedScan = new SegmentedScan { Positions = masses, Intensities = intensities }
            };
        }
    }
}
