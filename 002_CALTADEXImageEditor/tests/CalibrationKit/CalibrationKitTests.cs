using System.IO;
using CALTADEX.CalibrationKit.Analysis;
using CALTADEX.Configuration;
using Xunit;

namespace CALTADEX.CalibrationKit.Tests
{
    /// <summary>
    /// Tests of the wedge fit and of the XML round trip of a calibration record.
    /// </summary>
    public class CalibrationKitTests
    {
        /// <summary>
        /// The table follows c0 + c1*level + c2*level^2 everywhere, also outside the measured levels:
        /// exact data on a line and a parabola, and a least-squares line through points off a line.
        /// </summary>
        [Theory]
        [InlineData(CurveType.Linear, new double[] { 5000, 20000, 40000, 60000 }, new double[] { 10100, 40100, 80100, 120100 }, 100, 2, 0)]
        [InlineData(CurveType.Quadratic, new double[] { 1000, 10000, 30000, 50000, 60000 }, new double[] { 513, 6003, 24003, 50003, 66003 }, 3, 0.5, 1e-5)]
        [InlineData(CurveType.Linear, new double[] { 10000, 20000, 30000 }, new double[] { 0, 3, 0 }, 1, 0, 0)]
        public void lookupTableReproducesTheCurve(CurveType type, double[] levels, double[] values, double c0, double c1, double c2)
        {
            var table = new StepWedge(values, levels).lookupTable(type);

            Assert.Equal(65536, table.Length);
            foreach (int level in new[] { 0, 1000, 25000, 45000, 65535 })
            {
                double expected = c0 + c1 * level + c2 * level * level;
                Assert.Equal(expected, table[level], 6);
            }
        }

        /// <summary>
        /// A record saved as XML and loaded again keeps its wedge, curve type and table; one written
        /// before a fit loads with none.
        /// </summary>
        [Fact]
        public void xmlRoundTripKeepsTheCalibration()
        {
            var wedge = new StepWedge(new double[] { 0, 1, 2, 3 }, new double[] { 1200.5, 20000, 41000.25, 64000 });
            var info = new CalibrationInfo
            {
                wedge = wedge,
                curveType = CurveType.Quadratic,
                lookupTable = wedge.lookupTable(CurveType.Quadratic)
            };
            string path = Path.GetTempFileName();
            try
            {
                XmlFile.save(info, path);
                var back = XmlFile.load<CalibrationInfo>(path);

                Assert.Equal(wedge.values, back.wedge.values);
                Assert.Equal(wedge.levels, back.wedge.levels);
                Assert.Equal(CurveType.Quadratic, back.curveType);
                Assert.Equal(info.lookupTable, back.lookupTable);

                XmlFile.save(new CalibrationInfo(), path);
                var empty = XmlFile.load<CalibrationInfo>(path);
                Assert.Null(empty.wedge);
                Assert.Equal(CurveType.None, empty.curveType);
                Assert.Null(empty.lookupTable);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
