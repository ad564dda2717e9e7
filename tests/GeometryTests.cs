using System;
using UnityEngine;
using Xunit;

namespace Genome3D.Tests
{
    public class GeometryTests : IDisposable
    {
        readonly TestData data = new TestData();
        readonly Host.Host host = new Host.Host();

        public void Dispose() => data.Dispose();

        static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);

        // Unity's quad: facing -z, one unit wide.
        static GameObject Quad(string name, Vector3 position)
        {
            GameObject go = new GameObject(name);
            go.transform.position = position;
            go.transform.rotation = Quaternion.Euler(0, 0, 30);
            go.transform.localScale = new Vector3(4, 4, 4);
            Mesh mesh = new Mesh
            {
                vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) },
                triangles = new[] { 0, 3, 1, 3, 0, 2 }
            };
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshCollider>().sharedMesh = mesh;
            return go;
        }

        [Fact]
        public void RaycastHitsTheNearestActiveCollider()
        {
            GameObject far = Quad("Far", new Vector3(0, 0, 5));
            GameObject near = Quad("Near", new Vector3(0, 0, 3));
            near.SetActive(false);
            GameObject.CreatePrimitive(PrimitiveType.Sphere).transform.position = new Vector3(0, 0, 20);

            Ray ray = new Ray(Vector3.zero, new Vector3(0.5f, 0.5f, 5));
            Assert.True(Physics.Raycast(ray, out RaycastHit hit));
            Assert.Same(far.GetComponent<MeshCollider>(), hit.collider);
            Near(new Vector3(0.5f, 0.5f, 5), hit.point);
            Near(Vector3.back, hit.normal);
            Assert.Equal(hit.point.magnitude, hit.distance, 3);

            near.SetActive(true);
            Assert.True(Physics.Raycast(ray, out hit));
            Assert.Same(near.transform, hit.transform);
            Near(new Vector3(0.3f, 0.3f, 3), hit.point);

            Assert.True(Physics.Raycast(new Ray(new Vector3(5, 0, 20), Vector3.left), out hit));
            Assert.Equal("Sphere", hit.collider.name);
            Near(new Vector3(0.5f, 0, 20), hit.point);
            Assert.False(Physics.Raycast(new Ray(Vector3.zero, Vector3.back), out hit));
            Assert.Contains("MeshFilter 425 vertices 720 triangles", host.Run("show Sphere"));
        }

        [Fact]
        public void CameraProjectionRoundTrips()
        {
            GameObject go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.AddComponent<Camera>();
            go.transform.position = new Vector3(1, 2, -10);
            go.transform.rotation = Quaternion.Euler(10, 20, 0);
            Camera camera = Camera.main;
            Assert.Same(go, camera.gameObject);

            Vector3 point = new Vector3(3, -1, 5);
            Vector3 screen = camera.WorldToScreenPoint(point);
            Assert.InRange(screen.x, 0, Screen.width);
            Assert.InRange(screen.y, 0, Screen.height);
            Ray ray = camera.ScreenPointToRay(screen);
            Vector3 toPoint = point - ray.origin;
            Near(toPoint.normalized, ray.direction);
            Near(point, camera.ScreenToWorldPoint(screen));
            Vector3 viewport = camera.WorldToViewportPoint(point);
            Assert.Equal(screen.x / Screen.width, viewport.x, 4);
            Assert.Equal(screen.z, viewport.z, 4);
            Near(new Vector3(Screen.width / 2f, Screen.height / 2f, 7), camera.WorldToScreenPoint(go.transform.position + go.transform.forward * 7));
        }

        [Fact]
        public void TexturePngRoundTripKeepsSizeAndPixels()
        {
            Texture2D texture = new Texture2D(3, 2);
            for (int x = 0; x < 3; x++)
                for (int y = 0; y < 2; y++)
                    texture.SetPixel(x, y, new Color32((byte)(x * 80), (byte)(y * 200), 17, (byte)(255 - x * 40)));
            texture.Apply();

            Texture2D loaded = new Texture2D(2, 2);
            Assert.True(loaded.LoadImage(texture.EncodeToPNG()));
            Assert.Equal(3, loaded.width);
            Assert.Equal(2, loaded.height);
            for (int x = 0; x < 3; x++)
                for (int y = 0; y < 2; y++)
                    Assert.Equal(texture.GetPixel(x, y), loaded.GetPixel(x, y));
            Assert.False(loaded.LoadImage(new byte[] { 1, 2, 3 }));

            GameObject go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.AddComponent<Camera>().backgroundColor = new Color(1, 0, 0, 0.5f);
            Texture2D shot = new Texture2D(4, 4, TextureFormat.RGB24, false);
            shot.ReadPixels(new Rect(0, 0, 4, 4), 0, 0);
            Assert.Equal(new Color(1, 0, 0, 1), shot.GetPixel(3, 3));
        }
    }
}
