/*
 * Holds a name and a possibly multi-line text, which StreamLogWriter frames with asterisks.
 */
namespace Logger
{
  public class LogHeader
  {
    private string header;
    private string name;

    public string Header { get { return header; } set { header = value; } }
    public string Name { get { return name; } set { name = value; } }
  }
}
