/*
 * Two small data holders for command-line switches: CommandForm pairs an ID string with a
 * post-string flag, and CommandSubCharsSet pairs a character string with an empty-allowed flag.
 */
namespace SevenZip.CommandLineParser
{
  public class CommandForm
  {
		public string IDString { get; set; }
		public bool PostStringMode { get; set; }

		public CommandForm(string idString, bool postStringMode)
    {
      IDString = idString;
      PostStringMode = postStringMode;
    }
  }

  class CommandSubCharsSet
  {
    public string Chars = "";
    public bool EmptyAllowed = false;
  }
}
