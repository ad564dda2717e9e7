using System;
using System.Collections;
using System.Collections.Generic;
using Genome3D.Host;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Genome3D.Tests
{
    public class Recorder : MonoBehaviour
    {
        public static readonly List<string> Calls = new List<string>();
        public GameObject Target;
        public Recorder Peer;
        public List<Transform> Points = new List<Transform>();
        public int Count;
        int hidden = 7;

        public int Hidden { get => hidden; set => hidden = value; }

        void Awake() => Calls.Add(name + ".Awake");

        void OnEnable() => Calls.Add(name + ".OnEnable");

        void Start() => Calls.Add(name + ".Start");

        void Update()
        {
            if (Time.frameCount == 1)
                Calls.Add(name + ".Update");
        }

        void OnDisable() => Calls.Add(name + ".OnDisable");

        void OnDestroy() => Calls.Add(name + ".OnDestroy");

        public IEnumerator Steps()
        {
            Calls.Add("begin " + Time.frameCount);
            yield return null;
            Calls.Add("next frame " + Time.frameCount);
            yield return new WaitForSeconds(0.5f);
            Calls.Add("half second " + Time.frameCount);
            yield return new WaitUntil(() => Count > 0);
            Calls.Add("until " + Time.frameCount);
            yield return StartCoroutine(Nested());
            Calls.Add("after nested " + Time.frameCount);
        }

        IEnumerator Nested()
        {
            yield return new WaitForEndOfFrame();
            Calls.Add("nested");
        }
    }

    public class EngineTests : IDisposable
    {
        readonly TestData data = new TestData();
        readonly Host.Host host = new Host.Host();

        public EngineTests() => Recorder.Calls.Clear();

        public void Dispose() => data.Dispose();

        [Fact]
        public void SceneLoadWiresEverythingBeforeAwakeThenStartsBeforeTheFirstUpdate()
        {
            Engine.RegisterScene("Test", () =>
            {
                Recorder a = new GameObject("A").AddComponent<Recorder>();
                Recorder b = new GameObject("B").AddComponent<Recorder>();
                a.Peer = b;
                Recorder.Calls.Add("built");
                GameObject off = new GameObject("Off");
                off.AddComponent<Recorder>();
                off.SetActive(false);
            });
            host.Start("Test");
            Assert.Equal(new[] { "built", "A.Awake", "A.OnEnable", "B.Awake", "B.OnEnable", "A.Start", "B.Start", "A.Update", "B.Update" }, Recorder.Calls);

            Recorder.Calls.Clear();
            GameObject.Find("A").SetActive(false);
            Assert.Null(GameObject.Find("A"));
            host.Find("B").transform.SetParent(host.Find("B").transform.parent);
            new GameObject("Later").AddComponent<Recorder>();
            host.Run("scene");
            Assert.Equal(new[] { "A.OnDisable", "Later.Awake", "Later.OnEnable", "Later.Start" }, Recorder.Calls);

            Recorder.Calls.Clear();
            UnityEngine.Object.Destroy(GameObject.Find("B"));
            Assert.NotNull(GameObject.Find("B"));
            host.Wait(1f / 60f);
            Assert.Null(GameObject.Find("B"));
            Assert.Equal(new[] { "B.OnDisable", "B.OnDestroy" }, Recorder.Calls);
        }

        [Fact]
        public void InstantiateCopiesSerializedFieldsAndPointsInnerReferencesAtTheClone()
        {
            GameObject outside = new GameObject("Outside");
            GameObject prefab = new GameObject("Row");
            Recorder row = prefab.AddComponent<Recorder>();
            GameObject label = new GameObject("Label");
            label.transform.SetParent(prefab.transform);
            label.transform.localPosition = new Vector3(1, 2, 3);
            row.Target = label;
            row.Peer = outside.AddComponent<Recorder>();
            row.Points.Add(label.transform);
            row.Count = 5;
            row.Hidden = 9;
            Engine.MakePrefab(prefab);
            GameObject parent = new GameObject("List");
            parent.transform.position = new Vector3(10, 0, 0);

            Recorder.Calls.Clear();
            Recorder clone = UnityEngine.Object.Instantiate(row, parent.transform);

            Assert.Equal("Row(Clone)", clone.name);
            Assert.Equal(new[] { "Row(Clone).Awake", "Row(Clone).OnEnable" }, Recorder.Calls);
            Assert.Same(clone.transform.GetChild(0).gameObject, clone.Target);
            Assert.NotSame(label, clone.Target);
            Assert.Same(clone.Target.transform, clone.Points[0]);
            Assert.NotSame(row.Points, clone.Points);
            Assert.Same(row.Peer, clone.Peer);
            Assert.Equal(5, clone.Count);
            Assert.Equal(7, clone.Hidden);
            Assert.Equal(new Vector3(11, 2, 3), clone.Target.transform.position);
            Assert.Null(GameObject.Find("Row"));
        }

        [Fact]
        public void CoroutinesResumeOnTheirWaits()
        {
            Engine.RegisterScene("Test", () => new GameObject("R").AddComponent<Recorder>());
            host.Start("Test");
            Recorder r = host.Find("R").GetComponent<Recorder>();
            Recorder.Calls.Clear();
            r.StartCoroutine(r.Steps());
            host.Wait(1);
            r.Count = 1;
            host.Wait(0.1f);
            Assert.Equal(new[] { "begin 1", "next frame 2", "half second 32", "until 62", "nested", "after nested 62" }, Recorder.Calls);

            Recorder.Calls.Clear();
            r.StartCoroutine(r.Steps());
            r.gameObject.SetActive(false);
            r.gameObject.SetActive(true);
            host.Wait(1);
            Assert.Equal(new[] { "begin 67", "R.OnDisable", "R.OnEnable" }, Recorder.Calls);
        }

        static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, expected + " != " + actual);

        [Fact]
        public void TransformKeepsWorldAndLocalInStep()
        {
            Transform parent = new GameObject("P").transform;
            parent.position = new Vector3(1, 0, 0);
            parent.rotation = Quaternion.Euler(0, 90, 0);
            parent.localScale = new Vector3(2, 2, 2);
            Transform child = new GameObject("C").transform;
            child.position = new Vector3(0, 0, 5);

            child.SetParent(parent);
            Near(new Vector3(0, 0, 5), child.position);
            Near(new Vector3(-2.5f, 0, -0.5f), child.localPosition);
            Near(new Vector3(0.5f, 0.5f, 0.5f), child.localScale);

            child.localPosition = new Vector3(0, 0, 1);
            Near(new Vector3(3, 0, 0), child.position);
            Near(new Vector3(0, 0, 1), child.forward);
            Near(child.position, parent.TransformPoint(child.localPosition));

            child.SetParent(null, false);
            Near(new Vector3(0, 0, 1), child.position);
        }
    }
}
