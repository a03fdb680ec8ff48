/// <summary>
/// Routes formatted diagnostics to per-level callbacks, each with its own user object. Error,
/// Warning and Info call Dispatch with levels 1, 2 and 4, and any other level finds no callback.
/// Dispatch returns false only when the chosen callback is null. A null format returns true without
/// invoking the callback. Otherwise the text comes from string.Format, so braces in a message act
/// as format items. Create installs a do-nothing callback for every level.
/// </summary>
internal class MessageHandler
{
	public delegate void MessageCallback(string message, object userData);

	public object errorData;

	public object warningData;

	public object infoData;

	public MessageCallback errorCallback;

	public MessageCallback warningCallback;

	public MessageCallback infoCallback;

	public bool Dispatch(int level, string format, params object[] args)
	{
		MessageCallback callback = null;
		object userData = null;
		switch (level)
		{
			case 1:
				callback = errorCallback;
				userData = errorData;
				break;
			case 2:
				callback = warningCallback;
				userData = warningData;
				break;
			case 4:
				callback = infoCallback;
				userData = infoData;
				break;
		}
		if (callback == null)
		{
			return false;
		}
		if (format != null)
		{
			string text = string.Format(format, args);
			callback(text, userData);
		}
		return true;
	}

	public bool Info(string format, params object[] args)
	{
		return Dispatch(4, format, args);
	}

	public bool Warning(string format, params object[] args)
	{
		return Dispatch(2, format, args);
	}

	public bool Error(string format, params object[] args)
	{
		return Dispatch(1, format, args);
	}

	public static MessageHandler Create()
	{
		MessageHandler handler = new MessageHandler();
		handler.errorData = null;
		handler.warningData = null;
		handler.infoData = null;
		handler.errorCallback = IgnoreMessage;
		handler.infoCallback = IgnoreMessage;
		handler.warningCallback = IgnoreMessage;
		return handler;
	}

	private static void IgnoreMessage(string message, object userData)
	{
	}
}
