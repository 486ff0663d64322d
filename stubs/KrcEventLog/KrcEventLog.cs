// Stand-in for the controller's event log reader BelneVel.KrcEventLog (outside code): reads the
// Windows event log "KRC" of machineName through System.Diagnostics.EventLog (under Mono:
// MONO_EVENTLOG_TYPE=local:DIR keeps it in files).
//
// Encoding of an entry: Source, InstanceId = MessageNo, CategoryNumber = LogCategory value,
// EntryType Information/Warning/Error = LogType, TimeGenerated = GeneratedTime, and the
// replacement strings [0] DBModuleName, [1] DBKey, [2] DBShortKey, [3] Optional ("" = none),
// [4] k = number of Parameters (decimal), [5..5+k) Parameters, the rest DBParameters.
// Missing trailing strings count as "" (k as 0).
//
// Buffer overrun: an entry of its own, told apart by its Source "BufferOverrun" (any category,
// type and strings). It is never listed; every entry older than it (lower index) comes with
// AfterBufferOverrun = true, or, with stopReadingWhenOneBufferOverruns, reading ends there.
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;

namespace BelneVel.KrcEventLog
{
	#region Enums and constants

	public enum LogCategory
	{
		Boot			= 0x100,
		User			= 0x200,
		Process			= 0x400,
		System			= 0x800,
		Installation	= 0x1000
	}

	public enum LogType
	{
		Information		= 1,
		Warning			= 2,
		Error			= 4
	}

	public sealed class Log
	{
		private Log()
		{
		}

		public const string LogName = "KRC";
		public const string BufferOverrunSource = "BufferOverrun";
		// [0] sortable form, [1] display form.
		public static readonly string[] timeStampFormat = new string[] { "yyyy-MM-dd HH:mm:ss", "dd.MM.yyyy HH:mm:ss" };
	}

	#endregion

	#region LogItem

	public class LogItem
	{
		public readonly DateTime GeneratedTime;
		public readonly string Source;
		public readonly int MessageNo;
		public readonly LogCategory Category;
		public readonly LogType Type;
		public readonly string DBModuleName;
		public readonly string DBKey;
		public readonly string DBShortKey;
		public readonly string Optional;
		public readonly string[] Parameters;
		public readonly string[] DBParameters;
		public readonly bool AfterBufferOverrun;

		internal LogItem(EventLogEntry entry, LogType type, bool afterBufferOverrun)
		{
			string[] strings = entry.ReplacementStrings;
			GeneratedTime = entry.TimeGenerated;
			Source = entry.Source;
			MessageNo = (int)entry.InstanceId;
			Category = (LogCategory)entry.CategoryNumber;
			Type = type;
			DBModuleName = At(strings, 0);
			DBKey = At(strings, 1);
			DBShortKey = At(strings, 2);
			Optional = At(strings, 3);
			int count;
			if (!int.TryParse(At(strings, 4), NumberStyles.Integer, CultureInfo.InvariantCulture, out count) || count < 0)
			{
				count = 0;
			}
			Parameters = new string[count];
			for (int i = 0; i < count; i++)
			{
				Parameters[i] = At(strings, 5 + i);
			}
			DBParameters = new string[Math.Max(0, strings.Length - 5 - count)];
			for (int i = 0; i < DBParameters.Length; i++)
			{
				DBParameters[i] = At(strings, 5 + count + i);
			}
			AfterBufferOverrun = afterBufferOverrun;
		}

		private static string At(string[] strings, int index)
		{
			return index < strings.Length && strings[index] != null ? strings[index] : String.Empty;
		}
	}

	#endregion

	#region Reader

	public class EventLogReader
	{
		private string machineName;
		private int filter;
		private bool stopReadingWhenOneBufferOverruns;

		public EventLogReader(string machineName, int filter, bool stopReadingWhenOneBufferOverruns)
		{
			this.machineName = machineName;
			this.filter = filter;
			this.stopReadingWhenOneBufferOverruns = stopReadingWhenOneBufferOverruns;
		}

		/// <summary>
		/// The entries matching the filter as LogItems, newest (highest index) first, read lazily:
		/// one event log entry per MoveNext until one matches.
		/// </summary>
		public IEnumerable Entries
		{
			get { return Read(); }
		}

		private IEnumerable Read()
		{
			using (EventLog eventLog = new EventLog(Log.LogName, machineName))
			{
				bool afterBufferOverrun = false;
				for (int index = eventLog.Entries.Count - 1; index >= 0; index--)
				{
					EventLogEntry entry = eventLog.Entries[index];
					if (entry.Source == Log.BufferOverrunSource)
					{
						if (stopReadingWhenOneBufferOverruns)
						{
							yield break;
						}
						afterBufferOverrun = true;
						continue;
					}
					LogType type = GetLogType(entry.EntryType);
					if ((filter & entry.CategoryNumber) != 0 && (filter & (int)type) != 0)
					{
						yield return new LogItem(entry, type, afterBufferOverrun);
					}
				}
			}
		}

		private static LogType GetLogType(EventLogEntryType entryType)
		{
			switch (entryType)
			{
				case EventLogEntryType.Error:
					return LogType.Error;
				case EventLogEntryType.Warning:
					return LogType.Warning;
				case EventLogEntryType.Information:
					return LogType.Information;
				default:
					// Audit entries match no type bit and so are never listed.
					return 0;
			}
		}
	}

	public sealed class LogEntriesEnumerator
	{
		private LogEntriesEnumerator()
		{
		}

		/// <summary>
		/// How many entries EventLogReader.Entries yields for the same arguments.
		/// </summary>
		public static int GetMaxNrOfEntries(string machineName, int filter, bool stopReadingWhenOneBufferOverruns)
		{
			int count = 0;
			foreach (LogItem logItem in new EventLogReader(machineName, filter, stopReadingWhenOneBufferOverruns).Entries)
			{
				count++;
			}
			return count;
		}
	}

	#endregion
}
