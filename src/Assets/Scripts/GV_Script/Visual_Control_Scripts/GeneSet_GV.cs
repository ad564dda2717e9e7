using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Gene set holds the data of all represented genes from a given data set
/// </summary>
public class GeneSet_GV
{
	/// <summary>
	/// The genes in this gene set
	/// </summary>
	public List<Gene_GV> Genes;
	public string SourceFile;

	/// <summary>
	/// Gets the starting and end bin numbers of all genes that are represented within the selected start and end bins
	/// </summary>
	/// <returns>The query.</returns>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	public List<Gene_GV> Query(int start, int end)
	{
		List<Gene_GV> genes = new List<Gene_GV>();
		foreach (Gene_GV gene in Genes)
		{
			// Inclusive overlap test: a gene is kept if any part of it lies within start..end, not
			// only when it lies wholly inside.
			if (gene.Start <= end && gene.End >= start)
			{
				genes.Add(gene);
			}
		}
		return genes;
	}

	/// <summary>
	/// Returns an integer array containing two integers. the start and end of the gene in question
	/// </summary>
	/// <param name="name"></param>
	/// <returns></returns>
	public int[] QueryNameToStartEndPosition(string name)
	{
		// Returns null when no gene has this name; if names repeat, the first match wins.
		int[] startEnd = null;
		foreach (Gene_GV gene in Genes)
		{
			if (name == gene.Name)
			{
				Debug.Log("QueryNameToStartEndPosition " + name + " - " + gene.Start + " / " +  gene.End);
				startEnd = new int[] { gene.Start, gene.End };
				return startEnd;
			}
		}
		return startEnd;
	}

}
