using System;
using System.Collections.Generic;
using Genome3D.Host;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Genome3D.Tests
{
    [Serializable]
    public class Point
    {
        public string Label = "none";
        public Vector3 Position;
    }

    public class Record
    {
        public int Id = 3;
        public float Score = 1.5f;
        [SerializeField] string code = "x";
        [NonSerialized] public string Skipped = "kept";
        string hidden = "h";
        public List<Point> Points = new List<Point>();
        public Dictionary<string, int> Map = new Dictionary<string, int> { ["a"] = 1 };

        public string Code => code;
        public string Hidden => hidden;
    }

    public class ServicesTests : IDisposable
    {
        readonly TestData data = new TestData();

        public void Dispose() => data.Dispose();

        [Fact]
        public void JsonUtilityFollowsUnitysFieldRules()
        {
            Record record = new Record { Id = 8, Skipped = "changed" };
            record.Points.Add(new Point { Label = "p", Position = new Vector3(1, 2, 3) });

            string json = JsonUtility.ToJson(record);
            Assert.Equal("{\"Id\":8,\"Score\":1.5,\"code\":\"x\",\"Points\":[{\"Label\":\"p\",\"Position\":{\"x\":1.0,\"y\":2.0,\"z\":3.0}}]}", json);

            Record back = JsonUtility.FromJson<Record>("{\"Id\":4,\"Skipped\":\"no\",\"hidden\":\"no\",\"Points\":[{\"Position\":{\"x\":5}}]}");
            Assert.Equal(4, back.Id);
            Assert.Equal(1.5f, back.Score);
            Assert.Equal("kept", back.Skipped);
            Assert.Equal("h", back.Hidden);
            Assert.Equal("none", back.Points[0].Label);
            Assert.Equal(5f, back.Points[0].Position.x);
            Assert.Throws<ArgumentException>(() => JsonUtility.FromJson<Record>("{\"Id\":"));
        }

        [Fact]
        public void PlayerPrefsOutliveARestart()
        {
            new Host.Host();
            PlayerPrefs.SetString("experience", "2D");
            PlayerPrefs.SetInt("Model Scale", 5);
            PlayerPrefs.SetFloat("Music Level", 0.25f);

            new Host.Host();
            Assert.Equal("2D", PlayerPrefs.GetString("experience"));
            Assert.Equal(5, PlayerPrefs.GetInt("Model Scale"));
            Assert.Equal(0.25f, PlayerPrefs.GetFloat("Music Level"));
            Assert.Equal(0, PlayerPrefs.GetInt("experience"));
            Assert.False(PlayerPrefs.HasKey("first run"));
        }

        [Fact]
        public void HostAnswersSceneAndQuit()
        {
            Host.Host host = new Host.Host();
            Engine.RegisterScene("Menu", () => new GameObject("Canvas"));
            host.Start("Menu");
            Assert.Equal("Menu", host.Run("scene"));
            Assert.Equal("Canvas", host.Run("tree"));
            host.Run("quit");
            Assert.True(Engine.QuitRequested);
        }
    }
}
