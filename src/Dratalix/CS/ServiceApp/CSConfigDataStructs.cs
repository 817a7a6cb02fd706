using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Dratalix.CS.ServiceApp
{
	//
	// CSConfig, CSConfigData correspond with the following configuration layout:
	// 	<ConfigData>
	// 		<Sections>
	// 			<Section>
	// 				<Parameters>
	// 					<Parameter Value="xxx" />
	// 				</Parameters>
	// 			</Section>
	// 		</Sections>
	// 	</ConfigData>
	//

	[XmlRoot("ConfigData")]
	public class CSConfigData : ICloneable {
		/// <summary>
		/// Serialized as &lt;Sections&gt;&lt;Section .../&gt;&lt;/Sections&gt;; renaming these
		/// changes the file format and breaks existing files.
		/// </summary>
		[XmlArray("Sections"), XmlArrayItem("Section")]
		public CSSections Sections;

		/// <summary>
		/// Sections is never null after construction, so callers may use it without a check.
		/// </summary>
		public CSConfigData() { Sections = new CSSections(); }

		/// <summary>
		/// Copy constructor
		/// </summary>
		public CSConfigData(CSConfigData _configData)
		{ Sections = _configData.Sections.Copy(); }

		//
		// bool AddParameterToSection(CSSection _section, CSParameterBase _parameter)
		// 	Add new Parameter in given existing Section
		//
		public bool AddParameterToSection(CSSection _section, CSParameterBase _parameter)
		{
			if (_section == null)
				return false;

			if (_parameter == null)
				return false;

			return _section.AddParameter(_parameter);
		}

		//
		// bool AddParametersToSection(CSSection _section, List<CSParameterBase> _liParameters)
		// 	Add new Parameter range in given existing Section
		//
		public bool AddParametersToSection(CSSection _section, List<CSParameterBase> _liParameters)
		{
			if (_section == null)
				return false;

			if (_liParameters == null)
				return false;

			bool isSuccess = true;

			foreach (CSParameterBase param in _liParameters)
			{
				// Keeps going after a failure, so the valid parameters are still added; the result
				// is false if any one was null or a duplicate name.
				if (!AddParameterToSection(_section, param))
					isSuccess = false;
			}

			return isSuccess;
		}

		//
		// bool AddSection(CSSection _section)
		// 	Add new Section only, if a Section with the same name not already exists
		// 	Return value false, if Section exists already
		//
		public bool AddSection(CSSection _section) { return Sections.AddSection(_section); }

		/// <summary>
		/// Description: Clears configuration data
		/// </summary>
		public void Clear(bool _fDeep = false)
		{
			// A deep clear also empties each section object, which matters if callers still hold
			// references to them; a shallow clear only detaches them.
			if (_fDeep)
			{
				foreach (CSSection section in Sections)
				{
					section.Clear();
				}
			}
			Sections.Clear();
		}

		/// <summary>
		/// Implementation of 'ICloneable' interface
		/// </summary>
		public object Clone() { return new CSConfigData(this); }

		//
		// bool ContainsParameterByName(string _sSectionName, string _sParameterName)
		// 	Pruefen ob die Parameter eine bestimmte Bezeichnung vorhanden ist
		//
		public bool ContainsParameterByName(string _sSectionName, string _sParameterName)
		{ return Sections.ContainsParameterByName(_sSectionName, _sParameterName); }

		//
		// bool ContainsSectionByName(string _sSectionName)
		// 	Prueft ob es eine bestimmte Section vorhanden ist
		//
		public bool ContainsSectionByName(string _sSectionName) { return Sections.ContainsSectionByName(_sSectionName); }

		/// <summary>
		/// Throws NullReferenceException on null; the copy constructor also dereferences Sections
		/// without a check.
		/// </summary>
		public static CSConfigData Copy(CSConfigData _configData) { return _configData.Clone() as CSConfigData; }

		//
		// CSSection CreateAndAddSection(string _sSectionName)
		// 	Create new Section if there are no Sections with the same name
		// 	Return value Null, if Section already exists
		//
		public CSSection CreateAndAddSection(string _sSectionName) { return Sections.CreateAndAddSection(_sSectionName); }

		//
		// CSParameterBase GetParameterByName(string sSectionName, string sParamName)
		// 	Gets a Parameter by unique Section and Parameter name
		//
		public CSParameterBase GetParameterByName(string _sSectionName, string _sParamName)
		{ return Sections.GetParameterByName(_sSectionName, _sParamName); }

		//
		// CSSection GetSectionByName(string _sSectionName)
		// 	Gets Section by unique name
		//
		public CSSection GetSectionByName(string _sSectionName) { return Sections.GetSectionByName(_sSectionName); }

		/// <summary>
		/// Removes all unused sections and parameters
		/// </summary>
		/// <returns>Total number of removed items</returns>
		public int RemoveAllUnused() { return Sections.RemoveAllUnused(); }

		public bool SetParameterInSection(CSSection _section, CSParameterBase _parameter, bool _fAddIfNotExists)
		{ return Sections.SetParameterInSection(_section, _parameter, _fAddIfNotExists); }

		public bool SetParameterInSectionByName(string _sSectionName, CSParameterBase _parameter, bool _fAddIfNotExists)
		{ return Sections.SetParameterInSectionByName(_sSectionName, _parameter, _fAddIfNotExists); }
	};

	/// <summary>
	/// Each concrete parameter type must be listed here, or XmlSerializer can neither write nor
	/// read it through the base-typed list.
	/// </summary>
	[XmlInclude(typeof(CSParameterBool))]
	[XmlInclude(typeof(CSParameterDouble))]
	[XmlInclude(typeof(CSParameterLong))]
	[XmlInclude(typeof(CSParameterString))]
	public abstract class CSParameterBase : ICloneable {
		//================================================================================
		#region Init
		//================================================================================

		private string m_sName;
		/// <summary>
		/// Each flag has an Init* property for XmlSerializer and a getter-only property for code,
		/// so code cannot change them after load.
		/// </summary>
		private bool m_fIsReadOnly;
		private bool m_fIsVisible;
		/// <summary>
		/// Not serialized; every loaded parameter starts unused and is kept by RemoveAllUnused only
		/// after a lookup or set marks it.
		/// </summary>
		private bool m_fIsUsed;

		//================================================================================
		#endregion Init
		//================================================================================
		#region Properties
		//================================================================================

		[XmlAttribute("Name")]
		public string InitName { get { return m_sName; } set { m_sName = value; } }
		/// <summary>
		/// Ignored so the name is written once, as the Name attribute through InitName.
		/// </summary>
		[XmlIgnore]
		public string Name { get { return m_sName; } }

		[XmlAttribute("IsReadOnly")]
		public bool InitIsReadOnly { get { return m_fIsReadOnly; } set { m_fIsReadOnly = value; } }
		[XmlIgnore]
		public bool IsReadOnly { get { return m_fIsReadOnly; } }

		[XmlAttribute("IsVisible")]
		public bool InitIsVisible { get { return m_fIsVisible; } set { m_fIsVisible = value; } }
		[XmlIgnore]
		public bool IsVisible { get { return m_fIsVisible; } }

		/// <summary>
		/// Runtime-only marker used to decide what pruning removes.
		/// </summary>
		[XmlIgnore]
		public bool IsUsed { get { return m_fIsUsed; } set { m_fIsUsed = value; } }

		//================================================================================
		#endregion Properties
		//================================================================================
		#region (Public) methods
		//================================================================================

		/// <summary>
		/// Default constructor
		/// </summary>
		public CSParameterBase() : this(string.Empty, false, false, false) { }

		/// <summary>
		/// Parametrized constructor 1
		/// </summary>
		public CSParameterBase(string _sName, bool _fIsReadOnly, bool _fIsVisible, bool _fIsUsed)
		{
			m_sName = _sName;
			m_fIsReadOnly = _fIsReadOnly;
			m_fIsVisible = _fIsVisible;
			m_fIsUsed = _fIsUsed;
		}

		/// <summary>
		/// Implementation of 'ICloneable' interface
		/// </summary>
		public abstract object Clone();

		//================================================================================
		#endregion (Public) methods
		//================================================================================
		#region (Public, Event, Callback) methods
		//================================================================================

		public event PropertyChangedEventHandler ParameterChanged;

		#endregion (Public, Event, Callback) methods
		//================================================================================
		#region (Protected) methods
		//================================================================================

		/// <summary>
		/// Wrapper method - Event
		/// </summary>
		/// <param name="info"></param>
		protected virtual void NotifyPropertyChanged(string _sInfo) { ParameterChanged?.Invoke(this, new PropertyChangedEventArgs(_sInfo)); }

		//================================================================================
		#endregion (Protected) methods
		//================================================================================
	}

	/// <summary>
	/// T must map to an XML attribute type, since the value is written as the Value attribute.
	/// </summary>
	public abstract class CSParameter<T> : CSParameterBase {
		protected T m_Value;

		/// <summary>
		/// Used by XmlSerializer; it bypasses the read-only check, validation and change
		/// notification that Value applies.
		/// </summary>
		[XmlAttribute("Value")]
		public T InitValue
		{
			get { return m_Value; }
			set { m_Value = value; }
		}
		[XmlIgnore]
		public T Value
		{
			get { return m_Value; }
			set { SetValue(value); }
		}

		//================================================================================

		public CSParameter() : base(string.Empty, false, false, false) { }

		public CSParameter(string _sName, bool _fIsReadOnly, bool _fIsVisible, T _value) :
			this(_sName, _fIsReadOnly, _fIsVisible, false, _value)
		{ }

		public CSParameter(string _sName, bool _fIsReadOnly, bool _fIsVisible, bool _fIsUsed, T _value) :
			base(_sName, _fIsReadOnly, _fIsVisible, _fIsUsed)
		{ m_Value = _value; }

		//================================================================================

		/// <summary>
		/// Checks if Setting of (new) member value is enabled
		/// </summary>
		protected bool CheckValueAccess()
		{
			// A read-only parameter throws MemberAccessException here, so the
			// InvalidOperationException in SetValue is never reached.
			bool isValueAccessAllowed = !IsReadOnly;
			if (!isValueAccessAllowed)
				throw new MemberAccessException();

			return isValueAccessAllowed;
		}

		/// <summary>
		/// Initializes (new) member value, if value is valid
		/// </summary>
		protected void SetValue(T _value)
		{
			if (CheckValueAccess())
			{
				if (IsValidValue(_value))
				{
					m_Value = _value;
					// Raised only after the value is stored and validated; an invalid value throws
					// ArgumentOutOfRangeException and leaves the old value.
					base.NotifyPropertyChanged("Value");
					return;
				}
				throw new ArgumentOutOfRangeException();
			}

			throw new InvalidOperationException();
		}

		/// <summary>
		/// Returns true, if value is valid
		/// </summary>
		public abstract bool IsValidValue(T _value);
	};

	/// <summary>
	/// Names are unique only when items are added through AddParameter or SetParameter; plain List
	/// methods and deserialization do not check.
	/// </summary>
	public class CSParameters : List<CSParameterBase> {
		public CSParameters() { }

		/// <summary>
		/// Parametrized constructor 1
		/// </summary>
		public CSParameters(List<CSParameterBase> _liParameters) { AddRange(_liParameters); }

		/// <summary>
		/// Adds a new Parameter to the list, if a Parameter with the same name not already exists
		/// </summary>
		/// <returns>Return value True, if Parameter was added</returns>
		public bool AddParameter(CSParameterBase _parameter)
		{
			if (_parameter == null)
				return false;

			bool isAdded = false;

			// Checked by name only; two different parameter objects with the same name count as
			// duplicates.
			if (!ContainsParameterByName(_parameter.Name))
			{
				Add(_parameter);
				isAdded = true;
			}

			return isAdded;
		}

		/// <summary>
		/// Pruefen ob die Parameter eine bestimmte Parameter vorhanden ist
		/// </summary>
		public bool ContainsParameterByName(string _sParamName)
		{
			// Null or empty names never match, even if a parameter with an empty name is stored.
			if (string.IsNullOrEmpty(_sParamName))
				return false;

			bool fIsParameterPresent = false;

			foreach (CSParameterBase param in this)
			{
				if (param.Name == _sParamName)
				{
					fIsParameterPresent = true;
					break;
				}
			}

			return fIsParameterPresent;
		}

		/// <summary>
		/// Description: Makes deep copy of this object
		/// </summary>
		public CSParameters Copy()
		{
			CSParameters cloneParameters = new CSParameters();

			foreach (CSParameterBase param in this)
			{
				// Relies on each subclass Clone producing a deep copy; a null from Clone would be
				// stored as is.
				cloneParameters.Add(param.Clone() as CSParameterBase);
			}

			return cloneParameters;
		}

		/// <summary>
		/// Gets a Parameter by unique Parameter name
		/// </summary>
		public CSParameterBase GetParameterByName(string _sParamName)
		{
			if (string.IsNullOrEmpty(_sParamName))
				return null;

			CSParameterBase resultParameter = null;

			foreach (CSParameterBase param in this)
			{
				if (param.Name == _sParamName)
				{
					resultParameter = param;
					// A lookup counts as use: any read through here keeps the parameter from being
					// pruned.
					param.IsUsed = true;
					break;
				}
			}

			return resultParameter;
		}

		/// <summary>
		/// Removes all unused parameters
		/// </summary>
		/// <returns>Total number of removed items</returns>
		public int RemoveAllUnused()
		{
			// Removes every parameter not looked up or set since load or creation; a parameter
			// found by name always counts as used.
			return RemoveAll(param => { return (!param.IsUsed); });
		}

		/// <summary>
		/// Checks whether given parameter exists and adds it, if requested and not present
		/// </summary>
		/// <returns>Return value True, if parameter exists or was added.</returns>
		public bool SetParameter(CSParameterBase _parameter, bool _fAddIfNotExists)
		{
			bool isSuccess = false;

			if (_parameter == null)
				return false;

			// Marks an existing parameter used but never copies the new value or flags into it;
			// _parameter is discarded in that case.
			if (GetParameterByName(_parameter.Name) != null)
			{
				isSuccess = true;
			}
			else if (_fAddIfNotExists)
			{
				// A newly added parameter is marked used at once so the next prune does not drop
				// it.
				_parameter.IsUsed = true;
				Add(_parameter);
				isSuccess = true;
			}

			return isSuccess;
		}
	};

	public class CSSection : ICloneable {
		/// <summary>
		/// Serialized as an attribute; a section without it loads with a null Name, which lookups
		/// never match.
		/// </summary>
		[XmlAttribute]
		public string Name;

		[XmlArray("Parameters"), XmlArrayItem("Parameter")]
		public CSParameters Parameters;

		/// <summary>
		/// Runtime-only; set through GetParameterByName or SetParameter, and unset sections are
		/// removed whole by pruning.
		/// </summary>
		[XmlIgnore]
		public bool IsUsed { get; set; }

		public CSSection() : this(string.Empty, null) { }

		public CSSection(string _sName, List<CSParameterBase> _liParameters) : this(_sName, _liParameters, false) { }

		/// <summary>
		/// Copy constructor
		/// </summary>
		public CSSection(CSSection _section) : this(string.Copy(_section.Name), _section.Parameters.Copy(), _section.IsUsed) { }

		/// <summary>
		/// Overloaded constructor
		/// </summary>
		/// <param name="name"></param>
		/// <param name="parameters"></param>
		/// <param name="_fIsUsed"></param>
		public CSSection(string _sName, List<CSParameterBase> _liParameters, bool _fIsUsed)
		{
			Name = _sName;
			// Copies the list into a new CSParameters, but the parameter objects themselves are
			// shared with the caller.
			Parameters = _liParameters != null ? new CSParameters(_liParameters) : new CSParameters();
			IsUsed = _fIsUsed;
		}

		/// <summary>
		/// Add new Parameter only, if a Parameter with the same name not already exists
		/// </summary>
		/// <returns>True, if Parameter was added</returns>
		public bool AddParameter(CSParameterBase _parameter) { return Parameters.AddParameter(_parameter); }

		/// <summary>
		/// Clears configuration section
		/// </summary>
		public void Clear()
		{
			Name = string.Empty;
			Parameters.Clear();
			IsUsed = false;
		}

		/// <summary>
		/// Checks if a special Paramter is present in this Section
		/// </summary>
		public bool ContainsParameterByName(string _sParamName) { return Parameters.ContainsParameterByName(_sParamName); }

		/// <summary>
		/// Returns a Parameter by a given name
		/// </summary>
		public CSParameterBase GetParameterByName(string _sParamName)
		{
			CSParameterBase parameter = Parameters.GetParameterByName(_sParamName);

			// A section becomes used only when one of its parameters is found, not when the
			// section itself is looked up by name.
			if (parameter != null)
				IsUsed = true;

			return parameter;
		}

		/// <summary>
		/// Implementation of 'ICloneable' interface
		/// </summary>
		public object Clone() { return new CSSection(this); }

		public static CSSection Copy(CSSection _section) { return _section.Clone() as CSSection; }

		/// <summary>
		/// Removes all unused parameters in this Section object
		/// </summary>
		/// <returns>Total number of removed items</returns>
		public int RemoveAllUnused() { return Parameters.RemoveAllUnused(); }

		/// <summary>
		/// Set Parameter in this section Section object
		/// </summary>
		public bool SetParameter(CSParameterBase _parameter, bool _fAddIfNotExists)
		{
			bool fIsSuccess = Parameters.SetParameter(_parameter, _fAddIfNotExists);

			// Passes when the parameter was added or already present, since SetParameter marks the
			// existing one used; the section follows.
			if ((fIsSuccess) &&
				(!IsUsed))
				IsUsed = true;

			return fIsSuccess;
		}
	};

	public class CSSections : List<CSSection> {
		public CSSections() { }

		/// <summary>
		/// Adds a Section only, if a Section with the same name not already exists
		/// </summary>
		/// <returns>True, if Section was added</returns>
		public bool AddSection(CSSection _section)
		{
			if (_section == null)
				return false;

			bool isAdded = false;

			if (!ContainsSectionByName(_section.Name))
			{
				Add(_section);
				isAdded = true;
			}

			return isAdded;
		}

		/// <summary>
		/// Checks if the array has a parameter with a specific name
		/// </summary>
		public bool ContainsParameterByName(string _sSectionName, string _sParamName)
		{
			if (string.IsNullOrEmpty(_sSectionName))
				return false;

			if (string.IsNullOrEmpty(_sParamName))
				return false;

			bool fIsParameterPresent = false;
			CSSection section = GetSectionByName(_sSectionName);

			if (section != null)
				fIsParameterPresent = section.ContainsParameterByName(_sParamName);

			return fIsParameterPresent;
		}

		/// <summary>
		/// Checks if the array has a section with a specific name
		/// </summary>
		public bool ContainsSectionByName(string _sSectionName)
		{
			if (GetSectionByName(_sSectionName) == null)
				return false;

			return true;
		}

		/// <summary>
		/// Makes deep copy of this object
		/// </summary>
		public CSSections Copy()
		{
			CSSections cloneSections = new CSSections();

			foreach (CSSection section in this)
			{
				cloneSections.Add(CSSection.Copy(section));
			}

			return cloneSections;
		}

		/// <summary>
		/// Create new Section if there are no Sections with the same name
		/// </summary>
		/// <returns>Null, if Section already exists</returns>
		public CSSection CreateAndAddSection(string _sSectionName)
		{
			if (string.IsNullOrEmpty(_sSectionName))
				return null;

			CSSection result = null;

			if (!ContainsSectionByName(_sSectionName))
			{
				result = new CSSection(_sSectionName, new List<CSParameterBase>());
				Add(result);
			}

			return result;
		}

		/// <summary>
		/// Return Section by unique Section name (using 'GetSectionByName()').
		/// If no Section exists -> Create new Section.
		/// </summary>
		/// <returns>Gets existing Section of _section OR Null if _section is null</returns>
		public CSSection GetOrAddSection(CSSection _section)
		{
			// Returns the stored section with the same name, which may be a different object than
			// _section.
			if (_section == null)
				return null;

			CSSection result = GetSectionByName(_section.Name);

			if (result == null)
			{
				// AddSection cannot fail here since the name was just not found, except for a null
				// or empty name, which never matches and so is added.
				if (AddSection(_section)) {
					result = _section;
				}
			}

			return result;
		}

		/// <summary>
		/// Return Section by unique Section name (using 'GetSectionByName()').
		/// If Section does not exist -> Create new Section.
		/// </summary>
		/// <returns>Gets Section or Null</returns>
		public CSSection GetOrCreateSectionByName(string _sSectionName)
		{
			if (string.IsNullOrEmpty(_sSectionName))
				return null;

			CSSection result = GetSectionByName(_sSectionName);

			if (result == null)
			{
				// Created unused; it stays only if a parameter set or looked up in it marks it
				// used.
				result = new CSSection(_sSectionName, null);
				Add(result);
			}

			return result;
		}

		/// <summary>
		/// Returns Parameter by Section and Parameter name
		/// </summary>
		public CSParameterBase GetParameterByName(string _sSectionName, string _sParamName)
		{
			if (string.IsNullOrEmpty(_sSectionName))
				return null;

			if (string.IsNullOrEmpty(_sParamName))
				return null;

			CSParameterBase resultParam = null;
			// Sections are found by their exact name with ordinal comparison; the first match wins
			// if duplicates exist.
			CSSection section = GetSectionByName(_sSectionName);

			if (section != null)
				resultParam = section.GetParameterByName(_sParamName);

			return resultParam;
		}

		/// <summary>
		/// Returns a Section by its unique section name
		/// </summary>
		/// <returns>Null, of Section does not exist</returns>
		public CSSection GetSectionByName(string _sSectionName)
		{
			// Null or empty names never match, so sections with such names can only be reached by
			// iterating the list.
			if (string.IsNullOrEmpty(_sSectionName))
				return null;

			CSSection result = null;

			foreach (CSSection section in this)
			{
				if (section.Name == _sSectionName)
				{
					result = section;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Removes all unused sections and parameters
		/// </summary>
		/// <returns>Total number of removed items</returns>
		public int RemoveAllUnused()
		{
			// Unused sections are removed first, so their parameters are not counted; e.g. 2
			// unused sections of 5 parameters each plus 1 unused parameter in a kept section
			// returns 3.
			int count = RemoveAll(se => { return (!se.IsUsed); });

			foreach (CSSection section in this)
			{
				count += section.RemoveAllUnused();
			}

			return count;
		}

		/// <summary>
		/// Sets new configuration item if there is not an item already
		/// </summary>
		public bool SetParameterInSection(CSSection _section, CSParameterBase _parameter, bool _fAddIfNotExists)
		{
			bool fIsSuccess = false;

			if (_section == null)
				return false;

			if (_parameter == null)
				return false;

			CSSection section;
			// With adding disabled, a missing section or parameter makes this return false and
			// nothing is created.
			if (_fAddIfNotExists)
				section = GetOrAddSection(_section);
			else
				section = GetSectionByName(_section.Name);

			if (section != null)
				fIsSuccess = section.SetParameter(_parameter, _fAddIfNotExists);

			return fIsSuccess;
		}

		/// <summary>
		/// Convenience for 'SetParameterInSection()'.
		/// Sets new parameter if there is not an item already.
		/// </summary>
		public bool SetParameterInSectionByName(string _sSectionName, CSParameterBase _parameter, bool _fAddIfNotExists)
		{
			bool fIsSuccess = false;

			if (string.IsNullOrEmpty(_sSectionName))
				return false;

			if (_parameter == null)
				return false;

			CSSection section;
			if (_fAddIfNotExists)
				section = GetOrCreateSectionByName(_sSectionName);
			else
				section = GetSectionByName(_sSectionName);

			if (section != null)
				fIsSuccess = section.SetParameter(_parameter, _fAddIfNotExists);

			return fIsSuccess;
		}
	};
}
