/*
 * An XML element that is itself an ArrayList, carrying its element name and a separate ArrayList
 * of attributes; StStringPair is a serializable name and value string pair.
 */
using System; using System.Collections;
namespace Pelmemex.VelnoRia.Common
{
	[Serializable]
	public class CXMLElement : ArrayList
	{
		public CXMLElement( string strName )
		{
			m_strElementName = strName;
		}
		public string m_strElementName;
		public ArrayList m_arAttributes = new ArrayList();

	}

	[Serializable]
	public class StStringPair
	{
		public StStringPair() {}
		public string m_strName;
		public string m_strValue;
	}

}
