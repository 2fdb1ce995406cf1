/*
 * A map from metric names to values, for counts of test results. It can be saved as a
 * tab-separated file and added to another map key by key. Values are objects: addition uses only
 * int values, and GetBasicMetrics keeps only the six named keys.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TAF.Reporting
{
    public class Metrics : Dictionary<string, object>
    {
        public const string Passed = "Passed";
        public const string Failed = "Failed";
        public const string Errors = "Errors";
        public const string KnownIssues = "Known Issues";
        public const string NotExecuted = "Not Executed";
        public const string TotalTestCases = "Total Test Cases";

        /// <summary>
        /// Creates or overwrites the file, writing a header and then one "key:\tvalue" line per
        /// entry in the dictionary's enumeration order.
        /// </summary>
        public void Save(string filename)
        {
            StreamWriter writer = File.CreateText(filename);
            writer.WriteLine("Metric\tValue");
            foreach (string s in Keys)
            {
                writer.WriteLine("{0}:\t{1}", s, this[s]);
            }
            writer.Close();
        }

        /// <summary>
        /// Non-int values are dropped, keys found on both sides are summed, and keys found on one
        /// side are kept. Example: {Passed:3, Failed:1} + {Passed:2, Errors:4} gives {Passed:5,
        /// Failed:1, Errors:4}. Any exception, such as a null operand, yields null.
        /// </summary>
        public static Metrics operator +(Metrics left, Metrics right)
        {
            Metrics sum;
            try
            {
                Metrics m1 = new Metrics();
                Metrics m2 = new Metrics();
                foreach(string s in left.Keys)
                {
                    if(left[s] is int)
                    { 
                        m1[s] = left[s];
                    }
                }
                foreach(string s in right.Keys)
                {
                    if(right[s] is int)
                    { 
                        m2[s] = right[s];
                    }
                }
                Metrics m = new Metrics();
                foreach (string s in m1.Keys)
                {
                    if (m2.ContainsKey(s))
                    {
                        m[s] = (int)m1[s] + (int)m2[s];
                    }
                    else
                    {
                        m[s] = m1[s];
                    }
                }
                foreach (string s in m2.Keys)
                {
                    if (!m.ContainsKey(s))
                    {
                        m[s] = m2[s];
                    }
                }
                sum = m;
            }
            catch(Exception)
            {
                sum = null;
            }
            return sum;
        }

        /// <summary>
        /// Gets metrics, which are enumerated in the static members passed, failed, errors...
        /// </summary>
        /// <returns>New instance of Metrics</returns>
        public Metrics GetBasicMetrics()
        {
            // Copies only the keys that match one of the six constants; all other entries are left
            // out.
            Metrics result = new Metrics();
            System.Collections.ArrayList defaultMetrics = new System.Collections.ArrayList(new string[]{
                Passed, 
                Failed, 
                Errors, 
                KnownIssues, 
                NotExecuted, 
                TotalTestCases
            });
            foreach (string key in Keys)
            {
                if (defaultMetrics.Contains(key))
                {
                    result[key] = this[key];
                }
            }
            return result;
        }

        /// <summary>
        /// The total leaves out errors. Example: passed 5, failed 2, errors 1, knownIssues 1,
        /// notExecuted 0 gives a total of 8.
        /// </summary>
        public static Metrics Create(int passed, int failed, int errors, int knownIssues, int notExecuted)
        {
            Metrics m = new Metrics();
            m[Passed] = passed;
            m[Failed] = failed;
            m[Errors] = errors;
            m[KnownIssues] = knownIssues;
            m[NotExecuted] = notExecuted;
            m[TotalTestCases] = passed + failed + knownIssues + notExecuted;
            return m;
        }
    }
}
