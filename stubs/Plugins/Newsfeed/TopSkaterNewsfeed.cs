// Stand-in for the newsfeed SDK: messages come from newsfeed_messages.json beside it, read state is kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class TopSkaterNewsfeed
{
	public class Message
	{
		public string id;
		public bool urgent;
		public string text;
	}

	class MessageFile
	{
		public List<Message> messages = new List<Message>();
	}

	public static readonly string messagesPath = Path.Combine(AppContext.BaseDirectory, "Plugins", "Newsfeed", "newsfeed_messages.json");

	private static TopSkaterNewsfeed instance;

	public static TopSkaterNewsfeed Instance
	{
		get
		{
			if (instance == null)
				instance = new TopSkaterNewsfeed();
			return instance;
		}
	}

	public List<Message> messages;

	TopSkaterNewsfeed()
	{
		var options = new JsonSerializerOptions { IncludeFields = true };
		messages = JsonSerializer.Deserialize<MessageFile>(File.ReadAllText(messagesPath), options).messages;
	}

	static string ReadKey(Message message)
	{
		return "newsfeed_read_" + message.id;
	}

	public bool IsRead(Message message)
	{
		return PlayerPrefs.GetInt(ReadKey(message), 0) == 1;
	}

	void Show(Message message)
	{
		Debug.Log("Newsfeed" + (message.urgent ? " [urgent]: " : ": ") + message.text);
		PlayerPrefs.SetInt(ReadKey(message), 1);
	}

	public bool AreThereShowableUrgents()
	{
		foreach (Message message in messages)
		{
			if (message.urgent && !IsRead(message))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Shows the unread urgent messages and marks them read.
	/// </summary>
	public void ShowUrgentBoard()
	{
		foreach (Message message in messages)
		{
			if (message.urgent && !IsRead(message))
				Show(message);
		}
	}

	public int GetUnreadMessagesCount()
	{
		int count = 0;
		foreach (Message message in messages)
		{
			if (!IsRead(message))
				count++;
		}
		return count;
	}

	/// <summary>
	/// Shows every message and marks them all read.
	/// </summary>
	public void ShowBoard()
	{
		foreach (Message message in messages)
			Show(message);
	}
}
