using System.Collections.Generic;
using UnityEngine;

namespace GenomeBrowser
{
	public class GV_GeneSet
	{
		public List<GV_Gene> Genes;
		public string SourceFile;

		public List<GV_Gene> Query(int start, int end)
		{
			var matchingGenes = new List<GV_Gene>();
			foreach (var gene in Genes)
			{
				if (gene.Start <= end && gene.End >= start)
				{
					matchingGenes.Add(gene);
				}
			}

			return matchingGenes;
		}
	}
}
