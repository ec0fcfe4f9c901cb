/*
 * Turns one XML parameter element into a typed protocol parameter. Child elements supply the type,
 * name, caption, field, read-only flag, value and optional bounds. The Type text picks int,
 * string, bool, double or decimal, and the numeric types use the bounded constructor only when
 * both MinValue and MaxValue are present.
 */
using System;
using System.Xml.Linq;

namespace Pelmemex.C1.ProtocolGen
{
  public static class C1ProtocolParameterFactory
  {
    /// <summary>
    /// Returns null when Type matches none of the five known names; a missing Type element throws,
    /// because ToUpper is then called on a null string.
    /// </summary>
    public static IC1ProtocolParameter ReadXMLTemplate(XElement parameterElement)
    {
      // Explicit XElement casts give null for a missing child element, so Name, Caption and Field
      // may be null here.
      string strType = (string)parameterElement.Element("Type");
      string name = (string)parameterElement.Element("Name");
      string caption = (string)parameterElement.Element("Caption");
      string field = (string)parameterElement.Element("Field");

      // A blank caption, e.g. whitespace only, falls back to the parameter name.
      if (string.IsNullOrWhiteSpace(caption))
      {
        caption = name;
      }

      // ReadOnly is optional and defaults to false when the element is absent.
      bool readOnly = ((bool?)parameterElement.Element("ReadOnly") ?? false);
      IC1ProtocolParameter p = null;
      // Type is compared upper-cased, so "int", "Int" and "INT" all match.
      if (strType.ToUpper() == "INT")
      {
        int? minValue = ((int?)parameterElement.Element("MinValue"));
        int? maxValue = ((int?)parameterElement.Element("MaxValue"));
        // Value is required for every type except string: a non-nullable cast of a missing element
        // throws ArgumentNullException, and unparseable text throws FormatException.
        int value = (int)parameterElement.Element("Value");
        // A single bound, e.g. MinValue without MaxValue, is ignored and the unbounded constructor
        // is used.
        if (minValue.HasValue && maxValue.HasValue)
        {
          p = new C1ProtocolParameter<int>(
          name,
          caption,
          field,
          readOnly,
          value,
          minValue.Value,
          maxValue.Value
          );
        }
        else
        {
          p = new C1ProtocolParameter<int>(
            name,
            caption,
            field,
            readOnly,
            value
            );
        }
      }
      else if (strType.ToUpper() == "STRING")
      {
        // A missing Value element gives a null string value rather than an exception.
        string value = (string)parameterElement.Element("Value");
        p = new C1ProtocolParameter<string>(
        name,
        caption,
        field,
        readOnly,
        value
        );
      }
      else if (strType.ToUpper() == "BOOL")
      {
        bool value = (bool)parameterElement.Element("Value");
        p = new C1ProtocolParameter<bool>(
        name,
        caption,
        field,
        readOnly,
        value
        );
      }
      else if (strType.ToUpper() == "DOUBLE")
      {
        double? minValue = (double?)parameterElement.Element("MinValue");
        double? maxValue = (double?)parameterElement.Element("MaxValue");
        double value = (double)parameterElement.Element("Value");

        if (minValue.HasValue && maxValue.HasValue)
        {
          p = new C1ProtocolParameter<double>(
          name,
          caption,
          field,
          readOnly,
          value,
          minValue.Value,
          maxValue.Value
          );
        }
        else
        {
          p = new C1ProtocolParameter<double>(
            name,
            caption,
            field,
            readOnly,
            value
            );
        }
      }
      else if (strType.ToUpper() == "DECIMAL")
      {
        decimal? minValue = (decimal?)parameterElement.Element("MinValue");
        decimal? maxValue = (decimal?)parameterElement.Element("MaxValue");
        decimal value = (decimal)parameterElement.Element("Value");
        if (minValue.HasValue && maxValue.HasValue)
        {
          p = new C1ProtocolParameter<decimal>(
          name,
          caption,
          field,
          readOnly,
          value,
          minValue.Value,
          maxValue.Value
          );
        }
        else
        {
          p = new C1ProtocolParameter<decimal>(
            name,
            caption,
            field,
            readOnly,
            value
            );
        }
      }
      return p;
    }
  }
}
