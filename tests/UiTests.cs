using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Genome3D.Tests
{
    public class UiProbe : MonoBehaviour
    {
        public static readonly List<string> Calls = new List<string>();

        public void Pressed(string label) => Calls.Add(name + " pressed " + label);

        public void Ended(string text) => Calls.Add("ended " + text);

        public void Chosen(int index) => Calls.Add("chosen " + index);
    }

    public class UiTests : IDisposable
    {
        readonly TestData data = new TestData();
        readonly Host.Host host = new Host.Host();

        public UiTests() => UiProbe.Calls.Clear();

        public void Dispose() => data.Dispose();

        [Fact]
        public void ClickRunsThePersistentListenerOfAClonedRowOnTheClone()
        {
            Engine.RegisterScene("Test", () => new GameObject("Canvas", typeof(Canvas)));
            host.Start("Test");
            GameObject row = Engine.MakePrefab(new GameObject("Row", typeof(RectTransform)));
            UiProbe probe = row.AddComponent<UiProbe>();
            row.AddComponent<Button>().onClick.AddPersistentListener(probe, "Pressed", "row");
            UnityEngine.Object.Instantiate(probe, host.Find("Canvas").transform).name = "Row 1";

            Assert.IsType<RectTransform>(host.Find("Canvas/Row 1").transform);
            Assert.Equal("", host.Run("click Canvas/Row 1"));
            Assert.Equal(new[] { "Row 1 pressed row" }, UiProbe.Calls);

            host.Find("Canvas/Row 1").GetComponent<Button>().interactable = false;
            host.Run("click Canvas/Row 1");
            Assert.Single(UiProbe.Calls);
            Assert.Contains("Row 1: [button] (not interactable)", host.Run("tree"));
        }

        [Fact]
        public void TypeEndsTheEditAndSelectPicksADropdownOptionByText()
        {
            Engine.RegisterScene("Test", () =>
            {
                GameObject canvas = new GameObject("Canvas", typeof(Canvas));
                UiProbe probe = canvas.AddComponent<UiProbe>();
                GameObject field = new GameObject("Field", typeof(InputField));
                field.transform.SetParent(canvas.transform);
                field.GetComponent<InputField>().onEndEdit.AddPersistentListener(probe, "Ended");
                GameObject choice = new GameObject("Choice", typeof(Dropdown));
                choice.transform.SetParent(canvas.transform);
                Dropdown dropdown = choice.GetComponent<Dropdown>();
                dropdown.AddOptions(new List<string> { "chr1", "chr2", "chrX" });
                dropdown.onValueChanged.AddPersistentListener(probe, "Chosen");
            });
            host.Start("Test");

            host.Run("type Canvas/Field BRCA1 gene");
            host.Run("select Canvas/Choice chrX");

            Assert.Equal(new[] { "ended BRCA1 gene", "chosen 2" }, UiProbe.Calls);
            Assert.Equal("chrX", host.Text("Canvas/Choice"));
            Assert.Contains("Field: input \"BRCA1 gene\"", host.Run("tree Canvas"));
        }
    }
}
