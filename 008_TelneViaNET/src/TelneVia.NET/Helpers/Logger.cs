/*
 * Hands out NLog loggers by name, each writing to its own log file. One shared
 * LoggingConfiguration is created on the first get, and each logger is cached in a static
 * dictionary. A repeat request for the same name returns the cached logger.
 */
using System.Collections.Generic;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace TelneVia
{
	public class Logger
	{

		const string DEFAULT_LOG_NAME = "App";
		const string LOG_FOLDER = "Log";

		static LoggingConfiguration config;
		static Dictionary<string, NLog.Logger> loggers = new Dictionary<string, NLog.Logger>();

		/// <summary>
		/// The first call for a name fixes its folder. Later calls with a different loggerPath
		/// return the cached logger unchanged.
		/// </summary>
		public static NLog.Logger get(string loggerName = DEFAULT_LOG_NAME, string loggerPath = LOG_FOLDER)
		{
			if (config == null)
			{
				init();
			}

			if (!loggers.ContainsKey(loggerName))
			{
				createLogger(loggerName, loggerPath);
			}

			return loggers[loggerName];
		}

		public static void log(string msg)
		{
			var logger = get(DEFAULT_LOG_NAME, LOG_FOLDER);
			logger.Info(msg);
		}

		public static string getLogPath(string name, string loggerPath = LOG_FOLDER)
		{
			return Path.Combine(loggerPath, name + ".log");
		}

		private static void createLogger(string loggerName, string loggerPath)
		{
			// The file rolls over at 5 MB (5 × 1024 × 1024 bytes), and at most 5 archives are
			// kept.
			FileTarget target = new FileTarget(loggerName)
			{
				FileName = getLogPath(loggerName, loggerPath),

				ArchiveAboveSize = 5 * 1024 * 1024,
				MaxArchiveFiles = 5,
			};


			config.AddRuleForAllLevels(target, loggerName);
			// Reconfiguring makes loggers that already exist pick up the new rule.
			LogManager.ReconfigExistingLoggers();

			loggers[loggerName] = LogManager.GetLogger(loggerName);
		}


		private static void init()
		{
			config = new LoggingConfiguration();

			// Installs the empty configuration. Rules added to it later take effect through
			// ReconfigExistingLoggers.
			LogManager.Configuration = config;
		}

	}
}
