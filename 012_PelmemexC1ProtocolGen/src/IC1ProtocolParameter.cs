/*
 * Declares the contract for a named protocol parameter: its caption and field, a value with
 * optional minimum and maximum bounds, visibility and read-only flags, typed views of the value,
 * cloning, and writing itself as an XML element for a given output folder.
 */
using System;
using System.Xml.Linq;

namespace Pelmemex.C1.ProtocolGen
{
	public interface IC1ProtocolParameter
	{
		string Name
		{
			get; set;
		}

		string Caption
		{
			get; set;
		}

		string Field
		{
			get; set;
		}

		object Value
		{
			get; set;
		}

		object MinValue
		{
			get; set;
		}

		object MaxValue
		{
			get; set;
		}

		Type ParameterType
		{
			get;
		}

		bool ReadOnly
		{
			get; set;
		}

		bool Visible
		{
			get; set;
		}

		bool UseRange
		{
			get; set;
		}

		IC1ProtocolParameter Clone();

		int Int32Value
		{
			get;
		}

		bool BoolValue
		{
			get;
		}

		string StringValue
		{
			get;
		}

		decimal DecimalValue
		{
			get;
		}

		double DoubleValue
		{
			get;
		}

		XElement CreateXMLTemplate(string outputFolder);
	}
}
