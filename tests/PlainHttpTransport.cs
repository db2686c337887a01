/*
 * Supplies a synchronous request-reply HTTP transport for a WCF binding. The binding element
 * builds only IRequestChannel factories, and each factory gives all its channels one SOAP 1.1
 * UTF-8 encoder. Each Request writes the encoded message behind hand-built HTTP headers, reads
 * until the server closes, then separates the headers from the body and decodes the body with that
 * encoder. No state is kept between requests, so open, close and abort have nothing to do, and
 * every asynchronous path throws NotSupportedException.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;

/// <summary>
/// The test client's HTTP transport: each request is posted on a connection of its own and its
/// answer read to the end on the calling thread. Under WCF's own HTTP transport, Mono's
/// HttpWebRequest now and then never completes a call whose answer has fully arrived, and the
/// call waits until it times out.
/// </summary>
internal sealed class PlainHttpTransport : TransportBindingElement
{
    public PlainHttpTransport()
    {
    }

    /// <summary>
    /// Used by Clone; the base constructor copies the settings of the element being cloned.
    /// </summary>
    private PlainHttpTransport(PlainHttpTransport other)
        : base(other)
    {
    }

    public override string Scheme
    {
        get { return "http"; }
    }

    public override BindingElement Clone()
    {
        return new PlainHttpTransport(this);
    }

    public override bool CanBuildChannelFactory<TChannel>(BindingContext context)
    {
        // Any other channel shape is declined.
        return typeof(TChannel) == typeof(IRequestChannel);
    }

    public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
    {
        // The binding serves as the source of default timeouts. The cast goes through object
        // because C# allows no direct conversion from Factory to IChannelFactory<TChannel> for an
        // open TChannel.
        return (IChannelFactory<TChannel>)(object)new Factory(context.Binding);
    }

    private sealed class Factory : ChannelFactoryBase<IRequestChannel>
    {
        // The host's BasicHttpBinding speaks SOAP 1.1 as UTF-8 text.
        private readonly MessageEncoder encoder = new TextMessageEncodingBindingElement(MessageVersion.Soap11, Encoding.UTF8).CreateMessageEncoderFactory().Encoder;

        public Factory(IDefaultCommunicationTimeouts timeouts)
            : base(timeouts)
        {
        }

        protected override IRequestChannel OnCreateChannel(EndpointAddress address, Uri via)
        {
            // When no separate via address is given, the request goes to the endpoint address
            // itself.
            return new Channel(this, encoder, address, via ?? address.Uri);
        }

        protected override void OnOpen(TimeSpan timeout)
        {
        }

        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
        {
            // Only the synchronous Open is supported.
            throw new NotSupportedException();
        }

        protected override void OnEndOpen(IAsyncResult result)
        {
            throw new NotSupportedException();
        }
    }

    private sealed class Channel : ChannelBase, IRequestChannel
    {
        private readonly MessageEncoder encoder;

        public Channel(ChannelManagerBase manager, MessageEncoder encoder, EndpointAddress address, Uri via)
            : base(manager)
        {
            this.encoder = encoder;
            RemoteAddress = address;
            Via = via;
        }

        public EndpointAddress RemoteAddress { get; private set; }

        public Uri Via { get; private set; }

        public Message Request(Message message)
        {
            // DefaultSendTimeout comes from the factory, and so from the binding's timeouts.
            return Request(message, DefaultSendTimeout);
        }

        public Message Request(Message message, TimeSpan timeout)
        {
            // As WCF's HTTP transport does, the action travels in the SOAPAction header.
            string action = message.Headers.Action;
            // Walks backwards so RemoveAt never shifts a header not yet visited. Every header
            // named Action is dropped.
            for (int i = message.Headers.Count - 1; i >= 0; i--)
            {
                if (message.Headers[i].Name == "Action")
                {
                    message.Headers.RemoveAt(i);
                }
            }

            var body = new MemoryStream();
            encoder.WriteMessage(message, body);
            // Content-Length is the encoded body's byte count. Connection: close makes the server
            // end the connection after answering, and that is what ends the CopyTo read below.
            byte[] head = Encoding.ASCII.GetBytes(
                "POST " + Via.PathAndQuery + " HTTP/1.1\r\nHost: " + Via.Authority + "\r\nContent-Type: " + encoder.ContentType +
                "\r\nSOAPAction: \"" + action + "\"\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");

            var answer = new MemoryStream();
            using (var client = new TcpClient(Via.Host, Via.Port))
            {
                // The limit applies to each socket send and receive on its own, not to the call as
                // a whole.
                client.SendTimeout = client.ReceiveTimeout = (int)timeout.TotalMilliseconds;
                NetworkStream stream = client.GetStream();
                stream.Write(head, 0, head.Length);
                // GetBuffer can be longer than the data written, so only body.Length bytes are
                // sent.
                stream.Write(body.GetBuffer(), 0, (int)body.Length);
                stream.CopyTo(answer);
            }

            // The host answers with a Content-Length and closes the connection; a fault comes as
            // a SOAP message too.
            string text = Encoding.ASCII.GetString(answer.GetBuffer(), 0, (int)answer.Length);
            // ASCII decodes each byte to exactly one character, so positions in text are also byte
            // offsets into the buffer. end is where the blank line before the body begins.
            int end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            string contentType = null;
            foreach (string line in text.Substring(0, end).Split(new[] { "\r\n" }, StringSplitOptions.None))
            {
                if (line.StartsWith("Content-Type:", StringComparison.OrdinalIgnoreCase))
                {
                    // If several Content-Type lines appear, the last one is used.
                    contentType = line.Substring("Content-Type:".Length).Trim();
                }
            }

            if (contentType == null)
            {
                // An answer without a Content-Type is not decoded; its status line becomes the
                // exception text.
                throw new ProtocolException(text.Substring(0, text.IndexOf("\r\n", StringComparison.Ordinal)));
            }

            // The body starts 4 bytes after end, past CRLF CRLF. For example, with end = 120 and
            // 500 bytes received, the encoder reads from offset 124 for 376 bytes.
            return encoder.ReadMessage(new MemoryStream(answer.GetBuffer(), end + 4, (int)answer.Length - end - 4), int.MaxValue, contentType);
        }

        public IAsyncResult BeginRequest(Message message, AsyncCallback callback, object state)
        {
            throw new NotSupportedException();
        }

        public IAsyncResult BeginRequest(Message message, TimeSpan timeout, AsyncCallback callback, object state)
        {
            throw new NotSupportedException();
        }

        public Message EndRequest(IAsyncResult result)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// There is nothing to release, because each Request disposes its own TcpClient.
        /// </summary>
        protected override void OnAbort()
        {
        }

        protected override void OnClose(TimeSpan timeout)
        {
        }

        protected override void OnOpen(TimeSpan timeout)
        {
        }

        protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state)
        {
            throw new NotSupportedException();
        }

        protected override void OnEndClose(IAsyncResult result)
        {
            throw new NotSupportedException();
        }

        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
        {
            throw new NotSupportedException();
        }

        protected override void OnEndOpen(IAsyncResult result)
        {
            throw new NotSupportedException();
        }
    }
}
