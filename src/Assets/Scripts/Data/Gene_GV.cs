/*
 * Plain record of one gene's chromosome, name, start, end and direction, with its absolute length.
 */
using UnityEngine;

/// <summary>
/// Gene data
/// </summary>
public struct Gene_GV
{
	public string Chr;
	public string Name;
	public int Start;
	public int End;
	public string Direction;

	public int GeneLength()
	{
		return Mathf.Abs(End - Start);
	}
}
