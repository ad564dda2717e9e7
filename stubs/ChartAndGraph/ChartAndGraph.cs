// Stand-in of the Graph And Chart asset (namespace ChartAndGraph: GraphChart and its data source), written for this project.
// Nothing is drawn: the chart keeps the categories and points it is given, in serialized fields as the asset does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartAndGraph
{
    [Serializable]
    public struct MaterialTiling
    {
    }

    public class ChartItemEffect : MonoBehaviour
    {
    }

    [Serializable]
    public struct DoubleVector3
    {
        public double x;
        public double y;
        public double z;

        public DoubleVector3(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    [Serializable]
    public class GraphData
    {
        [Serializable]
        class Category
        {
            public string name;
            public Material lineMaterial;
            public double lineThickness;
            public MaterialTiling lineTiling;
            public Material innerFill;
            public bool stretchFill;
            public Material pointMaterial;
            public double pointSize;
            public ChartItemEffect lineHoverPrefab;
            public ChartItemEffect pointHoverPrefab;
            public List<DoubleVector3> points = new List<DoubleVector3>();
        }

        [SerializeField] List<Category> categories = new List<Category>();

        Category Find(string name) => categories.Find(c => c.name == name);

        // Batches only hold back the redraw until EndBatch; there is no drawing here.
        public void StartBatch()
        {
        }

        public void EndBatch()
        {
        }

        public void AddCategory(string category, Material lineMaterial, double lineThickness, MaterialTiling lineTiling, Material innerFill, bool strechFill, Material pointMaterial, double pointSize)
        {
            if (Find(category) != null)
                throw new ArgumentException(string.Format("A category named {0} already exists", category));
            categories.Add(new Category
            {
                name = category,
                lineMaterial = lineMaterial,
                lineThickness = lineThickness,
                lineTiling = lineTiling,
                innerFill = innerFill,
                stretchFill = strechFill,
                pointMaterial = pointMaterial,
                pointSize = pointSize
            });
        }

        public void Set2DCategoryPrefabs(string category, ChartItemEffect lineHover, ChartItemEffect pointHover)
        {
            Category data = Find(category);
            if (data == null)
            {
                Debug.LogWarning("Invalid category name. Make sure the category is present in the graph");
                return;
            }
            data.lineHoverPrefab = lineHover;
            data.pointHoverPrefab = pointHover;
        }

        public void AddPointToCategory(string category, double x, double y, double pointSize)
        {
            Category data = Find(category) ?? throw new ArgumentException("Invalid category name. Make sure the category is present in the graph");
            data.points.Add(new DoubleVector3(x, y, pointSize));
        }
    }

    public abstract class GraphChartBase : MonoBehaviour
    {
        [SerializeField] GraphData Data = new GraphData();
        readonly Dictionary<double, string> horizontalValueToStringMap = new Dictionary<double, string>();

        public GraphData DataSource => Data;

        /// <summary>
        /// Nothing reads this map here, so it is only kept; in the asset, a horizontal axis value
        /// found in the map is labelled with its string.
        /// </summary>
        public Dictionary<double, string> HorizontalValueToStringMap => horizontalValueToStringMap;
    }

    public class GraphChart : GraphChartBase
    {
    }
}
