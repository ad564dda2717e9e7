using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityStandIn;
using Xunit;

namespace Genome3D.Tests
{
    public class Fetcher : MonoBehaviour
    {
        public UnityWebRequest Request;
        public string Text;
        public int SentAt, DoneAt;

        public IEnumerator Fetch(string url)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                SentAt = Time.frameCount;
                yield return request.SendWebRequest();
                DoneAt = Time.frameCount;
                Text = request.downloadHandler.text;
                Request = request;
            }
        }
    }

    public class NetworkTests : IDisposable
    {
        readonly TestData data = new TestData();
        readonly Host.Host host = new Host.Host();
        readonly HttpListener listener = new HttpListener();
        readonly int port;
        int served;

        public NetworkTests()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Serve);
            Environment.SetEnvironmentVariable("GENOME3D_HOSTS", "genome-server.example=127.0.0.1:" + port);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GENOME3D_HOSTS", null);
            listener.Stop();
            listener.Close();
            data.Dispose();
        }

        // Answers /ok with 200 and anything else with 404, each with a body.
        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Interlocked.Increment(ref served);
                bool ok = context.Request.Url.AbsolutePath == "/ok";
                context.Response.StatusCode = ok ? 200 : 404;
                byte[] body = Encoding.UTF8.GetBytes(ok ? "hello " + context.Request.Headers["Host"] : "no such page");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        Fetcher Fetch(string url)
        {
            Fetcher fetcher = null;
            Engine.RegisterScene("Net", () => fetcher = new GameObject("Fetcher").AddComponent<Fetcher>());
            host.Start("Net");
            fetcher.StartCoroutine(fetcher.Fetch(url));
            for (int i = 0; i < 5000 && fetcher.Request == null; i++)
                Engine.Step();
            Assert.NotNull(fetcher.Request);
            return fetcher;
        }

        [Fact]
        public void MappedHostIsReachedFromACoroutineWhileFramesGoOn()
        {
            Fetcher fetcher = Fetch("https://genome-server.example/ok");
            Assert.Equal(UnityWebRequest.Result.Success, fetcher.Request.result);
            Assert.Null(fetcher.Request.error);
            Assert.Equal(200, fetcher.Request.responseCode);
            Assert.Equal("hello 127.0.0.1:" + port, fetcher.Text);
            Assert.True(fetcher.DoneAt > fetcher.SentAt);
        }

        [Fact]
        public void NotFoundIsAProtocolErrorThatKeepsTheBody()
        {
            Fetcher fetcher = Fetch("http://genome-server.example/api/none.json");
            Assert.Equal(UnityWebRequest.Result.ProtocolError, fetcher.Request.result);
            Assert.False(fetcher.Request.isNetworkError);
            Assert.Equal("HTTP/1.1 404 Not Found", fetcher.Request.error);
            Assert.Equal("no such page", fetcher.Text);
        }

        [Fact]
        public void UnmappedHostIsNotContacted()
        {
            Fetcher fetcher = Fetch("http://127.0.0.1:" + port + "/ok");
            Assert.Equal(UnityWebRequest.Result.ConnectionError, fetcher.Request.result);
            Assert.True(fetcher.Request.isNetworkError);
            Assert.Contains("GENOME3D_HOSTS", fetcher.Request.error);
            Assert.Equal("", fetcher.Text);
            Assert.Equal(0, served);
        }

        [Fact]
        public void KeyCommandMovesTheHorizontalAxisForItsDurationOnly()
        {
            host.Run("key D 0.5");
            Assert.True(Input.GetKeyDown(KeyCode.D));
            Assert.True(Input.GetKey("d"));
            Assert.True(Input.GetAxis("Horizontal") > 0f);
            host.Wait(0.4f);
            Assert.False(Input.GetKeyDown(KeyCode.D));
            Assert.Equal(1f, Input.GetAxis("Horizontal"));
            host.Wait(0.1f);
            Assert.False(Input.GetKey(KeyCode.D));
            host.Wait(0.5f);
            Assert.Equal(0f, Input.GetAxis("Horizontal"));
            Assert.Equal(0f, Input.GetAxis("Vertical"));
        }
    }
}
