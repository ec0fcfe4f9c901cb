/*
 * LogWriter subclass with no members, so it behaves exactly like LogWriter.
 */
namespace Logger
{
  public class DBLogWriter : LogWriter
  {
  }
}
