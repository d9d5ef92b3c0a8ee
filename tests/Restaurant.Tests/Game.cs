using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Host;
using SolneNo.UI_Page;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Restaurant.Tests
{
    /// <summary>
    /// One game run: a fresh engine, the game server stand-in on a free port, and the host started on the opening scene.
    /// </summary>
    public sealed class Game : IDisposable
    {
        public readonly GameHost host = new GameHost();
        public readonly GameServer.Server server;
        readonly string prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");

        public Game(bool pastTutorial = true)
        {
            Player.Reset();
            PlayerPrefs.path = prefsPath;
            PlayerPrefs.DeleteAll();
            int port = FreePort();
            server = new GameServer.Server(port, pastTutorial);
            server.Start();
            WWW.serverUrl = "http://127.0.0.1:" + port;
            host.Start();
        }

        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The app quit and started again: the same device (PlayerPrefs file) and server.</summary>
        public void Restart()
        {
            string url = WWW.serverUrl;
            Player.Reset();
            PlayerPrefs.path = prefsPath;
            WWW.serverUrl = url;
            host.Start();
        }

        public void Frames(int n = 30) { host.Frames(n); }

        public void Click(string button, int index = 0)
        {
            string result = host.Click(button, index);
            Assert.DoesNotMatch("^no handler|^nothing open|^the tutorial overlay| is (hidden|locked|not interactable)$", result);
            Frames();
        }

        /// <summary>The tutorial overlay tapped until it closes, or until it waits for the player's move instead of a tap.</summary>
        public void TapThrough()
        {
            while (host.Click("Tutorial").EndsWith("TutorialNext()")) Frames(60);
        }

        public void Tap(string name, int index = 0)
        {
            Assert.StartsWith("tapped", host.Tap(name, index));
            Frames();
        }

        public T Top<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(p => p.gameObject.activeInHierarchy);
        }

        public UserData user { get { return Singleton<GameDataManager>.Instance.userData; } }
        public string scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

        /// <summary>Intro skipped, tap to start, then a guest account or the stored one, until the Main scene runs.</summary>
        public Game ToMain()
        {
            Frames(100);
            Click("ImageBg");
            Click("ImageBg");
            if (PlayerPrefs.GetString(Dorretra.Config.DorretraSDKConfig.USER_ID_PREF, "-1") == "-1")
            {
                Click("ButtonNewAC");
                Click("ButtonConfirm");
            }
            Frames(150);
            Assert.Equal("Main", scene);
            return this;
        }

        /// <summary>As a player who ticked "not today" on the news and the daily login: Main opens with no page on top.</summary>
        public Game SeenToday()
        {
            foreach (string key in new[] { "News", "DailyLogin" })
                for (int id = 1; id <= 2; id++)
                {
                    PlayerPrefs.SetInt(key + "NotShowToday_" + id, 1);
                    PlayerPrefs.SetInt(key + "NotShowTodayDate_" + id, DateTime.Now.Day);
                }
            return this;
        }

        /// <summary>What a test skips of the player's play is put on the server, and the app starts again into Main.</summary>
        public Game Replay(Action<System.Text.Json.Nodes.JsonObject> edit)
        {
            server.ChangeUser(user.id, edit);
            Restart();
            return ToMain();
        }

        public void NoExceptions()
        {
            Assert.True(Player.exceptions.Count == 0, string.Join("\n", Player.exceptions.Select(e => e.ToString())));
        }

        public void Dispose()
        {
            Player.Reset();
            server.Dispose();
            File.Delete(prefsPath);
        }
    }
}
