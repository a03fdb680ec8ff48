/*
 * Holds a decoder chosen by codec format, together with a MessageHandler that receives its
 * diagnostics. A usable context comes from Create. Create returns null for formats other than J2k
 * and Jp2, stores one object as both decoder and codec, and installs handlers that ignore every
 * message. The Set*Handler methods then replace those callbacks. The remaining methods forward to
 * the decoder, or return false without calling it when the context is not a decompressor, and
 * SetupDecoder, ReadHeader and DecodeTile also return false for a null argument. Dispose nulls the
 * decoder, encoder and handler, so no member may be used afterward.
 */
using System;

internal class DecoderContext : IDisposable
{
	private DecoderCore decoder;
	private EncoderCore encoder;
	private CodecCore codec;
	private MessageHandler messageHandler;
	private bool isDecompressor;

	public static bool IsSupported()
	{
		return true;
	}

	public bool SetInfoHandler(MessageHandler.MessageCallback callback, object userData)
	{
		messageHandler.infoCallback = callback;
		messageHandler.infoData = userData;
		return true;
	}

	public bool SetWarningHandler(MessageHandler.MessageCallback callback, object userData)
	{
		messageHandler.warningCallback = callback;
		messageHandler.warningData = userData;
		return true;
	}

	public bool SetErrorHandler(MessageHandler.MessageCallback callback, object userData)
	{
		messageHandler.errorCallback = callback;
		messageHandler.errorData = userData;
		return true;
	}

	public void Dispose()
	{
		if (isDecompressor)
		{
			decoder?.sk();
		}
		else
		{
			encoder?.sk();
		}
		decoder = null;
		encoder = null;
		messageHandler = null;
	}

	public static DecoderContext Create(CodecFormat format)
	{
		DecoderContext context = new DecoderContext();
		// Every context built here is a decompressor; encoder stays null.
		context.isDecompressor = true;
		switch (format)
		{
			case CodecFormat.J2k:
				DefaultDecoder defaultDecoder = DefaultDecoder.yo();
				context.decoder = defaultDecoder;
				context.codec = defaultDecoder;
				break;
			case CodecFormat.Jp2:
				BufferedDecoder bufferedDecoder = BufferedDecoder.acf(true);
				context.decoder = bufferedDecoder;
				context.codec = bufferedDecoder;
				break;
			default:
				return null;
		}
		context.messageHandler = MessageHandler.Create();
		return context;
	}

	public bool SetupDecoder(StreamInfo parameters)
	{
		if (parameters != null)
		{
			if (!isDecompressor)
			{
				messageHandler.Error("Codec provided to the opj_setup_decoder function is not a decompressor handler.\n");
				return false;
			}
			decoder.tv(parameters);
			return true;
		}
		return false;
	}

	public bool IsValidTileIndex(int tileIndex)
	{
		// Negatives are rejected before the cast, which would turn -1 into 4294967295.
		return tileIndex >= 0 && decoder.tz((uint)tileIndex);
	}

	public bool ReadHeader(Codestream stream, out TileInfo image)
	{
		// Cleared first, so image is null on every path that returns without calling the decoder.
		image = null;
		if (stream != null)
		{
			if (!isDecompressor)
			{
				messageHandler.Error("Codec provided to the opj_read_header function is not a decompressor handler.\n");
				return false;
			}
			return decoder.tt(stream, out image, messageHandler);
		}
		return false;
	}

	public bool SetDecodeRegion(TileInfo image, int startX, int startY, int endX, int endY)
	{
		if (!isDecompressor)
		{
			return false;
		}
		return decoder.tw(image, startX, startY, endX, endY, messageHandler);
	}

	public bool DecodeTile(Codestream stream, TileInfo image)
	{
		if (stream != null)
		{
			if (!isDecompressor)
			{
				return false;
			}
			return decoder.tu(stream, image, messageHandler);
		}
		return false;
	}
}
