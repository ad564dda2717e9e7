/*
 * Holds one source file's genes and filters them by inclusive overlap with a base range.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GenomeBrowser
{
	public class GV_GeneSet
	{
		public List<Gene_GV> Genes;
		public string SourceFile;

		public List<Gene_GV> Query(int start, int end)
		{
			var matchingGenes = new List<Gene_GV>();
			foreach (var gene in Genes)
			{
				// Gene 5–9 matches query 9–12, since both bounds are inclusive.
				if (gene.Start <= end && gene.End >= start)
				{
					matchingGenes.Add(gene);
				}
			}

			return matchingGenes;
		}
	}
}
