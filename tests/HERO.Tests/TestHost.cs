using System;
using System.Collections.Generic;
using System.IO;
using HeroServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HERO.Tests
{
    /// <summary>One server stand-in for the whole run: the client reads its URL once.</summary>
    public static class TestHost
    {
        static GameServer s_server;
        public static readonly List<string> Served = new List<string>();

        public static GameServer Server
        {
            get
            {
                if (s_server == null)
                {
                    s_server = new GameServer(0);
                    s_server.Served += path => { lock (Served) { Served.Add(path); } };
                    s_server.Start();
                    Environment.SetEnvironmentVariable("HERO_SERVER_URL", s_server.BaseUrl);
                }
                return s_server;
            }
        }

        /// <summary>A clean engine with a fresh data folder.</summary>
        public static string ResetEngine()
        {
            EngineLoop.Reset();
            string dir = Path.Combine(Path.GetTempPath(), "hero-tests-" + Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = dir;
            return dir;
        }
    }
}
