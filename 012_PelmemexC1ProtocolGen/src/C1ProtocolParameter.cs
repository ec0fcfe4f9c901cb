using System;
using System.Linq;
using System.Xml.Linq;

namespace Pelmemex.C1.ProtocolGen
{
    /// <summary>
    /// Generic class makes it easier to instance protocol parameters of differing types
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
	public class C1ProtocolParameter<T> : IC1ProtocolParameter
	{
        /// <summary>
        /// The parameter value right now
        /// </summary>
        protected T paramValue = default(T);

        /// <summary>
        /// Maximum allowed value of the param (for ints at least)
        /// </summary>
		protected T        maxValue = default(T);

        protected T        minValue = default(T);

        /// <summary>
        /// Default constructor
        /// </summary>
		public C1ProtocolParameter()
        {
            this.Visible = true;
            this.Caption = string.Empty;
            this.Name = string.Empty;
            this.ReadOnly = false;
            this.UseRange = false;
        }

        /// <summary>
        /// Inject parameter details from another parameter.
        /// </summary>
        /// <param name="src">protocol parameter(C1ProtocolParameter) we are inheriting from</param>
		public C1ProtocolParameter(C1ProtocolParameter<T> src)
		{
            this.Visible = src.Visible;
            this.Field = src.Field;
            this.ReadOnly = src.ReadOnly;
            this.UseRange = src.UseRange;
            this.Caption = src.Caption;
            this.Name = src.Name;
            // For string and the value types supported here, this copy shares no mutable state
            // with the source.
            this.paramValue = src.paramValue;
            this.minValue = src.minValue;
            // Reads through MaxValue, which boxes to object, so the dynamic cast is needed to
            // bring it back to T; minValue on the line above is copied directly with no
            // conversion.
            this.maxValue = (dynamic)src.MaxValue;
        }

        /// <summary>
        /// Preferred constructor, takes all the needed info for a generic parameter.
        /// </summary>
        /// <param name="name">Verbose name for our param</param>
        /// <param name="caption">GUI label (i.e. text next to edit box)</param>
        /// <param name="field">blind filename field for this type of parameter</param>
        /// <param name="readOnly">if true, disallow user editing param through GUI</param>
        /// <param name="value">generic typed value for this paramete.r</param>
		public C1ProtocolParameter(string name, string caption, string field, bool readOnly, T value)
        {
            this.Visible = true;
            this.Field = field;
            this.Caption = caption;
            this.Name = name;
            // Goes through the Value setter rather than assigning paramValue, so the value is
            // converted to T (for example 3.7 for an int parameter becomes 4, since
            // Convert.ToInt32 rounds to even).
            this.Value = value;
            this.ReadOnly = readOnly;
            this.UseRange = false;
        }

        /// <summary>
        /// This constructor sets up a generic parameter but also initializes a range of allowable values.
        /// Must be float-number derived type (int, decimal, or double, basically)
        /// </summary>
        /// <param name="name">Verbose name for our param</param>
        /// <param name="caption">GUI label (i.e. text next to edit box)</param>
        /// <param name="field">blind filename field for this type of parameter</param>
        /// <param name="readOnly">if true, disallow user editing param through GUI</param>
        /// <param name="value">generic typed value for this parameter</param>
        /// <param name="min">minimum value for this parameter</param>
        /// <param name="max">maximum value for this parameter</param>
        public C1ProtocolParameter(string name, string caption, string field, bool readOnly, T value, T min, T max)
        {
            this.Visible = true;
            this.Field = field;
            this.Caption = caption;
            this.Name = name;
            this.minValue = min;
            this.maxValue = max;
            // Value is set after min and max, but the setter does not clamp against them; UseRange
            // only controls whether the bounds are written out.
            this.Value = value;
            this.ReadOnly = readOnly;
            this.UseRange = true;
        }

        /// <summary>
        /// Clone this parameter.
        /// </summary>
        /// <returns>new parameter (as it's base interface, of course)</returns>
        public IC1ProtocolParameter Clone()
        {
            // The copy keeps Visible, ReadOnly and UseRange as well as the range, unlike the
            // name-and-value constructor, which resets Visible to true.
            return new C1ProtocolParameter<T>(this);
        }

        /// <summary>
        /// We need to output a protocol that contains parameters.  This function creates an xml node that describes this
        /// parameter.
        /// </summary>
        /// <param name="outputFolder">path to place the blf file that we might create (only needed for derived types like a lyophilized reagent profile)</param>
        /// <returns>An XML node that has this parameter's entire configuration data encoded as XML</returns>
        public XElement CreateXMLTemplate(string outputFolder)
        {
            XElement result =
                new XElement("Parameter",
                    new XElement("Name", this.Name),
                    new XElement("Caption", this.Caption),
                    new XElement("Field", this.Field),
                    new XElement("ReadOnly", this.ReadOnly)
                    );

            // Added outside the initial element list so that Value always follows ReadOnly;
            // consumers that read by position depend on this order.
            result.Add(new XElement("Value", this.Value));

            // Without UseRange, MinValue and MaxValue are omitted entirely rather than written as
            // default(T).
            if (this.UseRange)
            {
                result.Add(new XElement("MinValue", this.MinValue));
                result.Add(new XElement("MaxValue", this.MaxValue));
            }

            // Any T outside these five types gets no Type element, so readers must tolerate its
            // absence.
            if (typeof(T) == typeof(int))
                result.Add(new XElement("Type", "INT"));
            else if (typeof(T) == typeof(bool))
                result.Add(new XElement("Type", "BOOL"));
            else if (typeof(T) == typeof(decimal))
                result.Add(new XElement("Type", "DECIMAL"));
            else if (typeof(T) == typeof(double))
                result.Add(new XElement("Type", "DOUBLE"));
            else if (typeof(T) == typeof(string))
                result.Add(new XElement("Type", "STRING"));

            return result;
        }

        /// <summary>
        /// Verbose long name for this param.  
        /// </summary>
		public string Name { get; set; }

        /// <summary>
        /// The field for the below-the-hood template generation corresponding to this kind of param.
        /// </summary>
		public string Field { get; set; }

        /// <summary>
        /// GUI facing short descriptive label for this parameter (i.e. label for the GUI edit box)
        /// </summary>
		public string Caption { get; set; }

        /// <summary>
        /// report this generic parameter's expected type
        /// </summary>
		public System.Type ParameterType
		{
			get { return typeof(T); }
		}

        /// <summary>
        /// fetch current param value as a 32-bit int.
        /// </summary>
		public int Int32Value
        {
            get
            {
                int result = 0;
                try
                {
                    // A null check only matters for string, the one reference type the setter
                    // stores; value types never hit it.
                    if (paramValue != null)
                    {
                        // Convert.ToInt32 rounds doubles and decimals to even, so 2.5 reads as 2
                        // and 3.5 as 4; overflow or a non-numeric string falls through to 0.
                        result = Convert.ToInt32(paramValue);
                    }
                }
                catch { }
                return result;
            }
        }

        /// <summary>
        /// fetch current param value as a bool
        /// </summary>
		public bool BoolValue
        {
            get
            {
                bool result = false;
                try
                {
                    if (paramValue != null)
                    {
                        // Numeric values convert as nonzero to true; a string must be "True" or
                        // "False" in any case, and anything else yields false.
                        result = Convert.ToBoolean(paramValue);
                    }
                }
                catch { }
                return result;
            }
        }

        /// <summary>
        /// fetch current param value as a string
        /// </summary>
        public string StringValue
        {
            get
            {
                string result = null;
                try
                {
                    if (paramValue != null)
                    {
                        // Numbers are formatted with the current culture, so 1.5 may read as
                        // "1,5".
                        result = paramValue.ToString();
                    }
                }
                catch { }
                return result;
            }
        }

        /// <summary>
        /// fetch current param value as a decimal
        /// </summary>
        public decimal DecimalValue
        {
            get
            {
                decimal result = 0;
                try
                {
                    if (paramValue != null)
                    {
                        // Doubles outside the decimal range and non-numeric strings are swallowed
                        // and read as 0.
                        result = Convert.ToDecimal(paramValue);
                    }
                }
                catch { }
                return result;
            }
        }

        /// <summary>
        /// fetch current param value as a double
        /// </summary>
        public double DoubleValue
        {
            get
            {
                double result = 0;
                try
                {
                    if (paramValue != null)
                    {
                        result = Convert.ToDouble(paramValue);
                    }
                }
                catch { }
                return result;
            }
        }

        /// <summary>
        /// get or set param value as a generic object on the heap.
        /// </summary>
        public object Value
        {
            get { return paramValue; }
            set 
            {
                // A failed conversion of a non-null value is rethrown and the old value is kept,
                // so a bad input such as "abc" for an int parameter raises an error; a null
                // that cannot be converted resets the value to default(T).
                try
                {
                    // have to do this to avoid complications with conversions
                    if (typeof(T)==typeof(int))
                        paramValue = (dynamic)(Convert.ToInt32(value));
                    else if (typeof(T)==typeof(bool))
                        paramValue = (dynamic)(Convert.ToBoolean(value));
                    else if (typeof(T)==typeof(decimal))
                        paramValue = (dynamic)(Convert.ToDecimal(value));
                    else if (typeof(T)==typeof(double))
                        paramValue = (dynamic)(Convert.ToDouble(value));
                    else if (typeof(T)==typeof(string))
                        paramValue = (dynamic)(value.ToString());
                }
                catch
                {
                    if (value != null)
                        throw;
                    paramValue = default(T);
                }
            }
        }

        /// <summary>
        /// Users can prevent user-edits of value, if true
        /// </summary>
		public bool ReadOnly { get; set; }

        /// <summary>
        /// Users can hide this parameter as well, if true
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// If using max or min value to constrain data, this must be true
        /// </summary>
        public bool UseRange { get; set; }

        /// <summary>
        /// maximum allowed value, only relevant to number-styles parameters
        /// </summary>
        public object MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                // The dynamic cast converts at run time, so an incompatible value throws here,
                // since this setter has no catch like Value's.
                this.maxValue = (dynamic)value;
            }
        }

        /// <summary>
        /// minimum allowed value, only relevant to number-styles parameters.
        /// </summary>
        public object MinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                // Same run-time conversion as MaxValue; a value of the wrong type throws rather
                // than falling back to default(T).
                this.minValue = (dynamic)value;
            }
        }
	}
}
