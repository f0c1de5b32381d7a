/*
 * Holds the parse result for one switch; ThereIs starts false and PostStrings starts as an empty
 * list.
 */
using System.Collections;

namespace SevenZip.CommandLineParser
{
	public class SwitchResult
	{
		public bool ThereIs { get; set; }
		public bool WithMinus { get; set; }
		public ArrayList PostStrings { get; set; } = new ArrayList();
		public int PostCharIndex { get; set; }
		public SwitchResult()
		{
			ThereIs = false;
		}
	}
}
