/*
 * Contract for writing info, warning and error messages, optionally with an exception.
 */
using System;

namespace LogManager
{
	public interface ILogger
	{
		void Info(String message);
		void Warning(String message);
		void Error(String message);
		void Error(Exception ex, String message);
	}
}
