/*
 * Drives the networking layer end to end from a loopback peer. Each socket and HTTP test boots the
 * game with no hot update and swaps in a Lua script that queues every OnSocket and OnNotify call.
 * A TCP peer or HTTP server then feeds the client, and Next polls that queue through the game
 * loop, so assertions read arguments in arrival order. Tests that touch the cipher rewrite its
 * static gear tables through reflection and zero them again in finally blocks, because those
 * tables are shared across the process.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LuaFramework;
using Newtonsoft.Json.Linq;
using Telvirex;
using Telvirex.Net;
using Xunit;
using NetClient = Telvirex.Net.TcpClient;

public class NetTests
{
    // Records every OnSocket / OnNotify call; Take gives back the oldest.
    const string MainLua = @"
LuaAPI = { Tcp = {}, Http = {} }
local got = {}
function LuaAPI.Tcp.OnStart() end
function LuaAPI.Tcp.OnSocket(...) got[#got + 1] = table.pack(...) end
function LuaAPI.Http.OnNotify(...) got[#got + 1] = table.pack(...) end
function Take() local g = table.remove(got, 1) if g then return table.unpack(g, 1, g.n) end end";

    /// <summary>
    /// Set by StartGame; Next calls into it, so StartGame must run before Next.
    /// </summary>
    static LuaModule lua;

    // The game run without a hot update, so it runs the Main.lua written here.
    static void StartGame()
    {
        GameHarness.Start(GameHarness.UpdateServer(c => c["SvnVersion"] = 0));
        // The script is written before RunUntil lets the game reach AppRun, so the Lua module
        // loads this file rather than any earlier one.
        File.WriteAllText(Path.Combine(Util.LuaDirectory, "Main.lua"), MainLua);
        Assert.True(GameHarness.RunUntil(() => GameHarness.InState(GameStateType.AppRun)));
        lua = PokerClient.Instance.FindModule<LuaModule>("LuaModule");
    }

    static object[] Next()
    {
        object[] got = null;
        // Take returns nothing while the queue is empty, which gives a zero-length array, so
        // RunUntil keeps stepping the game until a call arrives; the assignment inside the lambda
        // keeps that call's values for the return.
        Assert.True(GameHarness.RunUntil(() => (got = lua.CallFunction("Take")).Length > 0));
        return got;
    }

    static Socket Connect()
    {
        // Port 0 lets the OS choose a free port, which is read back from LocalEndpoint for the
        // client.
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        NetClient.getInstance().Connect("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port);
        // AcceptSocket blocks until the client's connection arrives; only one peer is needed, so
        // the listener stops while the accepted socket stays open.
        Socket peer = server.AcceptSocket();
        server.Stop();
        return peer;
    }

    static byte[] Frame(string body)
    {
        // For "one" the length is 3; on a little-endian host GetBytes gives 03 00 00 00 and the
        // reverse makes it 00 00 00 03, a big-endian prefix.
        byte[] head = BitConverter.GetBytes(body.Length);
        Array.Reverse(head);
        // The header counts the plain ASCII body, and the payload after it is the Enigma-encoded
        // form of those bytes.
        return head.Concat(Enigma.getInstance().encode(Encoding.ASCII.GetBytes(body))).ToArray();
    }

    static void Gears(Func<int, byte> key)
    {
        foreach (string name in new[] { "STATIC_GEAR1", "STATIC_GEAR2", "STATIC_GEAR3" })
        {
            byte[] gear = (byte[])typeof(Enigma).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            for (int i = 0; i < gear.Length; i++)
            {
                // The key gets the index plus the char code of the name's last digit (49, 50 or
                // 51), so the three gears differ; with i * 37, index 0 of STATIC_GEAR1 is
                // (byte)(49 * 37) = 1813 mod 256 = 21, and with i => 0 every byte is 0.
                gear[i] = key(i + name[^1]);
            }
        }
    }

    [Fact]
    public void FramesReachOnSocketWholeAndDecoded()
    {
        StartGame();
        // Nonzero gears so the encoding really changes the bytes the client has to decode.
        Gears(i => (byte)(i * 37));
        try
        {
            // Puts the encode and decode positions in step before Frame encodes anything.
            Enigma.getInstance().SetEncodeIndex(0);
            Enigma.getInstance().SetDecodeIndex(0);
            Socket peer = Connect();
            // Two frames in one send check that the reader splits a buffer holding more than one
            // frame.
            peer.Send(Frame("one").Concat(Frame("two")).ToArray());
            byte[] split = Frame("three");
            // The first 5 bytes are the 4-byte header plus one body byte; the pause gives them
            // time to be read alone, so the reader must wait for the rest of the frame.
            peer.Send(split[..5]);
            Thread.Sleep(100);
            peer.Send(split[5..]);
            foreach (string body in new[] { "one", "two", "three" })
            {
                // Each OnSocket call carries the decoded InputPacket as its first argument, in
                // frame order.
                InputPacket pack = Assert.IsType<InputPacket>(Next()[0]);
                Assert.Equal(body, Encoding.ASCII.GetString(pack.body));
            }
        }
        finally
        {
            // Runs even on failure, because the gear tables are static and later tests use them.
            Gears(i => 0);
            GameHarness.Stop();
        }
    }

    [Fact]
    public void DropReachesOnSocketAndShutdownEndsTheReader()
    {
        StartGame();
        // Closing at once makes the client see the peer drop; numbers come back from Lua as longs,
        // hence 60002L and 0L.
        Connect().Close();
        object[] got = Next();
        Assert.Equal(new object[] { 60002L, 0L }, got[..2]);
        Assert.Contains("reset", (string)got[2]);

        Socket peer = Connect();
        // Stopping the game with a live connection must close the client side, so the peer reads 0
        // bytes or gets a reset; the timeout keeps a hang from stalling the test.
        GameHarness.Stop();
        peer.ReceiveTimeout = 5000;
        SocketException end = Record.Exception(() => Assert.Equal(0, peer.Receive(new byte[1]))) as SocketException;
        Assert.True(end == null || end.SocketErrorCode == SocketError.ConnectionReset);
        // After a short wait, releasePackets drains anything queued; error staying null shows the
        // reader queued no late error after shutdown.
        string error = null;
        Action<string> onError = e => error = e;
        NetClient.getInstance().TcpErrorHandler += onError;
        Thread.Sleep(200);
        NetClient.getInstance().releasePackets();
        NetClient.getInstance().TcpErrorHandler -= onError;
        Assert.Null(error);
    }

    [Fact]
    public void HttpRepliesReachOnNotifyAndFailuresOnSocket()
    {
        StartGame();
        // HttpListener prefixes must end with a slash.
        string url = "http://127.0.0.1:" + GameHarness.FreePort() + "/";
        using HttpListener server = new HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        // Answers 200 for /ok and 500 for any other path, echoing the method and posted body as
        // {"echo": "METHOD:body"}; the loop runs while the listener is listening.
        Task.Run(async () =>
        {
            while (server.IsListening)
            {
                HttpListenerContext c = await server.GetContextAsync();
                string posted = new StreamReader(c.Request.InputStream).ReadToEnd();
                c.Response.StatusCode = c.Request.Url.AbsolutePath == "/ok" ? 200 : 500;
                c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(new JObject { ["echo"] = c.Request.HttpMethod + ":" + posted }.ToString()));
                c.Response.Close();
            }
        });
        FriendPokerHttpClient http = FriendPokerHttpClient.getInstance();
        // The lower-case "get" reaches the server as GET, as the echo check below shows.
        http.Request("get", url + "ok", "");
        object[] got = Next();
        // OnNotify gets the method name back first and the reply parsed as a JToken second.
        Assert.Equal("get", got[0]);
        Assert.Equal("GET:", (string)((JToken)got[1])["echo"]);
        http.Request("post", url + "ok", "a=1");
        got = Next();
        Assert.Equal("POST:a=1", (string)((JToken)got[1])["echo"]);
        // A 500 reply goes to OnSocket instead, as code 60005 with the URL and a message
        // containing the status.
        http.Request("bad", url + "fail", "");
        got = Next();
        Assert.Equal(new object[] { 60005L, url + "fail" }, got[..2]);
        Assert.Contains("500", (string)got[2]);
        GameHarness.Stop();
    }

    [Fact]
    public void EnigmaDecodeRestoresEncodeAcrossAGearTurn()
    {
        // Needs no running game, only the Enigma singleton after Reset.
        GameHarness.Reset();
        Enigma enigma = Enigma.getInstance();
        Gears(i => (byte)(i * 37));
        try
        {
            // 700 bytes starting at index 200 are enough to carry each stream across a gear turn.
            byte[] source = Enumerable.Range(0, 700).Select(i => (byte)i).ToArray();
            enigma.SetEncodeIndex(200);
            byte[] coded = enigma.encode(source);
            enigma.SetDecodeIndex(200);
            // Guards against gears that leave the data unchanged, such as all zeros.
            Assert.NotEqual(source, coded);
            Assert.Equal(source, enigma.decode(coded));

            // Both streams are now past a turn; an index past the gears leaves each where it is.
            enigma.SetEncodeIndex(256);
            // These 50 bytes decode correctly only if both streams are at the same position after
            // the rejected indices.
            byte[] more = enigma.encode(source[..50]);
            enigma.SetDecodeIndex(300);
            Assert.Equal(source[..50], enigma.decode(more));
            // The bad index is reported to the output rather than thrown, so the test carries on.
            Assert.Contains("Index is out of range. Index=300", GameHarness.Output.ToString());
        }
        finally
        {
            Gears(i => 0);
        }
    }
}
