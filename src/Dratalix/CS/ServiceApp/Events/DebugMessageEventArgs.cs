using System;

namespace Dratalix.CS.ServiceApp.Events
{
	/// <summary>
	/// Event arguments to inform Debug View of status update.
	/// </summary>
	public class DebugMessageEventArgs : EventArgs
	{
		#region Fields
		
		/// <summary>
		/// The C# style format specifier
		/// </summary>
		private readonly string m_sFormat;

		/// <summary>
		/// The arguments
		/// </summary>
		private readonly object[] m_obj;

		#endregion
		#region Constructors

		/// <summary>
		/// Create an new Debug Message Event Args instance.
		/// </summary>
		/// <param name="_sFormat"> The C# style format specifier. </param>
		/// <param name="_obj"> The arguments. </param>
		public DebugMessageEventArgs(string _sFormat, object[] _obj)
		{
			m_sFormat = _sFormat;
			m_obj = _obj;
		}
		
		#endregion
		#region Properties
		
		/// <summary>
		/// Gets the C# style format specifier.
		/// </summary>
		public string Format
		{
			get { return m_sFormat; }
		}

		/// <summary>
		/// Gets the arguments.
		/// </summary>
		public object[] Obj
		{
			get { return m_obj; }
		}
		
		#endregion
	}
}
