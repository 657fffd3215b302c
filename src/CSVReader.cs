/*
 * Reads a delimited table of candidates scored on attributes and ranks each candidate by how close
 * it comes to an ideal point. ReadFromFile first guesses the separator with getSeparator, splits
 * the nonblank lines and wraps them in CSVContent, which keys every cell by (candidate,
 * attribute). NormalizedCSV rescales each attribute's values to the range 0 to 1.
 * EucideanEvaluator then reduces every candidate to a two-coordinate Result: the average over
 * minimized attributes and the average over maximized ones.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Itfdm
{
    public static class CSVReader
    {
        /// <summary>
        /// The file is read twice, once by getSeparator and once here, and blank lines are skipped
        /// both times.
        /// </summary>
        public static CSVContent ReadFromFile(string csvFilePath)
        {
            char seperator = getSeparator(csvFilePath);
            List<List<string>> tab = new List<List<string>>();
            List<string> lines = new List<string>(File.ReadAllLines(csvFilePath));
            foreach (string line in lines)
            {
                if (line == "")
                {
                    continue;
                }
                tab.Add(new List<string>(line.Split(seperator)));
            }
            // The second cell of the second nonblank row must be "+" or "-", so the file needs at
            // least two nonblank rows with two cells each.
            if(tab[1][1] != "+" && tab[1][1] != "-") { throw new Exception(); }
            return new CSVContent(tab);
        }

        /// <summary>
        /// Picks a character that occurs equally often on every nonblank line. For header "a;b;c"
        /// and row "1;2;3", ';' counts 2 on both lines while 'a' is missing from the row, so ';' is
        /// returned. Any character with a steady count survives, not only punctuation. If none
        /// survives, ',' is returned.
        /// </summary>
        public static char getSeparator(string csvFile)
        {
            List<string> lines = new List<string>(File.ReadAllLines(csvFile));
            for (int i = 0; i < lines.Count; i++)
            {
                if(lines[i] == "")
                {
                    lines.RemoveAt(i);
                    i--;
                }
            }
            // Maps each character of the first nonblank line to its number of occurrences there.
            Dictionary<char,int> dict = new Dictionary<char,int>();

            foreach (char c in lines[0])
            {
                if (dict.ContainsKey(c))
                {
                    dict[c] = dict[c] + 1;
                }
                else
                {
                    dict.Add(c,1);
                }
            }
            lines.RemoveAt(0);

            foreach (string line in lines)
            {

                List<char> charsToremove = new List<char>();
                foreach (char c in dict.Keys)
                { 
                    // A character missing from a later line cannot be the separator.
                    if (!line.Contains(c))
                    {
                        charsToremove.Add(c);
                    }
                }
                foreach (char c in charsToremove)
                {
                    dict.Remove(c);
                }
                foreach (char c in line)
                {
                    if (dict.ContainsKey(c)){
                        // A character that occurs a different number of times than on the first
                        // line is dropped.
                        if (countChar(line, c) != dict[c])
                        {
                            dict.Remove(c);
                        }
                    }
                }
            }
            if(dict.Keys.Count == 0)
            {
                return ',';
            }
            // When several characters survive, the first key in the dictionary's enumeration is
            // used.
            return dict.Keys.First();
        }


        /// <summary>
        /// Counts occurrences as the drop in length after every copy of c is removed.
        /// </summary>
        static int countChar(string s, char c)
        {
            int length = s.Length;
            int lengthWithout = s.Replace(c.ToString(), "").Length;
            return length - lengthWithout;
        }

    }

    /// <summary>
    /// Row 0 is the header, whose cells from index 2 on name the candidates. Each later row holds
    /// an attribute name, then "+" to maximize or anything else to minimize, then one value per
    /// candidate.
    /// </summary>
    public class CSVContent
    {
        public Dictionary<T2<string, string>, string> Entries;

        public List<Attribute> Attributes;

        public List<string> Candidates;
        public CSVContent() : this(new List<List<string>>()) { }

        public CSVContent(List<List<string>> Table)
        {
            Entries = new Dictionary<T2<string, string>, string>();
            Attributes = new List<Attribute>();
            Candidates = new List<string>();
            for (int i = 1; i < Table.Count; i++)
            {
                Attribute a = new Attribute(Table[i][0], Table[i][1] == "+");

                // Attributes compare by name and flag, so a repeated row with the same sign is
                // listed once, while the same name with the other sign is added again.
                if (!Attributes.Contains(a))
                {
                    Attributes.Add(a);
                }
                for (int j = 2; j < Table[0].Count; j++)
                {
                    string candidate = Table[0][j];

                    // Candidates are collected only while reading the first attribute row. A table
                    // with just a header yields no candidates and no attributes.
                    if (i == 1 && !Candidates.Contains(candidate))
                    {
                        Candidates.Add(candidate);
                    }

                    T2<string, string> t2 = new T2<string, string>(candidate, a.Name);
                    // If a (candidate, attribute) pair repeats, the first value is kept.
                    if (!Entries.ContainsKey(t2))
                    {
                        Entries.Add(t2, Table[i][j]);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Reuses the source's collections rather than copying them, and adds a min-max scaled value
    /// for every (candidate, attribute) pair.
    /// </summary>
    public class NormalizedCSV : CSVContent
    {
        public Dictionary<T2<string, string>, double> NEntries;

        public NormalizedCSV(CSVContent c)
        {
            this.Entries = c.Entries;
            this.Attributes = c.Attributes;
            this.Candidates = c.Candidates;

            NEntries = new Dictionary<T2<string, string>, double>();
            foreach (Attribute a in Attributes)
            {
                T2<double, double> minAndMax = GetMinMax(a);
                
                foreach (string candidate in Candidates)
                {
                    var t2 = new T2<string, string>(candidate, a.Name);
                    var transformed = TransformValue(Entries[t2]);
                    // An unparsable cell stays NaN through the scaling below, since arithmetic on
                    // NaN gives NaN.
                    double tmp = double.NaN; // treat non comparable as NaN
                    if (!double.IsNaN(transformed))
                    {
                        tmp = transformed;
                    }

                    if (!NEntries.ContainsKey(t2))
                    {
                        NEntries.Add(t2, double.NaN);
                    }

                    // Values 10, 20, 30 give min 10 and max 30, so 20 maps to 0.5. When every
                    // value is equal, or none parses (max - min is then -Infinity), the entry
                    // keeps NaN.
                    if(minAndMax.Item2 - minAndMax.Item1 > 0)
                    {
                        NEntries[t2] = (tmp - minAndMax.Item1) / (minAndMax.Item2 - minAndMax.Item1);
                    }
                }

            }
        }

        /// <summary>
        /// Returns (min, max) over the parsable values of one attribute, ignoring NaN, and writes
        /// the pair to the console.
        /// </summary>
        T2<double, double> GetMinMax(Attribute a){
            double min = double.PositiveInfinity;
            double max = double.NegativeInfinity;

            for (int i = 0; i < Candidates.Count; i++)
            {
                var t2 = new T2<string, string>(Candidates[i], a.Name);
                var transformed = TransformValue(Entries[t2]);
                if (!double.IsNaN(transformed)) {
                    if (min > transformed)
                    {
                        min = transformed;
                    }
                    if (max < transformed)
                    {
                        max = transformed;
                    }
                }
            }

            Console.WriteLine(a.Name + ": " + new T2<double,double>(min, max));
            return new T2<double, double>(min, max);
        }

        /// <summary>
        /// Strips every character except digits, '-' and '.', so "12 %" reads as 12; an empty or
        /// unparsable remainder gives NaN. Parsing uses the invariant culture, so '.' is the decimal
        /// point on every system.
        /// </summary>
        public static double TransformValue(string v)
        {
            double value = 0;
            List<char> filters_allowed = new List<char>(new[] { '1', '2', '3', '4', '5', '6', '7', '8', '9', '0', '-', '.' });
            // Replace drops every copy of the character at once, and j-- rechecks the same index,
            // which now holds the next character.
            for (int j = 0; j < v.Length; j++)
            {
                if (!filters_allowed.Contains(v[j]))
                {
                    v = v.Replace(v[j].ToString(), "");
                    j--;
                }
            }

            if (!double.TryParse(v, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
            {
                return double.NaN;
            }

            return value;
        }

    }

    /// <summary>
    /// Generic pair with value equality, so it can serve as a dictionary key. The hash is 2 times
    /// Item1's hash plus 5 times Item2's, which agrees with Equals because both compare the same
    /// two items.
    /// </summary>
    public class T2<E, T>
    {
        public E Item1;
        public T Item2;
        public T2(E e, T t)
        {
            this.Item1 = e;
            this.Item2 = t;
        }

        public override string ToString()
        {
            return "(" + Item1.ToString() + ", " + Item2.ToString() + ")";
        }

        public override bool Equals(object obj)
        {
            // An Attribute also passes this test against a T2<string, bool>, since it derives from
            // that type.
            if (!(obj is T2<E,T>)){
                return false;
            }
            var c = obj as T2<E, T>;
            return c.Item1.Equals(Item1) && c.Item2.Equals(Item2);
        }

        public override int GetHashCode()
        {
            return Item1.GetHashCode()*2 + Item2.GetHashCode()*5;
        }
    }

    public class Attribute : T2<string, bool>
    {
        public string Name { get { return this.Item1; } }
        public bool Maximize { get { return this.Item2; } }
        public Attribute(string name, bool maximize) : base(name, maximize) { }
    }

    /// <summary>
    /// Maps each candidate to X, the average scaled value of its minimized attributes, and Y, the
    /// same over its maximized ones, skipping NaN entries. The best corner is (0, 1) and the worst
    /// is (1, 0).
    /// </summary>
    public class EucideanEvaluator : IEvaluator
    {
        public EvaluationResults Eval(CSVContent c)
        {
            EvaluationResults evalResults = new EvaluationResults();
            NormalizedCSV nCSV = new NormalizedCSV(c);
            evalResults.NadirPoint = new Result(new List<double> { 1 }, new List<double> { 0 });
            evalResults.OptimalPoint = new Result(new List<double> { 0 }, new List<double> { 1 });
            foreach (var candidate in nCSV.Candidates)
            {
                double avgNegativeAttr = 0;
                int negativeAttrCount = 0;

                double avgPositiveAttr = 0;
                int positiveCounter = 0;

                foreach (Attribute attr in nCSV.Attributes)
                {
                    T2<string,string> key = new T2<string, string>(candidate, attr.Name);
                    var transformedAttr = nCSV.NEntries[key];
                    if (!double.IsNaN(transformedAttr))
                    {
                        if (attr.Maximize)
                        {
                            positiveCounter++;
                            avgPositiveAttr += transformedAttr;
                        }
                        else
                        {
                            negativeAttrCount++;
                            avgNegativeAttr += transformedAttr;
                        }
                    }
                }

                // With no usable attributes of one kind, that average stays 0.
                if(negativeAttrCount > 0)
                {
                    avgNegativeAttr = avgNegativeAttr / (double)negativeAttrCount;
                }

                if(positiveCounter > 0)
                {
                    avgPositiveAttr = avgPositiveAttr / (double)positiveCounter;
                }

                var r = new Result(new List<double> { avgNegativeAttr }, new List<double> { avgPositiveAttr });

                // Prints the distance to the optimal point. For X 0.2 and Y 0.8 that is sqrt(0.04
                // + 0.04), about 0.283.
                Console.WriteLine(candidate + ": " + diff(r, evalResults.OptimalPoint));
                if (!evalResults.Results.ContainsKey(candidate))
                {
                    evalResults.Results.Add(candidate, r);
                }
            }

            return evalResults;
        }

        /// <summary>
        /// Uses only the first coordinate of each list.
        /// </summary>
        double diff(Result r1, Result r2)
        {
            double x = r1.X[0] - r2.X[0];
            double y = r1.Y[0] - r2.Y[0];
            return Math.Sqrt(x*x + y*y);
        }
    }

    public class EvaluationResults
    {
        public Dictionary<string, Result> Results;

        public Result NadirPoint { get; set; }

        public Result OptimalPoint { get; set; }

        public EvaluationResults()
        {
            Results = new Dictionary<string, Result>();
        }
    }

    public class Result
    {
        public List<double> X { get; private set; }

        public List<double> Y { get; private set; }

        /// <summary>
        /// Copies the given lists, so later changes to them do not reach this result.
        /// </summary>
        public Result(List<double> x, List<double> y)
        {
            X = new List<double>();
            Y = new List<double>();
            foreach (var xx in x)
            {
                X.Add(xx);
            }
            foreach (var yy in y)
            {
                Y.Add(yy);
            }
        }
    }
}
