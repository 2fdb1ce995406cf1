using System;
using System.Collections.Generic;
using TAF.Readers;

namespace TAF.Yaml
{
	/// <summary>
	/// Reads a test suite written in YAML: a sequence of mappings, one a test,
	/// with the keys Configuration, ScenarioName, ExecuteBefore, ExecuteAfter, TestCases.
	/// </summary>
	public class YamlTestSuiteReader : ITestSuiteReader
	{
		Sequence tests;

		public YamlTestSuiteReader(string filename)
		{
			tests = new YamlReader(filename).ReadSequence();
		}

		public TestInfo ReadRow()
		{
			// No sequence, or no mapping left, gives null, which ends the rows.
			Mapping test = tests != null ? tests.ReadMapping() : null;
			if (test == null)
				return null;
			TestInfo info = new TestInfo();
			foreach (KeyValuePair<string, object> parameter in test)
				info.Update(parameter.Key, parameter.Value.ToString());
			return info;
		}

		public TimeSpan Timeout
		{
			// Always the default timeout, whatever the suite holds.
			get { return TimeSpan.Parse(Running.Timeout.DEFAULT); }
		}

		public void Dispose()
		{
		}
	}
}
