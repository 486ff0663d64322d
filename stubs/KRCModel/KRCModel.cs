// Stand-in for the controller model of the robot controller's HMI (outside code): the model the HMI
// hands its plug-ins, with the language texts, the message window and the log book, plus the
// command map entries. Only the members LogView and the example host use.
using System;
using System.Collections.Generic;
using BelneVel.KRCModel.Language;
using BelneVel.KRCModel.Messages;

namespace BelneVel.KRCModel
{
	public interface IKRCModel
	{
		LanguageHandler Language { get; }
		MessageHandler Messages { get; }
		LogBook LogBook { get; }
	}

	public class KRCModel : IKRCModel
	{
		#region Fields

		LanguageHandler language;
		MessageHandler messages;
		LogBook logBook = new LogBook();

		#endregion

		public KRCModel(string textFolder)
		{
			language = new LanguageHandler(textFolder);
			messages = new MessageHandler(language);
		}

		public LanguageHandler Language
		{
			get { return language; }
		}

		public MessageHandler Messages
		{
			get { return messages; }
		}

		public LogBook LogBook
		{
			get { return logBook; }
		}
	}

	/// <summary>
	/// The controller's log book: entries are kept in memory.
	/// </summary>
	public class LogBook
	{
		List<LogData> entries = new List<LogData>();

		public LogData CreateLog(LogData.LogClasses cls, LogData.LogTypes type, string source, uint id, string module, string key, string[] parameters)
		{
			return new LogData(cls, type, source, id, module, key, parameters);
		}

		public void Add(LogData d)
		{
			lock (entries)
			{
				entries.Add(d);
			}
		}

		public class LogData
		{
			public enum LogClasses { Meldung }
			public enum LogTypes { Userdef }

			public LogData(LogClasses cls, LogTypes type, string source, uint id, string module, string key, string[] parameters)
			{
				Class = cls;
				Type = type;
				Source = source;
				Id = id;
				Module = module;
				Key = key;
				Parameters = parameters;
			}

			public LogClasses Class { get; private set; }
			public LogTypes Type { get; private set; }
			public string Source { get; private set; }
			public uint Id { get; private set; }
			public string Module { get; private set; }
			public string Key { get; private set; }
			public string[] Parameters { get; private set; }
		}
	}
}

namespace BelneVel.KRCModel.Commands
{
	/// <summary>
	/// One soft-key command of a plug-in's command map and the handler the HMI runs for it.
	/// </summary>
	public class CommandItem
	{
		public delegate void CommandDelegate(object[] args);

		short command;
		CommandDelegate handler;

		public CommandItem(short command, CommandDelegate handler)
		{
			this.command = command;
			this.handler = handler;
		}

		public short Command
		{
			get { return command; }
		}

		public CommandDelegate Handler
		{
			get { return handler; }
		}
	}
}
