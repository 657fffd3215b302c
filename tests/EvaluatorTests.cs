/*
 * Tests read semicolon- or comma-separated tables through a temporary file and check the cost and
 * benefit point the Euclidean evaluator gives each alternative, plus the nadir and optimal
 * corners. The third test also checks number parsing and which normalized entries become NaN.
 */
using System;
using System.Globalization;
using System.IO;
using Xunit;

namespace Itfdm.Tests
{
    public class EvaluatorTests
    {
        const string Table = "Name;Type;Alpha;Beta;Gamma\n\nPrice;-;100;200;300\nRisk;-;4;2;3\nQuality;+;5;10;0\n";

        /// <summary>
        /// Writes the text to a temp file and reads it as "Open csv" does.
        /// </summary>
        static CSVContent Read(string text)
        {
            // A fresh GUID name keeps concurrent test runs from sharing a file.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            File.WriteAllText(path, text);
            try
            {
                return CSVReader.ReadFromFile(path);
            }
            finally
            {
                // Deleting in finally means a failed read still leaves no file behind.
                File.Delete(path);
            }
        }

        static void AssertPoint(EvaluationResults r, string alt, double x, double y)
        {
            Assert.Equal(x, r.Results[alt].X[0], 9);
            Assert.Equal(y, r.Results[alt].Y[0], 9);
        }

        [Theory]
        [InlineData(';')]
        [InlineData(',')]
        public void OpenCsv_GivesMeanCostAndBenefitPerAlternative(char separator)
        {
            IEvaluator evaluator = new EucideanEvaluator();
            EvaluationResults r = evaluator.Eval(Read(Table.Replace(';', separator)));

            Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, r.Results.Keys);
            // The expected X values are means of the cost rows scaled to 0..1 within each row:
            // Alpha's Price 100 of 100..300 gives 0 and its Risk 4 of 2..4 gives 1, so X is 0.5.
            AssertPoint(r, "Alpha", 0.5, 0.5);
            AssertPoint(r, "Beta", 0.25, 1);
            AssertPoint(r, "Gamma", 0.75, 0);
            Assert.Equal((1.0, 0.0), (r.NadirPoint.X[0], r.NadirPoint.Y[0]));
            Assert.Equal((0.0, 1.0), (r.OptimalPoint.X[0], r.OptimalPoint.Y[0]));
        }

        [Fact]
        public void OpenCsv_WithoutDirectionMarker_Throws()
        {
            // Assert.Throws matches only the exact Exception type, not a subclass.
            Assert.Throws<Exception>(() => Read(Table.Replace("Price;-", "Price;x")));
        }

        [Fact]
        public void Normalize_SkipsUnreadableValuesAndEqualAttributes()
        {
            CSVContent csv = Read("Name;Type;Alpha;Beta;Gamma\nPrice;-;12 %;n/a;30 %\nRisk;-;4;2;3\n"
                + "Size;+;7;7;7\nQuality;+;5;10;0\n");
            NormalizedCSV n = new NormalizedCSV(csv);

            Assert.Equal(12, NormalizedCSV.TransformValue("12 %"));
            CultureInfo culture = CultureInfo.CurrentCulture;
            // German culture uses a comma as the decimal separator, so this checks that "1.5" is
            // still read as one and a half.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(1.5, NormalizedCSV.TransformValue("1.5"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            Assert.True(double.IsNaN(n.NEntries[new T2<string, string>("Beta", "Price")]));
            Assert.True(double.IsNaN(n.NEntries[new T2<string, string>("Alpha", "Size")]));

            EvaluationResults r = new EucideanEvaluator().Eval(csv);
            AssertPoint(r, "Alpha", 0.5, 0.5);
            // With Beta's Price unreadable, only its Risk 2 of 2..4 counts, giving X 0.
            AssertPoint(r, "Beta", 0, 1);
            AssertPoint(r, "Gamma", 0.75, 0);
        }
    }
}
