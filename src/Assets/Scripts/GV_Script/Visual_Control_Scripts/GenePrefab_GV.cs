/*
 * Component on each gene object; initialize stores the gene's start, end and name.
 */
using UnityEngine;

public class GenePrefab_GV : MonoBehaviour
{
	public int Start;
	public int End;
	public string Name;

	public void initialize(int pStart,int pEnd, string pName)
	{
		this.Start = pStart;
		this.End = pEnd;
		this.Name = pName;
	}
}
