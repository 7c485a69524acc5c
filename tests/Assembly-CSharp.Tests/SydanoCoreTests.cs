using System;
using StandInServer;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// SydanoCore's message framing on the TLS edge stream: the send thread writes each BnMessage as
// length, type, compress flag, passthrough, payload; the read callbacks take replies apart (status,
// LZ4-compressed or plain JSON payload) and complete the sent message with the same passthrough.
public class SydanoCoreTests : IDisposable
{
	public void Dispose()
	{
		LoginWorld.Clean();
	}

	readonly List<int> _coreErrors = new List<int>();

	/// <summary>The core started and in Init, its stream connected to the edge stand-in as the Connecting state leaves it.</summary>
	SydanoCore Connect(EdgeStandIn edge)
	{
		LoginWorld.Reset(0);
		SydanoCore core = SydanoCore.Instance();
		core.InitSydanoCore(code => _coreErrors.Add(code));
		LoginWorld.Build();
		LoginWorld.StepUntil(() => UnityEngine.EngineHost.FrameCount > 2);
		core.Socket = new TcpClient();
		core.Stream = edge.Connect(core.Socket);
		core.SendThread = new Thread(core.SendThreadProc);
		core.SendThread.Start();
		core.StartHeaderRead(false);
		return core;
	}

	static BnMessage Send(SydanoCore core, string payload, List<BnMessage> answered)
	{
		BnMessage message = new BnMessage(payload, BnMessage.BnMessageType.SSRE, m => answered.Add(m));
		core.Send(message);
		return message;
	}

	[Fact]
	public void AMessageGoesOutFramedAndItsCompressedAndPlainRepliesComeBack()
	{
		// The edge answers with the request's "n" doubled, compressed when asked.
		using (EdgeStandIn edge = new EdgeStandIn(r =>
		{
			Hashtable p = (Hashtable)SydanoJson.jsonDecode(r.Payload);
			int n = int.Parse(p["n"].ToString());
			return new EdgeReply { Type = "ssrp", Payload = "{\"twice\":" + (2 * n) + ",\"pad\":\"" + new string('x', 3000) + "\"}", Compress = (bool)p["zip"] };
		}))
		{
			SydanoCore core = Connect(edge);
			List<BnMessage> answered = new List<BnMessage>();
			BnMessage zipped = Send(core, "{\"n\":21,\"zip\":true}", answered);
			BnMessage plain = Send(core, "{\"n\":4,\"zip\":false}", answered);

			Assert.True(LoginWorld.StepUntil(() => answered.Count == 2));
			EdgeRequest first = edge.Next();
			Assert.Equal("ssre", first.Type);
			Assert.Equal(0, first.CompressFlag);
			Assert.Equal(zipped.Passthrough, first.Passthrough);
			Assert.Equal(zipped.SendPayload, first.Payload);
			Assert.Equal(42.0, Convert.ToDouble(zipped.GetRecvPayloadHash()["twice"]));
			Assert.Equal(8.0, Convert.ToDouble(plain.GetRecvPayloadHash()["twice"]));
			Assert.Empty(_coreErrors);
		}
	}

	[Fact]
	public void AReplyToAnUnknownPassthroughIsDroppedAndTheStreamStaysInStep()
	{
		using (EdgeStandIn edge = new EdgeStandIn(r => r.Payload.Contains("stray")
			? new EdgeReply { Type = "ssrp", Payload = "{\"stray\":1}", Passthrough = new string('0', 32) }
			: new EdgeReply { Type = "ssrp", Payload = "{\"ok\":1}" }))
		{
			SydanoCore core = Connect(edge);
			List<BnMessage> answered = new List<BnMessage>();
			BnMessage stray = Send(core, "{\"stray\":1}", answered);
			BnMessage good = Send(core, "{\"good\":1}", answered);

			Assert.True(LoginWorld.StepUntil(() => answered.Contains(good)));
			Assert.DoesNotContain(stray, answered);
			Assert.Equal("{\"ok\":1}", good.RecvPayload);
			// Unanswered, the stray message times out (5 seconds).
			Assert.True(LoginWorld.StepUntil(() => answered.Contains(stray), 8000));
			Assert.Equal(SydanoErrorCode.MESSAGE_TIME_OUT, stray.ErrorCode);
		}
	}

	[Fact]
	public void AReplyWhoseCompressedSizeExceedsItsPayloadIsAConnectionFailure()
	{
		using (EdgeStandIn edge = new EdgeStandIn(r =>
		{
			byte[] frame = EdgeStandIn.Frame("ssrp", 0, r.Passthrough, "{\"a\":1}", false);
			BitConverter.GetBytes(500).CopyTo(frame, 8);
			return new EdgeReply { Raw = frame };
		}))
		{
			SydanoCore core = Connect(edge);
			List<BnMessage> answered = new List<BnMessage>();
			Send(core, "{}", answered);

			// 602 moves the core to the error state, which reports it to the core's error callback.
			Assert.True(LoginWorld.StepUntil(() => _coreErrors.Count > 0));
			Assert.Equal(new[] { 602 }, _coreErrors.ToArray());
			Assert.Empty(answered);
		}
	}
}
