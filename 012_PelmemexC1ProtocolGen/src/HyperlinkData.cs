/*
 * Holds a named hyperlink; the default constructor starts both strings empty and the copy
 * constructor copies URL and Name.
 */
using System;

namespace Pelmemex.C1.ProtocolGen
{
  [Serializable()]
  public class HyperlinkData
  {
    public HyperlinkData()
    {
      URL = string.Empty;
      Name = string.Empty;
    }

    public HyperlinkData(HyperlinkData source)
    {
      URL = source.URL;
      Name = source.Name;
    }

    public string URL { get; set; }
    public string Name { get; set; }
  }
}
