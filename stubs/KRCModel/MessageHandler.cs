// Stand-in for the HMI's message window model (outside code): the messages a plug-in sends, which
// the host lists with their translated texts until they are removed. Thread-safe.
using System;
using System.Collections.Generic;
using BelneVel.KRCModel.Language;

namespace BelneVel.KRCModel.Messages
{
	public class MessageHandler
	{
		LanguageHandler language;
		List<MessageData> items = new List<MessageData>();

		/// <summary>
		/// Raised on Add and Remove, on the thread that did it.
		/// </summary>
		public event EventHandler Changed;

		public MessageHandler(LanguageHandler language)
		{
			this.language = language;
		}

		public MessageData CreateMessage(MessageData.MessageTypes type, string source, int id, string module, string key, string[] parameters)
		{
			return new MessageData(this, type, source, id, module, key, parameters);
		}

		public DialogData CreateDialog(string source, int id, string module, string key, string[] answers)
		{
			return new DialogData(this, source, id, module, key, answers);
		}

		public MessageData Add(MessageData m)
		{
			lock (items)
			{
				items.Add(m);
			}
			OnChanged();
			return m;
		}

		public MessageData[] Items
		{
			get { lock (items) return items.ToArray(); }
		}

		internal LanguageHandler Language
		{
			get { return language; }
		}

		internal void Remove(MessageData m)
		{
			bool removed;
			lock (items)
			{
				removed = items.Remove(m);
			}
			if (removed)
			{
				OnChanged();
			}
		}

		private void OnChanged()
		{
			EventHandler changed = Changed;
			if (changed != null)
			{
				changed(this, EventArgs.Empty);
			}
		}
	}

	public class MessageData
	{
		public enum MessageTypes { Info, State, Quit }

		MessageHandler handler;

		internal MessageData(MessageHandler handler, MessageTypes type, string source, int id, string module, string key, string[] parameters)
		{
			this.handler = handler;
			Type = type;
			Source = source;
			Id = id;
			Module = module;
			Key = key;
			Parameters = parameters ?? new string[0];
		}

		public MessageTypes Type { get; private set; }
		public string Source { get; private set; }
		public int Id { get; private set; }
		public string Module { get; private set; }
		public string Key { get; private set; }
		public string[] Parameters { get; private set; }

		/// <summary>
		/// The text in the current language.
		/// </summary>
		public string Text
		{
			get { return handler.Language.GetLanguageString(Module, Key, Parameters); }
		}

		public void Remove()
		{
			handler.Remove(this);
		}
	}

	public class DialogData : MessageData
	{
		internal DialogData(MessageHandler handler, string source, int id, string module, string key, string[] answers)
			: base(handler, MessageTypes.Quit, source, id, module, key, null)
		{
			Answers = answers ?? new string[0];
		}

		public string[] Answers { get; private set; }
	}
}
