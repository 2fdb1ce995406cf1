/*
 * One row of a scenario table: a keyword, a name, data cells and a comment. Rows can be cloned, so
 * a copy can be changed without touching a stored row.
 */
using System;

namespace TAF
{
    public class TestScenarioRow : ICloneable
    {
		public string Keyword="";
        public string Name="";
        /// <summary>
        /// Five cells by default; ComposeTextLine reads indexes 0 to 4.
        /// </summary>
        public string[] Data = new string[]{"", "", "", "", ""};
        public string Comment="";

		public TestScenarioRow()
		{ 
		}
		public TestScenarioRow(string keyword, string name)
			: this()
        {
            this.Keyword = keyword;
            this.Name = name;
        }
        public TestScenarioRow(string keyword, string name, string data1)
			: this(keyword, name)
        {
            this.Data[0] = data1;
        }
		
		
        /// <summary>
        /// Builds a new Data array and copies each entry, so changing a cell of the clone leaves
        /// the original as it was.
        /// </summary>
        public object Clone()
        {
            TestScenarioRow r = new TestScenarioRow(this.Keyword, this.Name);
			for (int i = 0; i < this.Data.Length; i++)
			{
				r.Data[i] = this.Data[i];
			}
            r.Comment = this.Comment;
            return r;
        }
    }
}
