/*
 * Logging sink with seven levels, from Intern to Report, each offered as a plain and a _Message
 * variant that take a composite format string with arguments, plus Flush and a PluginName.
 */
namespace Dratalix.CS.ServiceApp
{
 /// <summary>
 /// The <see cref="ILogger"/>.
 /// </summary>
 	public interface ILogger
	{
		string PluginName { get; }

		void Intern(string _sFormat, params object[] _obj);
		void Intern_Message(string _sFormat, params object[] _obj);

		void Debug(string _sFormat, params object[] _obj);
		void Debug_Message(string _sFormat, params object[] _obj);

		void Info(string _sFormat, params object[] _obj);
		void Info_Message(string _sFormat, params object[] _obj);

		void Warning(string _sFormat, params object[] _obj);
		void Warning_Message(string _sFormat, params object[] _obj);

		void Error(string _sFormat, params object[] _obj);
		void Error_Message(string _sFormat, params object[] _obj);

		void Fatal(string _sFormat, params object[] _obj);
		void Fatal_Message(string _sFormat, params object[] _obj);

		void Report(string _sFormat, params object[] _obj);
		void Report_Message(string _sFormat, params object[] _obj);

		void Flush();
	}
}
