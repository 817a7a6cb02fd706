using System;
using System.Xml.Serialization;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Class <c>CSParameterLong</c> models a parameter for 64-Bit signed integer numbers.
    /// </summary>
    [XmlTypeAttribute("Long")]
    public class CSParameterLong : CSParameter<long>
    {
        #region members
        /// <summary>
        /// <c>lMinValue</c> defines smallest accepted value for this parameter.
        /// </summary>
        private long m_lMinValue;

        /// <summary>
        /// <c>lMaxValue</c> defines biggest accepted value for this parameter.
        /// </summary>
        private long m_lMaxValue;
        #endregion

        /// <summary>
        /// Min value for serialization
        /// </summary>
        [XmlAttribute("MinValue")]
        public long InitMinValue { get { return m_lMinValue; } set { m_lMinValue = value; } }

        /// <summary>
        /// Min value
        /// </summary>
        [XmlIgnore]
        public long MinValue { get { return m_lMinValue; } }

        /// <summary>
        /// Max value for serialization
        /// </summary>
        [XmlAttribute("MaxValue")]
        public long InitMaxValue { get { return m_lMaxValue; } set { m_lMaxValue = value; } }

        /// <summary>
        /// Max value
        /// </summary>
        [XmlIgnore]
        public long MaxValue { get { return m_lMaxValue; } }

        /// <summary>
        /// Default constructor needed for (de)serialization
        /// </summary>
        public CSParameterLong() :
            this(string.Empty, false, false, 0, 0, 0)
        {
        }

        #region constructors/destructors
        /// <summary>
        /// Class <c>CSParameter </c> models a config parameter for ints
        /// </summary>
        /// <param name="_sName">Name of the configuration</param>
        /// <param name="_fIsReadOnly">Determines if this config parameter is readonly</param>
        /// <param name="_fIsVisible">Determines if this config parameter is visible</param>
        /// <param name="_lValue">Value of the configuration</param>
        /// <param name="_lMinValue">Min value of the configuration</param>
        /// <param name="_lMaxValue">Max Value of the configuration</param>
        public CSParameterLong(string _sName, bool _fIsReadOnly, bool _fIsVisible, long _lValue, long _lMinValue, long _lMaxValue)
            : base(_sName, _fIsReadOnly, _fIsVisible, _lValue)
        {
            // The bounds must be set before the range check below, because the base constructor
            // runs first and the fields are still zero at that point.
            m_lMinValue = _lMinValue;
            m_lMaxValue = _lMaxValue;

            // Rejects a start value outside [min, max]; for example, value 81 with bounds 1..80
            // throws.
            if (!this.IsValidValue(_lValue))
            {
                // Thrown after the base constructor has run, so no partly built instance is handed
                // out.
                throw new ArgumentOutOfRangeException(); ;
            }
        }

        /// <summary>
        /// Class <c>CSParameter</c> is a copy construcotr for ints configuration parameters
        /// </summary>
        /// <param name="_parameter">Parameter that is copied</param>
        public CSParameterLong(CSParameterLong _parameter)
            : base(String.Copy(_parameter.Name), _parameter.IsReadOnly, _parameter.IsVisible, _parameter.IsUsed,  _parameter.Value)
        {
            // The copy constructor skips the range check because the source instance already
            // passed it or was filled by deserialization.
            m_lMinValue = _parameter.MinValue;
            m_lMaxValue = _parameter.MaxValue;
        }
        #endregion

        #region implement abstract methods
        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>New Clone parameter</returns>
        public override object Clone()
        {
            // Builds a new instance through the copy constructor, so name, flags, the used state,
            // value and bounds are all carried over.
            return new CSParameterLong(this);
        }

        /// <summary>
        /// Copy
        /// </summary>
        /// <param name="_param"></param>
        /// <returns></returns>
        public static new CSParameterLong Copy(CSParameterLong _param)
        {
            // Returns null when the clone is not a CSParameterLong; a null argument throws a
            // NullReferenceException.
            return _param.Clone() as CSParameterLong;
        }

        /// <summary>
        /// Method <c> isValidValue</c> checks if passed value is valid
        /// </summary>
        /// <param name="_lValue">Value to check if it is valid</param>
        /// <returns>True if valid value</returns>
        public override bool IsValidValue(long _lValue)
        {
            // Both bounds are inclusive. When min is greater than max, no value passes and the
            // constructor always throws.
            return !((_lValue < m_lMinValue) || (_lValue > m_lMaxValue));
        }
        #endregion
    }

    /// <summary>
    /// Class <c>CSParameterDouble</c> models a parameter for a double precision floating point number.
    /// </summary>
    [XmlTypeAttribute("Double")]
    public class CSParameterDouble : CSParameter<double>
    {
        #region members
        /// <summary>
        /// <c>dMinValue</c> defines smallest accepted value for this parameter.
        /// </summary>
        private double m_dMinValue;

        /// <summary>
        /// <c>dMaxValue</c> defines biggest accepted value for this parameter.
        /// </summary>
        private double m_dMaxValue;
        #endregion

        /// <summary>
        /// Min value for serialization
        /// </summary>
        [XmlAttribute("MinValue")]
        public double InitMinValue { get { return m_dMinValue; } set { m_dMinValue = value; } }

        /// <summary>
        /// Min value
        /// </summary>
        [XmlIgnore]
        public double MinValue { get { return m_dMinValue; } }

        /// <summary>
        /// Max value for serialization
        /// </summary>
        [XmlAttribute("MaxValue")]
        public double InitMaxValue { get { return m_dMaxValue; } set { m_dMaxValue = value; } }

        /// <summary>
        /// Max value
        /// </summary>
        [XmlIgnore]
        public double MaxValue { get { return m_dMaxValue; } }

        /// <summary>
        /// Default constructor needed for (de)serialization
        /// </summary>
        public CSParameterDouble() :
            this(string.Empty, false, false, 0, 0, 0)
        {
        }

        #region constructors/destructors
        /// <summary>
        /// Class <c>CSParameter </c> models a config parameter for doubles
        /// </summary>
        /// <param name="_sName">Name of the configuration</param>
        /// <param name="_fIsReadOnly">Determines if this config parameter is readonly</param>
        /// <param name="_fIsVisible">Determines if this config parameter is visible</param>
        /// <param name="_dValue">Value of the configuration</param>
        /// <param name="_dMinValue">Min value of the configuration</param>
        /// <param name="_dMaxValue">Max Value of the configuration</param>
        public CSParameterDouble(string _sName, bool _fIsReadOnly, bool _fIsVisible, double _dValue, double _dMinValue, double _dMaxValue)
            : base(_sName, _fIsReadOnly, _fIsVisible, _dValue)
        {
            // The bounds are assigned before validation because the base constructor has already
            // stored the value.
            m_dMinValue = _dMinValue;
            m_dMaxValue = _dMaxValue;

            // The bounds are inclusive. A NaN value compares false against both bounds, so it is
            // accepted.
            if (!this.IsValidValue(_dValue))
            {
                // The parameterless constructor passes 0 with bounds 0..0, so it never reaches
                // this throw.
                throw new ArgumentOutOfRangeException(); ;
            }
        }

        /// <summary>
        /// Class <c>CSParameter</c> is a copy construcotr for double configuration parameters
        /// </summary>
        /// <param name="_parameter">Parameter that is copied</param>
        public CSParameterDouble(CSParameterDouble _parameter)
            : base(String.Copy(_parameter.Name), _parameter.IsReadOnly, _parameter.IsVisible, _parameter.IsUsed, _parameter.Value)
        {
            // Bounds are copied without validating the value again.
            m_dMinValue = _parameter.MinValue;
            m_dMaxValue = _parameter.MaxValue;
        }
        #endregion

        #region implement abstract methods
        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>New Clone parameter</returns>
        public override object Clone()
        {
            // Builds the copy with the copy constructor, which keeps IsUsed; the range-checking
            // constructor does not set it.
            return new CSParameterDouble(this);
        }

        /// <summary>
        /// Copy
        /// </summary>
        /// <param name="_param"></param>
        /// <returns></returns>
        public static new CSParameterDouble Copy(CSParameterDouble _param)
        {
            // Gives null if the clone has another runtime type.
            return _param.Clone() as CSParameterDouble;
        }

        /// <summary>
        /// Method <c> isValidValue</c> checks if passed value is valid
        /// </summary>
        /// <param name="_dValue">Value to check if it is valid</param>
        /// <returns>True if valid value</returns>
        public override bool IsValidValue(double _dValue)
        {
            // With bounds 0.5..2.0, the value 2.0 is valid and 2.0001 is not.
            return !((_dValue < m_dMinValue) || (_dValue > m_dMaxValue));
        }
        #endregion
    }

    /// <summary>
    /// Class <c>CSParameterBool</c> models a parameter for a boolean.
    /// </summary>
    [XmlTypeAttribute("Bool")]
    public class CSParameterBool : CSParameter<bool>
    {
        /// <summary>
        /// Default constructor needed for (de)serialization
        /// </summary>
        public CSParameterBool() :
            this(string.Empty, false, false, false)
        {
        }

        #region constructors/destructors
        /// <summary>
        /// Class <c>CSParameter </c> models a config parameter for booleans
        /// </summary>
        /// <param name="_sName">Name of the configuration</param>
        /// <param name="_fIsReadOnly">Determines if this config parameter is readonly</param>
        /// <param name="_fIsVisible">Determines if this config parameter is visible</param>
        /// <param name="_fValue">Value of the configuration</param>
        public CSParameterBool(string _sName, bool _fIsReadOnly, bool _fIsVisible, bool _fValue)
            : base(_sName, _fIsReadOnly, _fIsVisible, _fValue)
        {
        }

        /// <summary>
        /// Class <c>CSParameter</c> is a copy construcotr for booleans configuration parameters
        /// </summary>
        /// <param name="_parameter">Parameter that is copied</param>
        public CSParameterBool(CSParameterBool _parameter)
            : base(String.Copy(_parameter.Name), _parameter.IsReadOnly, _parameter.IsVisible, _parameter.IsUsed, _parameter.Value)
        {
        }
        #endregion

        #region implement abstract methods
        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>New Clone parameter</returns>
        public override object Clone()
        {
            // Carries over name, flags, IsUsed and the value.
            return new CSParameterBool(this);
        }

        /// <summary>
        /// Copy
        /// </summary>
        /// <param name="_param"></param>
        /// <returns></returns>
        public static new CSParameterBool Copy(CSParameterBool _param)
        {
            // Gives null if the clone has another runtime type; a null argument throws.
            return _param.Clone() as CSParameterBool;
        }

        /// <summary>
        /// Method <c> isValidValue</c> checks if passed value is valid
        /// </summary>
        /// <param name="_fValue">Value to check if it is valid</param>
        /// <returns>True if valid value</returns>
        public override bool IsValidValue(bool _fValue)
        {
            // Every boolean is accepted, so this parameter type has no bounds.
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Class <c>CSParameterString</c> models a parameter for a character string, a serie of characters.
    /// </summary>
    [XmlTypeAttribute("String")]
    public class CSParameterString : CSParameter<string>
    {
        #region members
        /// <summary>
        /// <c>nMinLength</c> defines character count smallest accepted for this parameter.
        /// </summary>
        private int m_nMinLength;

        /// <summary>
        /// <c>nMaxLength</c> defines biggest accepted character count for this parameter.
        /// </summary>
        private int m_nMaxLength;
        #endregion

        /// <summary>
        /// Minlength for serialization
        /// </summary>
        [XmlAttribute("MinLength")]
        public int InitMinLength { get { return m_nMinLength; } set { m_nMinLength = value; } }

        /// <summary>
        /// Minlength
        /// </summary>
        [XmlIgnore]
        public int MinLength { get { return m_nMinLength; } }

        /// <summary>
        /// Maxlength for serialization
        /// </summary>
        [XmlAttribute("MaxLength")]
        public int InitMaxLength { get { return m_nMaxLength; } set { m_nMaxLength = value; } }

        /// <summary>
        /// Maxlength
        /// </summary>
        [XmlIgnore]
        public int MaxLength { get { return m_nMaxLength; } }

        /// <summary>
        /// Default constructor needed for (de)serialization
        /// </summary>
        public CSParameterString() :
            this(string.Empty, false, false, string.Empty, 0, 0)
        {
        }

        #region constructors/destructors
        /// <summary>
        /// Class <c>CSParameter</c> models a config parameter for strings
        /// </summary>
        /// <param name="_sName">Name of the configuration</param>
        /// <param name="_fIsReadOnly">Determines if this config parameter is readonly</param>
        /// <param name="_fIsVisible">Determines if this config parameter is visible</param>
        /// <param name="_sValue">Value of the configuration</param>
        /// <param name="_nMinLength">Min length of the configuration</param>
        /// <param name="_nMaxLength">Max length of the configuration</param>
        public CSParameterString(string _sName, bool _fIsReadOnly, bool _fIsVisible, string _sValue, int _nMinLength, int _nMaxLength)
            : base(_sName, _fIsReadOnly, _fIsVisible, _sValue)
        {
            // The length limits must be set before the check below, for the same reason as the
            // numeric bounds.
            m_nMinLength = _nMinLength;
            m_nMaxLength = _nMaxLength;
            // A null value or a length outside [min, max] throws. The parameterless constructor
            // uses the empty string with limits 0..0, which passes.
            if (!this.IsValidValue(_sValue))
            {
                // For example, the value "abc" with MaxLength 2 throws here.
                throw new ArgumentOutOfRangeException(); ;
            }
        }

        /// <summary>
        /// Class <c>CSParameter</c> is a copy construcotr for string configuration parameters
        /// </summary>
        /// <param name="_parameter">Parameter that is copied</param>
        public CSParameterString(CSParameterString _parameter)
            : base(String.Copy(_parameter.Name), _parameter.IsReadOnly, _parameter.IsVisible, _parameter.IsUsed, String.Copy(_parameter.Value))
        {
            // The lengths are copied without validating again. String.Copy of the source value
            // throws if that value is null.
            m_nMinLength = _parameter.MinLength;
            m_nMaxLength = _parameter.MaxLength;
        }
        #endregion

        #region implement abstract methods
        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>New Clone parameter</returns>
        public override object Clone()
        {
            // Uses the copy constructor, which takes a separate copy of both the name and the
            // value strings.
            return new CSParameterString(this);
        }

        /// <summary>
        /// Copy
        /// </summary>
        /// <param name="_param"></param>
        /// <returns></returns>
        public static new CSParameterString Copy(CSParameterString _param)
        {
            // Gives null if the clone has another runtime type.
            return _param.Clone() as CSParameterString;
        }

        /// <summary>
        /// Method <c> isValidValue</c> checks if passed value is valid
        /// </summary>
        /// <param name="_sValue">Value to check if it is valid</param>
        /// <returns>True if valid value</returns>
        public override bool IsValidValue(string _sValue)
        {
            // Null is always invalid, even when MinLength is 0. Limits count UTF-16 code units,
            // not visible characters.
            return ((_sValue != null) && (_sValue.Length >= m_nMinLength) && (_sValue.Length <= m_nMaxLength));
        }
        #endregion
    }
}
